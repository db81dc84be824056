/*
 * One asset: its own id, an optional parent asset's id, its business and electronic identifiers,
 * and its asset type's id.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class Asset
    {
        public long UniqueId { get; set; }
        public long? ParentId { get; set; }
        public string BizId { get; set; }
        public string EuidHash { get; set; }
        public string SerialNumber { get; set; }
        public string LegacyElectronicId { get; set; }
        public string ElectronicId { get; set; }
        public long AssetTypeId { get; set; }
    }
}
