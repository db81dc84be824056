/*
 * Edits one task data as a date, a time or both. A tap on the row's button parses the current
 * Value in the chosen format, falling back to now, and then runs pickDate, pickTime and setValue
 * in turn. Each step either opens its dialog, whose PickerListener carries the partial value to
 * the next step, or passes straight on when its part is not wanted. setValue stores the text,
 * updates the button if it still shows this row and raises the item-changed event.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Controls;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters.DataInput {
    /// <summary>
    /// A date, a time or both, picked in dialogs (the date first); Value is the text in
    /// Constants.date_format, hour_format or datetime_format.
    /// </summary>
    public class DateDataInput : AbstractDataInput {

        /// <summary>
        /// Kept in the row's Tag so a recycled row skips the FindViewById lookups.
        /// </summary>
        internal class DateViewHolder : Java.Lang.Object {
            public TextView TextTitle { get; set; }
            public Button DateButton { get; set; }
        }

        /// <summary>
        /// Hands the picked date or time, joined to the rest of the current value, to Picked.
        /// </summary>
        private class PickerListener : Java.Lang.Object, DatePickerDialog.IOnDateSetListener, TimePickerDialog.IOnTimeSetListener {
            public DateTime Current { get; set; }
            public Action<DateTime> Picked { get; set; }

            public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth) {
                // The picker's months start at 0, hence the +1; the time already in Current is
                // kept.
                Picked(new DateTime(year, month + 1, dayOfMonth) + Current.TimeOfDay);
            }

            public void OnTimeSet(TimePicker view, int hourOfDay, int minute) {
                // The picked hour and minute replace Current's time while its day stays.
                Picked(Current.Date.AddHours(hourOfDay).AddMinutes(minute));
            }
        }

        private readonly bool date;
        private readonly bool time;
        private readonly string format;
        private Button dateButton;

        public DateDataInput(Context context, WorkOrderTaskData workOrderTaskData, bool date, bool time) : base(context, workOrderTaskData) {
            this.date = date;
            this.time = time;
            // With neither flag set the format falls back to hour_format, the same as for time
            // only.
            format = date && time ? Constants.datetime_format : date ? Constants.date_format : Constants.hour_format;
        }

        private void pickDate(object sender, EventArgs e) {
            // Rows are recycled, so a button may carry handlers of several inputs; only the input
            // whose BizId is in the button's Tag acts.
            if ((string) ((View) sender).Tag != item.BizId) return;
            DateTime current;
            // Parsing uses the invariant culture and the same format as setValue, so empty or
            // foreign text falls back to now.
            if (!DateTime.TryParseExact(Convert.ToString(Value), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out current))
                current = DateTime.Now;
            if (date)
                new DatePickerDialogFragment(context, current, new PickerListener { Current = current, Picked = pickTime })
                    .Show(((Activity) context).FragmentManager, "DateDataInput");
            else
                pickTime(current);
        }

        private void pickTime(DateTime current) {
            if (time)
                new TimePickerDialog(context, new PickerListener { Current = current, Picked = setValue }, current.Hour, current.Minute, true).Show();
            else
                setValue(current);
        }

        private void setValue(DateTime value) {
            Value = value.ToString(format, CultureInfo.InvariantCulture);
            // The button may be showing another row by now.
            if ((string) dateButton.Tag == item.BizId)
                dateButton.Text = (string) Value;
            RiseItemChangedEvent();
        }

        public override View GetView(View convertView, out View actionableView) {

            DateViewHolder parent = null;

            // A new row is inflated when there is none or the recycled one holds another kind of
            // holder.
            if (convertView == null || convertView.Tag.GetType() != typeof(DateViewHolder)) {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.DataInputDate, null);

                parent = new DateViewHolder();
                parent.TextTitle = convertView.FindViewById<TextView>(Resource.Id.dataInputDateTitle);
                parent.DateButton = convertView.FindViewById<Button>(Resource.Id.dataInputDateButton);
                convertView.Tag = parent;
            }
            else {
                parent = (DateViewHolder) convertView.Tag;
            }
            UpdateMandatoryFlag(convertView);

            dateButton = parent.DateButton;
            // Removing before adding keeps a single pickDate handler from this input on the button
            // when GetView runs again for the same row.
            dateButton.Click -= pickDate;
            dateButton.Click += pickDate;
            dateButton.Tag = item.BizId;
            // An unfilled input shows the format itself as hint text.
            dateButton.Text = IsFilled ? Convert.ToString(Value) : format;
            parent.TextTitle.Text = item.Caption;

            // This input has no view to report, matching HasAnActionableView.
            actionableView = null;
            return convertView;
        }

        public override bool HasAnActionableView
        {
            get { return false; }
        }
    }
}
