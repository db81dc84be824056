/*
 * One field a worker fills for orders of the type WorkOrderTypeId names, with its kind and whether
 * it is required.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class WorkOrderTaskData
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public long WorkOrderTypeId { get; set; }
        public string Caption { get; set; }
        public WorkOrderTaskDataType TaskDataType { get; set; }
        public RequiredType Required { get; set; }
    }
}
