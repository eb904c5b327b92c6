using Android.App;
using Android.Content;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// A progress dialog that shows while Visible is true (bound to the view model's IsBusy).
    /// </summary>
    public class BindableProgress
    {
        private readonly Context _context;
        private ProgressDialog _dialog;

        public BindableProgress(Context context)
        {
            _context = context;
        }

        public bool Visible
        {
            get { return _dialog != null; }
            set
            {
                if (value == Visible)
                    return;
                if (value)
                {
                    _dialog = new ProgressDialog(_context);
                    _dialog.SetMessage("Please wait...");
                    _dialog.Show();
                }
                else
                {
                    _dialog.Dismiss();
                    _dialog = null;
                }
            }
        }
    }
}
