/*
 * A composite control: a header with the month name and previous/next buttons above a grid of days
 * backed by a CalendarAdapter. Both navigation buttons and the initial display go through
 * showMonth, which sets the adapter's month and then the header text. Tapping a day cell raises
 * SelectedData with that date; blank cells raise nothing.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Controls.Calendar
{
    /// <summary>
    /// A month view with buttons to the previous and next month. Picking a day raises SelectedData.
    /// </summary>
    public class ExtendedCalendarView : LinearLayout
    {
        private readonly TextView monthTextView;

        public ExtendedCalendarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.extended_calendar_view, this, true);
            monthTextView = FindViewById<TextView>(Resource.Id.calendarMonthTextView);
            // These lambdas read Adapter only when clicked, so assigning Adapter after subscribing
            // is fine. Adapter.Month is always the first of a month, so AddMonths steps exactly
            // one month.
            FindViewById(Resource.Id.calendarPreviousButton).Click += (sender, e) => showMonth(Adapter.Month.AddMonths(-1));
            FindViewById(Resource.Id.calendarNextButton).Click += (sender, e) => showMonth(Adapter.Month.AddMonths(1));

            Adapter = new CalendarAdapter(context);
            var daysGridView = FindViewById<GridView>(Resource.Id.calendarDaysGridView);
            daysGridView.Adapter = Adapter;
            daysGridView.ItemClick += dayClick;
            // This must run after Adapter and monthTextView are set, since showMonth uses both.
            showMonth(DateTime.Today);
        }

        public event EventHandler<CalerndarEventArgs> SelectedData;

        public CalendarAdapter Adapter { get; private set; }

        private void showMonth(DateTime month)
        {
            Adapter.SetMonth(month);
            // Reads the normalised Month back from the adapter rather than the argument, so the
            // header matches the grid.
            monthTextView.Text = Adapter.Month.ToString("MMMM yyyy");
        }

        private void dayClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var day = Adapter[e.Position];
            if (day.HasValue && SelectedData != null)
            {
                SelectedData(this, new CalerndarEventArgs(day.Value));
            }
        }

        public class CalerndarEventArgs : EventArgs
        {
            public CalerndarEventArgs(DateTime selectedDate)
            {
                SelectedDate = selectedDate;
            }

            public DateTime SelectedDate { get; private set; }
        }
    }
}
