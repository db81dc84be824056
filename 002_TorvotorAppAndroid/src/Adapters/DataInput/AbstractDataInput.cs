/*
 * Base for the data entry rows shown for work order task data. It holds the bound task data, the
 * current value and the mandatory and filled flags, and leaves building the row view to
 * subclasses. Subclasses call RiseItemChangedEvent when the user changes the value, and listeners
 * attach through ItemChanged.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters.DataInput {

    public abstract class AbstractDataInput : IDataInput {

        protected Context context;
        private object inputValue;
        private bool isFilledValue;

        private bool isMandatoryValue;

        private EventHandler itemChanged;
        protected WorkOrderTaskData item;

        public event EventHandler ItemChanged {
            add { itemChanged += value; }
            remove { itemChanged -= value; }
        }

        protected AbstractDataInput(Context context, WorkOrderTaskData workOrderTaskData) {
            this.context = context;
            item = workOrderTaskData;

            // Only RequiredType.Yes marks the row mandatory; any other value leaves it optional.
            IsMandatory = workOrderTaskData.Required == RequiredType.Yes;
        }

        /// <summary>
        /// Layouts without the flag view are left untouched. Rows that are not mandatory hide the
        /// flag as Invisible, so it keeps its space.
        /// </summary>
        protected void UpdateMandatoryFlag(View convertView) {

            TextView flagMandatory = convertView.FindViewById<TextView>(Resource.Id.dataItemTitleFlagMandatory);
            if (flagMandatory != null) {
                flagMandatory.Visibility = IsMandatory ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public abstract View GetView(View convertView, out View actionableView);

        public string Key
        {
            // The key is the task data's BizId, which the adapter also uses to match initial
            // values.
            get { return item.BizId; }
        }

        public object Value
        {
            get { return inputValue; }
            set
            {
                inputValue = value;
                // A string counts as filled only when it is non-empty, and any other value only
                // when it is non-null. So a boolean false is filled, while "" and null are not.
                isFilledValue = value is string ? !string.IsNullOrEmpty((string) value) : !(value == null);
            }
        }

        public bool IsMandatory
        {
            get { return isMandatoryValue; }
            set { isMandatoryValue = value; }
        }

        public bool IsFilled
        {
            get { return isFilledValue; }
            set { isFilledValue = value; }
        }

        protected void RiseItemChangedEvent() {
            // Copies the delegate before the null check, so a handler removed in between cannot
            // lead to a call on null.
            var handler = itemChanged;
            if (handler != null) {
                handler(this, new EventArgs());
            }
        }

        public abstract bool HasAnActionableView { get; }
    }
}
