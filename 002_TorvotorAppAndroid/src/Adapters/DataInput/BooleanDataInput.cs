/*
 * Data entry row for a yes/no value shown as a radio group, starting at false and counted as
 * filled from the start. A CheckedChange on the group updates Value from the Yes button and raises
 * ItemChanged when the value differs. Rebinding a recycled row tags the group with this item's key
 * before checking a button, so handlers left from other items ignore that change.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters.DataInput {
    public class BooleanDataInput : AbstractDataInput {

        internal class BooleanViewHolder : Java.Lang.Object {
            public TextView TextTitle { get; set; }
            public RadioGroup RadioGroup { get; set; } 
        }

        public BooleanDataInput(Context context, WorkOrderTaskData workOrderTaskData) : base(context, workOrderTaskData) {
            Value = false;
            // A boolean always has an answer, so the row counts as filled even before any user
            // input.
            IsFilled = true;   
        }

        private void onCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e) {
            var radiogroup = (RadioGroup) sender;
            var btnYes = radiogroup.FindViewById<RadioButton>(Resource.Id.dataInputRadioBtnYes);

            // Events from a recycled group that is now tagged with another item's key are ignored.
            if (((string)radiogroup.Tag).Equals(item.BizId)) {
                // Value must hold a bool here; an initial value of another type supplied through
                // the adapter fails this cast.
                if ((bool) Value != btnYes.Checked) {
                    RiseItemChangedEvent();
                }
                Value = btnYes.Checked;
            }
        }

        public override View GetView(View convertView, out View actionableView) {

            BooleanViewHolder parent = null;

            if (convertView == null || convertView.Tag.GetType() != typeof(BooleanViewHolder)) {
                LayoutInflater inflater = LayoutInflater.From(context);
                convertView = inflater.Inflate(Resource.Layout.DataInputBoolean, null);

                parent = new BooleanViewHolder();
                parent.TextTitle = convertView.FindViewById<TextView>(Resource.Id.dataInputBooleanTitle);
                parent.RadioGroup = convertView.FindViewById<RadioGroup>(Resource.Id.dataInputRadioGroup);

                convertView.Tag = parent;
                convertView.SetTag(Resource.Id.dataInputBooleanTitle, parent.TextTitle);
                convertView.SetTag(Resource.Id.dataInputRadioGroup, parent.RadioGroup);
            }
            else {
                parent = (BooleanViewHolder)convertView.Tag;
            }
            UpdateMandatoryFlag(convertView);

            parent.RadioGroup.CheckedChange -= onCheckedChange;
            parent.RadioGroup.CheckedChange += onCheckedChange;

            parent.RadioGroup.Tag = item.BizId;
            parent.TextTitle.Text = item.Caption;

            // Checking a button from the stored value may fire onCheckedChange, but Value already
            // matches, so no ItemChanged is raised.
            if ((bool) Value) {
                parent.RadioGroup.Check(Resource.Id.dataInputRadioBtnYes);
            }
            else {
                parent.RadioGroup.Check(Resource.Id.dataInputRadioBtnNo);
            }

            // There is no text field to move focus to, so the adapter's next-field navigation
            // skips this row.
            actionableView = null;
            return convertView;
        }

        public override bool HasAnActionableView
        {
            get
            {
                return false;
            }
        }
    }
}
