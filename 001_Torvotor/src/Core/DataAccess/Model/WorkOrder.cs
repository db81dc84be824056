using System;

namespace Torvotor.Core.DataAccess.Model
{
    /// <summary>
    /// An order for a worker at a site. PlannedTime is null for a flexible order.
    /// </summary>
    public class WorkOrder
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Description { get; set; }
        public DateTime? PlannedTime { get; set; }
        public string DestinationAddress { get; set; }
        public double? LocationLatitude { get; set; }
        public double? LocationLongitude { get; set; }
        public long? TargetSiteId { get; set; }
        public Site TargetSite { get; set; }
        public long? WorkOrderTypeId { get; set; }
        public WorkOrderType WorkOrderType { get; set; }
    }
}
