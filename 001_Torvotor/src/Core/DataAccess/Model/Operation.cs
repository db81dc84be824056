/*
 * An operation's definition: its texts, a type number, whether it blocks, an optional minimum time
 * and whether that time is forced, and whether affected assets are asked for or mandatory.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class Operation
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string EuidHash { get; set; }
        public string Description { get; set; }
        public string Caption { get; set; }
        public int OperationType { get; set; }
        public bool Blocking { get; set; }
        public int? MinTime { get; set; }
        public bool ForceTime { get; set; }
        public bool AskAssetAffected { get; set; }
        public bool AssetAffectedMandatory { get; set; }
    }
}
