using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Model.Materials
{
    /// <summary>
    /// The consumed amount of one asset type; Value is null while nothing is entered.
    /// </summary>
    public class MaterialData
    {
        public AssetType AssetType { get; set; }
        public string Value { get; set; }
    }
}
