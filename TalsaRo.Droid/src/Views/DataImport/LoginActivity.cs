/*
 * Runs the portal login for the import flow on a progress screen and finishes with either an
 * access token or a failure message as the activity result. OnCreate reads the login id and
 * password from the launching intent and starts LoginAsync on a background task. LoginAsync tries
 * the agency's stored MPIN first. If that gives no token and the user agrees, it requests an OTP
 * and shows the OTP dialog, whose submit event drives OtpSubmitAsync. Both routes store the token
 * on the matching agency record and end in Success, and any exception ends in Failure.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using System;
using System.Threading.Tasks;
using ProgressRecord = TalsaRo.Core.NavigationEntities.ProgressRecord;

namespace TalsaRo.Droid.Views.DataImport
{
    [Activity(Label = "Login")]
    public class LoginActivity : BaseActivity, IDialogInterfaceOnDismissListener
    {
        /// <summary>
        /// Tag used to find an OTP dialog that is already attached, so a repeat call reuses it
        /// instead of adding a second one.
        /// </summary>
        const string OTP_DIALOG = "OtpDialog";
        public const int RESEND_OTP = 0;
        private IAgencyService _agencyService;
        private ILogin _loginService;
        private IProgress<ProgressRecord> _progress;
        //Progress Helper Objects
        private TextView _tvProgress;
        private TextView _tvFirstCaption;
        private TextView _tvSecondCaption;
        private Button _btnCancel;
        /// <summary>
        /// Set by LoginAsync and read later by OtpSubmitAsync and the progress caption, so an OTP
        /// submit relies on LoginAsync having run first.
        /// </summary>
        string _loginId;
        string _password;
        /// <summary>
        /// Replaced with a fresh source at the start of each login or OTP submit and set to null
        /// when that run ends; its token goes to every login service call.
        /// </summary>
        private System.Threading.CancellationTokenSource _cts = new System.Threading.CancellationTokenSource();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.DataImportProgress);
            _agencyService = Mvx.IoCProvider.Resolve<IAgencyService>();
            _loginService = new LoginV3();
            _tvProgress = FindViewById<TextView>(Resource.Id.tvProgress);
            _tvFirstCaption = FindViewById<TextView>(Resource.Id.tvFirstCaption);
            _tvSecondCaption = FindViewById<TextView>(Resource.Id.tvSecondCaption);
            _btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            // Returns result code 0, Android's canceled result, and closes the screen; the intent
            // only travels as result data.
            _btnCancel.Click += (b, e) =>
            {
                Intent intent = new Intent(this, typeof(DataImportNewActivity));
                SetResult(0, intent);
                Finish();
            };
            _progress = new Progress<ProgressRecord>(ReportProgress);

            string loginId = Intent.Extras.GetString("LoginId");
            string password = Intent.Extras.GetString("Password");
            if (string.IsNullOrEmpty(loginId))
            {
                throw new ArgumentNullException("Invalid LoginId passed to Login Activity");
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("Invalid password passed to Login Activity");
            }

            // Runs the login on a thread-pool thread; view updates from there go through
            // ReportProgress, which posts them to the UI thread.
            Task.Run(() => LoginAsync(loginId, password));
        }

        async Task LoginAsync(string loginId, string password)
        {
            _loginId = loginId;
            using (_cts = new System.Threading.CancellationTokenSource())
            {
                IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
                try
                {
                    string accessToken = null;
                    // The OTP route is the default, taken when no agency matches the login id or
                    // the agency has no usable MPIN; message is the text shown if MPIN fails.
                    bool loginUsingOtp = true;
                    string message = "Unable to Login Using MPIN. Do you want ot Login Using OTP?";
                    //Check the portal setting of MPIN
                    Agency agency = _agencyService.FindByPortalId(loginId);
                    if (agency != null)
                    {
                        // MPIN login needs both the flag and a non-empty key; loginUsingOtp is
                        // cleared first so that a failed MPIN leads to OTP only if the user
                        // confirms below.
                        if (agency.UseMPin && !string.IsNullOrEmpty(agency.MPinKey))
                        {
                            loginUsingOtp = false;
                            try
                            {
                                accessToken = await _loginService.LoginUsingMPinAsync(agency.MPin, agency.MobileNo, agency.MPinKey, _cts.Token, progress);
                            }
                            catch (InvalidMPinRequestException ex)
                            {
                                message = "Unable to Login Using MPIN (" + ex.Message + "). Do you want ot Login Using OTP?";
                            }
                            if (string.IsNullOrEmpty(accessToken))
                            {
                                ConfirmConfig confirmConfig = new ConfirmConfig
                                {
                                    Message = message,
                                    OkText = "Yes",
                                    CancelText = "No",
                                    Title = "Confirm"
                                };
                                // Yes switches to the OTP route; No keeps the MPIN route with a
                                // plain message, which the empty-token check further down turns
                                // into a failure.
                                bool result = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(confirmConfig);
                                if (result == true)
                                {
                                    loginUsingOtp = true;
                                }
                                else
                                {
                                    loginUsingOtp = false;
                                    message = "Unable to Login Using MPIN";

                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(_loginId))
                                {
                                    agency.PortalToken = accessToken;
                                    agency.PortalTokenDate = System.DateTime.Now;
                                    _agencyService.Save(agency);
                                }
                                Success(accessToken);
                            }
                        }
                    }
                    if (loginUsingOtp == true)
                    {
                        if (string.IsNullOrEmpty(accessToken))
                        {
                            // A non-null response carries the ids the OTP dialog needs, and the
                            // activity then waits for the dialog instead of finishing.
                            AgentLoginResponseDto agentLoginResponseDto =
                                await _loginService.LoginAsync(loginId, password, _cts.Token, progress);
                            if (agentLoginResponseDto != null)
                            {
                                ShowOtpFragment(agentLoginResponseDto.IdamId, agentLoginResponseDto.OtpReference);
                            }
                            else
                            {
                                // A null response sets the canceled result and throws, so the
                                // outer catch reports "Unable to login" through Failure.
                                SetResult(Result.Canceled);
                                throw new InvalidUsernamePasswordException("Unable to login");
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(accessToken))
                        {
                            // Reached after the user declines OTP following a failed MPIN login;
                            // the prompt's message becomes the failure text.
                            throw new InvalidUsernamePasswordException(message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every error in the flow, including those thrown above on purpose, ends here
                    // and closes the activity with the exception message.
                    Failure(ex.Message);
                }
            }
            _cts = null;
        }

        /// <summary>
        /// Submits the code from the OTP dialog, stores the returned token on the agency found by
        /// _loginId and finishes with Success; errors end in Failure.
        /// </summary>
        public async Task OtpSubmitAsync(string idamId, string otpReference, string otp)
        {
            using (_cts = new System.Threading.CancellationTokenSource())
            {
                IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
                try
                {
                    int retry = 0;
                    bool success = false;
                    OtpResponseDto otpSubmitResponseDto = null;
                    // The loop ends at the first non-null response. Calls that return null without
                    // throwing allow up to four attempts, at retry values 1 to 4.
                    do
                    {
                        retry++;
                        try
                        {
                            otpSubmitResponseDto = await _loginService.SubmitOtpAsync(_loginId, idamId, otpReference, otp, _cts.Token, progress);
                            if(otpSubmitResponseDto != null)
                            {
                                success = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Waits 500 ms before the next attempt. When every call throws,
                            // attempts 1 and 2 are retried and attempt 3 rethrows to the outer
                            // catch.
                            await Task.Delay(500);
                            if (retry >= 3)
                            {
                                throw ex;
                            }
                        }
                    } while (!success && retry < 4);
                    if (otpSubmitResponseDto != null)
                    {
                        if (!string.IsNullOrEmpty(_loginId))
                        {
                            // The agency is looked up again because the OTP route can run without
                            // one; when none matches, the token is still returned but not stored.
                            Agency agency = _agencyService.FindByPortalId(_loginId);
                            if (agency != null)
                            {
                                agency.PortalToken = otpSubmitResponseDto.Accesstoken;
                                agency.PortalTokenDate = System.DateTime.Now;
                                _agencyService.Save(agency);
                            }
                        }
                        Success(otpSubmitResponseDto.Accesstoken);
                    }
                }
                catch (Exception ex)
                {
                    Failure(ex.Message);
                }
            }

            _cts = null;
        }

        /// <summary>
        /// Callbacks can arrive on a background thread, for example from the Progress instance
        /// built inside LoginAsync under Task.Run, so view updates are posted to the UI thread. The
        /// null checks cover views that are missing from the layout.
        /// </summary>
        private void ReportProgress(ProgressRecord pr)
        {
            RunOnUiThread(() =>
            {
                if (_tvProgress != null)
                {
                    _tvProgress.Text = pr.Percentage.ToString();

                }
                if (_tvFirstCaption != null)
                {
                    _tvFirstCaption.Text = "Attempting Login For " + _loginId;
                }
                if (_tvSecondCaption != null)
                {
                    _tvSecondCaption.Text = pr.DisplayText;
                }
            });
        }

        private void ShowOtpFragment(string idamId, string otpReference)
        {
            // Only a newly created dialog gets the ids as arguments and the submit handler; a
            // reused dialog keeps the values it was given earlier.
            DataImportOtpFragment dataImportOtpFragment = (DataImportOtpFragment)SupportFragmentManager.FindFragmentByTag(OTP_DIALOG);
            if (dataImportOtpFragment == null)
            {
                dataImportOtpFragment = new DataImportOtpFragment();
                Bundle bundle = new Bundle();
                bundle.PutString("IdamId", idamId);
                bundle.PutString("OtpReferenceId", otpReference);

                dataImportOtpFragment.Arguments = bundle;
                dataImportOtpFragment.DialogSubmitPressed += OnOtpFragmentSubmitPressed;
            }
            dataImportOtpFragment.Show(SupportFragmentManager, OTP_DIALOG);
        }

        /// <summary>
        /// The method is async void because it is an event handler; the try block in OtpSubmitAsync
        /// turns errors into Failure.
        /// </summary>
        async void OnOtpFragmentSubmitPressed(object sender, DialogEventArgs e)
        {
            await OtpSubmitAsync(e.IdamId, e.OtpReferenceId, e.Otp);
        }

        /// <summary>
        /// Returns the token under the "AccessToken" extra with an OK result and closes the
        /// activity.
        /// </summary>
        private void Success(string accessToken)
        {
            Intent data = new Intent();
            data.PutExtra("AccessToken", accessToken);
            SetResult(Result.Ok, data);
            Task.Run(() => Task.Delay(200));
            Finish();
        }
        

        /// <summary>
        /// Returns the message under the "Message" extra with a canceled result and closes the
        /// activity.
        /// </summary>
        private void Failure(string message)
        {
            Intent data = new Intent();
            data.PutExtra("Message", message);
            SetResult(Result.Canceled, data);
            Task.Run(() => Task.Delay(200));
            Finish();
        }

        /// <summary>
        /// Any dialog dismissal reported to this activity ends the login as cancelled.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
            Failure("Operation Cancelled");
        }
    }
}
