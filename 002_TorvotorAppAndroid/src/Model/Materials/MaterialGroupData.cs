using System.Collections.Generic;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Model.Materials
{
    /// <summary>
    /// The materials of one asset-type group, edited together in ConsumedAssetsActivity.
    /// </summary>
    public class MaterialGroupData
    {
        public GroupAssetType GroupAssetType { get; set; }
        public List<MaterialData> MaterialData { get; set; }
    }
}
