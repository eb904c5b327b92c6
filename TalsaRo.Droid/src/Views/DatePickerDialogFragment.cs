using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// A date picker opened on the given date; the picked date goes to the listener (month counted from 0).
    /// </summary>
    public class DatePickerDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        private readonly Context _context;
        private readonly DateTime _date;
        private readonly DatePickerDialog.IOnDateSetListener _listener;

        public DatePickerDialogFragment(Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener)
        {
            _context = context;
            _date = date;
            _listener = listener;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new DatePickerDialog(_context, _listener, _date.Year, _date.Month - 1, _date.Day);
        }
    }
}
