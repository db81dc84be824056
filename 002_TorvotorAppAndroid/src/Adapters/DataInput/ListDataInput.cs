/*
 * Edits one task data as a growing list of text values. GetView binds a new or recycled row, keeps
 * its holder in a field and wires the add button. addValue then appends the input box's text to
 * Value, refreshes the values text and raises the item-changed event. The input box is reported as
 * the actionable view.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters.DataInput {
    /// <summary>
    /// A data collection: the user adds values one by one; Value holds them one a line.
    /// </summary>
    public class ListDataInput : AbstractDataInput {

        internal class ListViewHolder : Java.Lang.Object {
            public TextView TextTitle { get; set; }
            public TextView TextValues { get; set; }
            public EditText TextInput { get; set; }
        }

        private ListViewHolder holder;

        public ListDataInput(Context context, WorkOrderTaskData workOrderTaskData) : base(context, workOrderTaskData) {
        }

        private void addValue(object sender, EventArgs e) {
            // The same recycling guard as for barcodes.
            if ((string) ((View) sender).Tag == item.BizId && !string.IsNullOrEmpty(holder.TextInput.Text)) {
                // The stored lines are split with empty entries removed, so a null or empty Value
                // starts a fresh list: "a\nb" plus "c" gives "a\nb\nc".
                Value = string.Join("\n", Convert.ToString(Value).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Concat(new[] { holder.TextInput.Text }));
                holder.TextValues.Text = (string) Value;
                // Clearing the box readies it for the next value.
                holder.TextInput.Text = string.Empty;
                RiseItemChangedEvent();
            }
        }

        public override View GetView(View convertView, out View actionableView) {

            // A new row is inflated when there is none or the recycled one holds another kind of
            // holder.
            if (convertView == null || convertView.Tag.GetType() != typeof(ListViewHolder)) {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.DataInputList, null);

                holder = new ListViewHolder();
                holder.TextTitle = convertView.FindViewById<TextView>(Resource.Id.dataInputListTitle);
                holder.TextValues = convertView.FindViewById<TextView>(Resource.Id.dataInputListValues);
                holder.TextInput = convertView.FindViewById<EditText>(Resource.Id.dataInputListText);
                convertView.Tag = holder;
            }
            else {
                holder = (ListViewHolder) convertView.Tag;
            }
            UpdateMandatoryFlag(convertView);

            var addButton = convertView.FindViewById<Button>(Resource.Id.dataInputListAddButton);
            // Removing before adding keeps a single addValue handler from this input per button
            // across repeated GetView calls.
            addButton.Click -= addValue;
            addButton.Click += addValue;

            addButton.Tag = item.BizId;
            holder.TextTitle.Text = item.Caption;
            // The stored lines are shown as they are, and nothing when there is no value.
            holder.TextValues.Text = Convert.ToString(Value);

            actionableView = holder.TextInput;
            return convertView;
        }

        public override bool HasAnActionableView
        {
            get { return true; }
        }
    }
}
