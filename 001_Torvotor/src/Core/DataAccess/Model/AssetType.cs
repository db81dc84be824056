namespace Torvotor.Core.DataAccess.Model
{
    public class AssetType
    {
    }
}
