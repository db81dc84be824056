using System.Collections.Generic;

namespace Torvotor.Core.DataAccess.Model
{
    /// <summary>
    /// A kind of work: MinTime is its expected duration in minutes, TaskData what the worker
    /// gives when finishing it.
    /// </summary>
    public class WorkOrderType
    {
        public WorkOrderType()
        {
            TaskData = new List<WorkOrderTaskData>();
        }

        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Caption { get; set; }
        public int? MinTime { get; set; }
        public List<WorkOrderTaskData> TaskData { get; set; }
    }
}
