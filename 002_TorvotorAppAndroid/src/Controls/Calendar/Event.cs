using System;

namespace Torvotor.App.Android.Controls.Calendar
{
    /// <summary>
    /// Something on the calendar from the start day to the end day; Color paints those days.
    /// </summary>
    public class Event
    {
        public const int COLOR_GREEN = unchecked((int)0xFF00C000);

        public Event(long id, DateTime startDate, DateTime endDate)
        {
            Id = id;
            StartDate = startDate;
            EndDate = endDate;
        }

        public long Id { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        public int Color { get; set; }
    }
}
