using Acr.UserDialogs;
using Android.Widget;
using MvvmCross.Host;
using TalsaRo.Droid;
using TalsaRo.Droid.Views;
using TalsaRo.Droid.Views.DataImport;

namespace TalsaRo.Example
{
    /// <summary>
    /// The user at Droid's LoginActivity, which a screen's PerformLoginMessage starts: when its OTP dialog shows, the
    /// OTP is asked (on the console, or a test's answer) and typed into the dialog, which is then submitted.
    /// </summary>
    public static class ExampleLogin
    {
        /// <summary>True while a LoginActivity runs (a screen waits for it), after typing the OTP if its dialog shows.</summary>
        public static bool LoggingIn()
        {
            if (!(AndroidHost.Current is LoginActivity login))
                return false;
            if (login.SupportFragmentManager.FindFragmentByTag("OtpDialog") is DataImportOtpFragment dialog && dialog.View != null && dialog.Dialog?.IsShowing == true)
            {
                var otp = UserDialogs.Instance.PromptAsync(new PromptConfig { Title = "OTP", Message = "Enter the OTP sent to your mobile" }).Result;
                if (!otp.Ok)
                    dialog.Dialog.Cancel();
                else
                {
                    dialog.View.FindViewById<EditText>(Resource.Id.otp).Text = otp.Text;
                    dialog.View.FindViewById<Button>(Resource.Id.btn_save).PerformClick();
                }
            }
            return true;
        }
    }
}
