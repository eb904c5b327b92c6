/*
 * Shows a dialog for entering a one-time code. The IdamId and OtpReferenceId fragment arguments
 * seed it, and on save it raises DialogSubmitPressed with those ids and the typed code, then
 * dismisses itself. A resend button asks the login service for a fresh code and overwrites both
 * stored ids, so a later submit carries the newest reference. A one-second timer counts down from
 * fifteen minutes, marshals each label update to the UI thread, and closes the dialog when the
 * count reaches zero. Cancelling the dialog is passed on to the host activity when it listens for
 * dismissals.
 */
using System;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Timers;
using TalsaRo.Core.Helpers.PortalDownload;

namespace TalsaRo.Droid.Views
{
    public class DataImportOtpFragment : DialogFragment
    {
        Button _btnSave;
        Button _btnResendOtp;
        EditText _otpText;
        TextView _tvTimerText;
        string _idamId = string.Empty;
        string _otpReferenceId = string.Empty;

        /// <summary>
        /// Without a synchronizing object this timer raises Elapsed on a thread-pool thread, which
        /// is why OnTimedEvent posts its view changes through RunOnUiThread.
        /// </summary>
        System.Timers.Timer _timer;
        int _countSeconds;

        public View View { get; private set; }

        ILogin _loginService;

        public event EventHandler<DialogEventArgs> DialogSubmitPressed;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View = inflater.Inflate(Resource.Layout.dataimport_fragmentotp, null);

            _loginService = new LoginV3();

            _idamId = Arguments.GetString("IdamId");
            _otpReferenceId = Arguments.GetString("OtpReferenceId");

            _timer = new System.Timers.Timer();
            _timer.Interval = 1000;
            _timer.Elapsed += OnTimedEvent;
            // 900 seconds gives a 15:00 countdown, and the first tick decrements before
            // displaying, so it shows 14:59.
            _countSeconds = 900;

            _btnSave = View.FindViewById<Button>(Resource.Id.btn_save);
            if (_btnSave != null)
            {
                _btnSave.Click += SaveButtonClicked;
            }

            _btnResendOtp = View.FindViewById<Button>(Resource.Id.btn_resendOtp);
            if (_btnResendOtp != null)
            {
                _btnResendOtp.Click += ResendOtpButtonClicked;
            }

            _otpText = View.FindViewById<EditText>(Resource.Id.otp);
            _tvTimerText = View.FindViewById<TextView>(Resource.Id.tv_timerText);

            _timer.Enabled = true;
            return View;
        }

        void SaveButtonClicked(object sender, EventArgs e)
        {
            // An empty code stops here with a toast, and the dialog stays open.
            if (string.IsNullOrEmpty(_otpText.Text))
            {
                Toast.MakeText(Activity, "Otp not entered", ToastLength.Short).Show();
                return;
            }

            DialogSubmitPressed?.Invoke(this, new DialogEventArgs { IdamId = _idamId, OtpReferenceId = _otpReferenceId, Otp = _otpText.Text });
            Dismiss();
        }

        async void ResendOtpButtonClicked(object sender, EventArgs e)
        {
            try
            {
                var response = await _loginService.ResendOtpAsync(_idamId);
                // A null response keeps the previous ids, and the success toast still shows.
                if (response != null)
                {
                    this._idamId = response.IdamId;
                    this._otpReferenceId = response.OtpReference;
                }

                Toast.MakeText(Activity, "Otp Resend Successfully", ToastLength.Short).Show();
            }
            catch (Exception ex)
            {
                Toast.MakeText(Activity, ex.Message, ToastLength.Short).Show();
            }
        }

        void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            _countSeconds--;
            // Splits the remaining seconds for display, e.g. 125 gives seconds 5, minutes (125 -
            // 5) / 60 = 2 and the text "Timer - 02:05".
            var seconds = _countSeconds % 60;
            var minutes = (_countSeconds - seconds) / 60;
            var timerText = "Timer - " + minutes.ToString("00") + ":" + seconds.ToString("00");
            // Activity is null once the fragment is detached, and then the label update is
            // skipped.
            Activity?.RunOnUiThread(() => _tvTimerText.Text = timerText);

            // At zero the timer is disabled to stop further ticks, then the dialog is closed on
            // the UI thread.
            if (_countSeconds == 0)
            {
                _timer.Enabled = false;
                Activity?.RunOnUiThread(() => Dismiss());
            }
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);

            // Reports the cancel to the host activity as a dismissal when the activity implements
            // the dismiss listener interface.
            if (Activity is IDialogInterfaceOnDismissListener listener)
            {
                listener.OnDismiss(dialog);
            }
        }
    }
}
