/*
 * An asset affected by an operation, named by asset type, by group, or both; GetAssetTypes
 * resolves these.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class AssetAffected
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public long OperationId { get; set; }
        public long? GroupAssetTypeId { get; set; }
        public long? AssetTypeId { get; set; }
    }
}
