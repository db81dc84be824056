using System;
using System.Collections.Generic;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Model
{
    /// <summary>
    /// The scheduled orders planned for one day.
    /// </summary>
    public class WorkOrderGroup
    {
        public WorkOrderGroup()
        {
            Orders = new List<WorkOrder>();
        }

        public DateTime Date { get; set; }

        public List<WorkOrder> Orders { get; private set; }
    }
}
