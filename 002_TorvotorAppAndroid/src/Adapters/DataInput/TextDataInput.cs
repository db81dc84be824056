/*
 * Turns one task-data item into a row with a caption and an editable text box, and turns the typed
 * text into the item's Value. For an Integer item the text is parsed as a long; for any other type
 * the raw text is stored. GetView binds the row and hooks onTextChange. Each edit passes a guard
 * before it writes Value and raises the item-changed event, so events from recycled boxes or from
 * binding itself are ignored.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters.DataInput {
    /// <summary>
    /// A typed row: the text for a String, the number for an Integer (null, so unfilled, while the
    /// text is no whole number).
    /// </summary>
    public class TextDataInput : AbstractDataInput {

        /// <summary>
        /// Cached in the row's Tag so a recycled row skips the FindViewById lookups; its type also
        /// marks the row as a text row.
        /// </summary>
        internal class TextViewHolder : Java.Lang.Object {
            public TextView TextTitle { get; set; }
            public EditText TextInput { get; set; }
        }

        public TextDataInput(Context context, WorkOrderTaskData workOrderTaskData) : base(context, workOrderTaskData) {
        }

        /// <summary>
        /// Recycled EditTexts can still carry this handler from an earlier item. The Tag check
        /// drops events from a box now bound to another item. The text comparison drops the event
        /// that GetView causes when it writes the current Value back.
        /// </summary>
        private void onTextChange(object sender, TextChangedEventArgs e) {
            var textBox = (EditText) sender;
            // The same recycling guard as for barcodes.
            if ((string) textBox.Tag == item.BizId && Convert.ToString(Value) != textBox.Text) {
                long number;
                // Integer parsing: "42" stores 42L, while "4x", an empty box or a number outside
                // the long range stores null.
                if (item.TaskDataType != WorkOrderTaskDataType.Integer)
                    Value = textBox.Text;
                else
                    Value = long.TryParse(textBox.Text, out number) ? (object) number : null;
                RiseItemChangedEvent();
            }
        }

        public override View GetView(View convertView, out View actionableView) {

            TextViewHolder parent = null;

            // A row inflated by another input type holds a different holder type, so it cannot be
            // reused here and a fresh layout is inflated.
            if (convertView == null || convertView.Tag.GetType() != typeof(TextViewHolder)) {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.DataInputText, null);

                parent = new TextViewHolder();
                parent.TextTitle = convertView.FindViewById<TextView>(Resource.Id.dataInputTextTitle);
                parent.TextInput = convertView.FindViewById<EditText>(Resource.Id.dataInputTextValue);
                convertView.Tag = parent;
            }
            else {
                parent = (TextViewHolder) convertView.Tag;
            }
            UpdateMandatoryFlag(convertView);

            // The handler is removed before it is added, so binding the same view again leaves
            // this instance subscribed only once.
            parent.TextInput.TextChanged -= onTextChange;
            parent.TextInput.TextChanged += onTextChange;

            parent.TextTitle.Text = item.Caption;
            // The tag is set before Text, which fires TextChanged.
            parent.TextInput.Tag = item.BizId;
            parent.TextInput.Text = Convert.ToString(Value);

            actionableView = parent.TextInput;
            return convertView;
        }

        public override bool HasAnActionableView
        {
            get { return true; }
        }
    }
}
