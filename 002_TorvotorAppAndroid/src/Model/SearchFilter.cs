/*
 * Holds search criteria for work orders: free text, a work order type and a duration range. Each
 * criterion has its own rule for counting as set, and IsInitialize is true when any one of them is
 * set.
 */
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Model
{
    public class SearchFilter
    {
        public string FilterText { get; set; }

        public WorkOrderType WorkOrderType { get; set; }

        public int DurationFrom { get; set; }

        public int DurationTo { get; set; }

        public bool IsInitialize
        {
            get
            {
                return IsFilterTextSet || IsDurationSet || IsWorkOrderTypeSet;
            }
        }

        public bool IsFilterTextSet
        {
            get
            {
                return !string.IsNullOrEmpty(FilterText);
            }
        }

        public bool IsDurationSet
        {
            get
            {
                // A range counts as set only when its bounds differ, so 0 to 0 means no duration
                // filter.
                return DurationFrom != DurationTo;
            }
        }

        public bool IsWorkOrderTypeSet
        {
            get
            {
                // WorkOrderType must be non-null here. A null or empty BizId means no type filter.
                return !string.IsNullOrEmpty(WorkOrderType.BizId);
            }
        }

        public bool CheckDuration(int duration)
        {
            // Both ends are inclusive: with 30 to 60, durations 30, 45 and 60 all match. An unset
            // range matches nothing.
            return IsDurationSet && duration >= DurationFrom && duration <= DurationTo;
        }

        public bool CheckWorkOrderType(WorkOrderType type)
        {
            return IsWorkOrderTypeSet && WorkOrderType.BizId == type.BizId;
        }
    }
}
