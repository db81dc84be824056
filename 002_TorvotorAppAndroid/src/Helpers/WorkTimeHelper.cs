using System;
using System.Threading.Tasks;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Helpers
{
    public static class WorkTimeHelper
    {
        /// <summary>
        /// The time the order's work takes on location: its type's MinTime in minutes, zero when
        /// the order or that time is unknown.
        /// </summary>
        public static Task<TimeSpan> TimeOnLocation(string workOrderBizId)
        {
            return Task.Run(() =>
            {
                var workOrder = WorkOrderService.Instance.GetWorkOrderByBizId(workOrderBizId);
                int? minutes = workOrder == null || workOrder.WorkOrderType == null ? null : workOrder.WorkOrderType.MinTime;
                return TimeSpan.FromMinutes(minutes ?? 0);
            });
        }
    }
}
