/*
 * Supplies the day cells of a month grid whose weeks start on Monday. SetMonth fixes the month and
 * the number of blank leading cells. The indexer maps a cell position to a date, or to null for a
 * blank. GetView labels each date, adding an asterisk when an event covers it, and paints the cell
 * in that event's colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Controls.Calendar
{
    /// <summary>
    /// The cells of one month, weeks starting on Monday: blank cells before the first day, then one
    /// per day. A day with an event is marked and painted in the event's colour.
    /// </summary>
    public class CalendarAdapter : BaseAdapter<DateTime?>
    {
        private readonly Context context;
        private List<Event> events = new List<Event>();
        /// <summary>
        /// Number of blank cells before day 1, set by SetMonth; Count and the indexer both depend
        /// on it.
        /// </summary>
        private int offset;

        public CalendarAdapter(Context context)
        {
            this.context = context;
        }

        public DateTime Month { get; private set; }

        public List<Event> Events
        {
            get { return events; }
            set
            {
                events = value ?? new List<Event>();
                NotifyDataSetChanged();
            }
        }

        public void SetMonth(DateTime month)
        {
            // Normalised to the first day, so adding days from position offset lands on the right
            // date and adding months never clamps.
            Month = new DateTime(month.Year, month.Month, 1);
            // Shifts DayOfWeek (Sunday = 0) so Monday gives 0 and Sunday gives 6. A month starting
            // on a Wednesday gets offset 2, and a 31-day month then has 33 cells.
            offset = ((int)Month.DayOfWeek + 6) % 7;
            NotifyDataSetChanged();
        }

        public override int Count
        {
            get { return offset + DateTime.DaysInMonth(Month.Year, Month.Month); }
        }

        public override DateTime? this[int position]
        {
            get { return position < offset ? (DateTime?)null : Month.AddDays(position - offset); }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? LayoutInflater.From(context).Inflate(global::Android.Resource.Layout.SimpleListItem1, parent, false));
            var day = this[position];
            // Compares whole days, so an event counts for every day from its start date to its end
            // date inclusive. If events overlap, the first one in the list wins.
            var dayEvent = day.HasValue ? events.FirstOrDefault(e => e.StartDate.Date <= day.Value && day.Value <= e.EndDate.Date) : null;
            view.Text = !day.HasValue ? string.Empty : dayEvent != null ? day.Value.Day + "*" : day.Value.Day.ToString();
            // Both branches set the background, so a recycled cell never keeps an old event's
            // colour; colour 0 is fully transparent.
            view.SetBackgroundColor(new Color(dayEvent != null ? dayEvent.Color : 0));
            return view;
        }
    }
}
