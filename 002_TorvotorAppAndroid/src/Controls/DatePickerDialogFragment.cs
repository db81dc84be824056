using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Java.Lang;

namespace Torvotor.App.Android.Controls
{
    /// <summary>
    /// Represents a modified DatePicker dialog that displays correctly the date. 
    /// </summary>
    public class DatePickerDialogFragment : DialogFragment
    {
        private readonly Context _context;
        private System.DateTime _date;
        private readonly DatePickerDialog.IOnDateSetListener _listener;

        /// <summary>
        /// The system recreates the fragment with this constructor after the activity was
        /// recreated; the dialog then shows today and no listener hears the date.
        /// </summary>
        public DatePickerDialogFragment() : this(null, System.DateTime.Today, null)
        {
        }

        public DatePickerDialogFragment(Context context,
                System.DateTime date, DatePickerDialog.IOnDateSetListener listener)
        {
            _context = context;
            _date = date;
            _listener = listener;
        }

        /// <summary>
        /// DatePickerDialog takes a zero-based month, so a date in March (Month 3) is passed as 2.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = new DatePickerDialog(_context ?? Activity, _listener, _date.Year,
                    _date.Month - 1, _date.Day);

            return dialog;
        }
    }
}
