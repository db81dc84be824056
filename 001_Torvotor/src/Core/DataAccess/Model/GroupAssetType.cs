/*
 * A group of asset types; GetAssetTypes gives negative ids to types without one.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class GroupAssetType
    {
        public long UniqueId { get; set; }
        public string Caption { get; set; }
    }
}
