using System.Collections.Generic;
using Torvotor.Core.Runtime.Order;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    /// <summary>
    /// One step of the end-work-order wizard. EndWorkOrderActivity sets the public members before
    /// the view is created, and keeps what ToTaskData returns under ToTaskDataId.
    /// </summary>
    public abstract class BaseEndWorkOrderFragment : global::Android.Support.V4.App.Fragment
    {
        protected BaseEndWorkOrderFragment()
        {
            DataToLoad = new Dictionary<string, object>();
        }

        /// <summary>
        /// What this step's ToTaskData gave when the order was last open; empty at first.
        /// </summary>
        public Dictionary<string, object> DataToLoad { get; set; }
        public string ToTaskDataId { get; set; }
        public bool Optional { get; set; }
        public Completed OnCompleted { get; set; }

        protected abstract bool CanGoNext { get; }

        /// <summary>
        /// Called when the step is shown; tells the activity whether the user may move on.
        /// </summary>
        public abstract void FragmentSelected();

        /// <summary>
        /// The step's task data, or null when it has none.
        /// </summary>
        public abstract Dictionary<string, object> ToTaskData();

        public virtual void ToMultimediaData(OrderContext context)
        {
        }
    }
}
