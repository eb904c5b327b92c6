using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Host;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Example
{
    /// <summary>
    /// Droid's LoginActivity until Droid runs: a screen's PerformLoginMessage logs in with the same core calls
    /// (MPIN when the agency has one, else password and the OTP asked like its OTP dialog) and keeps the token on
    /// the agency; a failure goes to the screen's errors as the screens' OnActivityResult puts it. Android then
    /// runs the screen's download again; here the user does.
    /// </summary>
    public static class ExampleLogin
    {
        static MvxSubscriptionToken _login, _text;

        /// <summary>Also shows the screens' TextMessages, as their snackbars do.</summary>
        public static void Start()
        {
            _login = Mvx.Resolve<IMvxMessenger>().Subscribe<PerformLoginMessage>(m => LoginAsync(m).GetAwaiter().GetResult());
            _text = Mvx.Resolve<IMvxMessenger>().Subscribe<TextMessage>(m => HostLog.Write("[message] " + m.Message));
        }

        static async Task LoginAsync(PerformLoginMessage msg)
        {
            var agencies = Mvx.Resolve<IAgencyService>();
            try
            {
                using (ILogin login = new LoginV3())
                {
                    string token = null;
                    var agency = agencies.FindByPortalId(msg.LoginId);
                    if (agency != null && agency.UseMPin && !string.IsNullOrEmpty(agency.MPinKey))
                    {
                        try
                        {
                            token = await login.LoginUsingMPinAsync(agency.MPin, agency.MobileNo, agency.MPinKey, CancellationToken.None, null);
                        }
                        catch (InvalidMPinRequestException ex)
                        {
                            HostLog.Write("[login] " + ex.Message);
                        }
                        if (string.IsNullOrEmpty(token) && !await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
                            { Title = "Confirm", Message = "Unable to Login Using MPIN. Do you want ot Login Using OTP?", OkText = "Yes", CancelText = "No" }))
                            throw new InvalidUsernamePasswordException("Unable to Login Using MPIN");
                    }
                    if (string.IsNullOrEmpty(token))
                    {
                        var sent = await login.LoginAsync(msg.LoginId, msg.Password, CancellationToken.None, null);
                        var otp = await UserDialogs.Instance.PromptAsync(new PromptConfig { Title = "OTP", Message = "Enter the OTP sent to your mobile" });
                        if (!otp.Ok)
                            throw new Exception("Operation Cancelled");
                        token = (await login.SubmitOtpAsync(msg.LoginId, sent.IdamId, sent.OtpReference, otp.Text, CancellationToken.None, null)).Accesstoken;
                        agency = agencies.FindByPortalId(msg.LoginId);
                    }
                    if (agency != null)
                    {
                        agency.PortalToken = token;
                        agency.PortalTokenDate = DateTime.Now;
                        agencies.Save(agency);
                    }
                    HostLog.Write("[login] Logged in as " + msg.LoginId);
                }
            }
            catch (Exception ex)
            {
                HostLog.Write("[login] " + ex.Message);
                (msg.Sender as BaseEntryFormViewModel)?.Errors.Add(new ValidationError(ex.Message, "StartDate"));
            }
        }
    }
}
