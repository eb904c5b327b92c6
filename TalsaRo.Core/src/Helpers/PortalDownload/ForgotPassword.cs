using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using Acr.UserDialogs;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    public class ForgotPassword
    {
        /// <summary>
        /// One record is reused for every report, so observers see the same instance mutated
        /// between steps.
        /// </summary>
        private ProgressRecord _progressRecord = new ProgressRecord();
        /// <summary>
        /// Percent is step * 100 / 4 in integer division: step 1 reports 25 and step 2 reports 50.
        /// </summary>
        private int _totalSteps = 4;
        private DateTime _lastExecutionTime = System.DateTime.Now;

        public int TotalSteps => _totalSteps;
        public static readonly string FORGOT_PASSWORD_URL = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/portlets/util/forgotPassword/begin.do");
        public const string FORGOT_PASSWORD_SUCCESS_MESSAGE = "Your password has been reset successfully";
        private int _currentStep = 0;
        public const int DELAY_TIME = 1000;

        /// <summary>
        /// Both arguments must be non-null before any request is made. An empty string passes these
        /// checks and is submitted as is.
        /// </summary>
        public async Task ResetPasswordAsync(IBrowsingContext context, string username, string email,CancellationToken token, IProgress<ProgressRecord> progress)
        {
            if (username == null)
            {
                throw new Exception($"Password not available for agency {username}");
            }
            if (email == null)
            {
                throw new Exception($"Email must be entered for Generating a new password");
            }
            await DoResetPasswordAsync(context, username, email, token, progress);
        }
        private async Task DoResetPasswordAsync(IBrowsingContext context, string username, string email, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            // The step counter restarts at 1 on every call, so the same instance can be reused for
            // another reset.
            _currentStep = 1;
            _progressRecord.DisplayText = "Connecting To Portal...";
            _progressRecord.Percentage = (_currentStep * 100 / _totalSteps);
            progress.Report(_progressRecord);
            // The page is opened before the cancellation check, so a cancel during loading takes
            // effect only after it returns.
            await context.OpenAsync(FORGOT_PASSWORD_URL);
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
            _currentStep++;
            _progressRecord.Percentage = (_currentStep * 100 / _totalSteps);
            progress.Report(_progressRecord);
            // Keys are the portal's own field names, braces included, and are matched without
            // regard to case.
            var formfields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            formfields.Add("{actionForm.userId}", username);
            formfields.Add("{actionForm.emailId}", email);
            var user_email_form = context.Active.QuerySelector<IHtmlFormElement>("#forgotPassword");
            if (user_email_form != null)
            {
                // The second argument makes the submission create missing fields, so both values
                // reach the server even if the page lacks matching inputs.
                await user_email_form.SubmitAsync(formfields, true);
            }
            else
            {
                throw new Exception("Could not find Form to enter username & email");
            }
            // This pause gives the portal time after the submit before its response page is read.
            await Task.Delay(DELAY_TIME);
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
            // Success is judged only by the confirmation sentence appearing in the page text. Any
            // other response, including an error page, ends in BMException.
            if (IsResetPasswordSuccessful(context))
            {
                var resetSuccessfulMessage = ResetPasswordSuccessfulText(context);
                if (!string.IsNullOrEmpty(resetSuccessfulMessage))
                {
                    // The line shown is the portal's own line, so it may carry text around the
                    // confirmation sentence.
                    await UserDialogs.Instance.AlertAsync(resetSuccessfulMessage);
                }
            }
            else
            {
                throw new BMException("Unable to Reset Password");
            }
            return;
        }
        /// <summary>
        /// Tabs are stripped, the body text is split on newlines and blank lines are dropped. The
        /// method returns true if any line contains the confirmation sentence, ignoring case.
        /// </summary>
        private bool IsResetPasswordSuccessful(IBrowsingContext context)
        {
            var found = false;
            var text = context.Active.Body.Text();
            if (!string.IsNullOrEmpty(text))
            {
                text = Helpers.Helper.RemoveTab(text);
                var textCollrction = text.Split('\n');
                var lstTexts = new List<string>(textCollrction);
                lstTexts.RemoveAll(x => { return string.IsNullOrEmpty(x.Trim()); });
                foreach (var line in lstTexts)
                {
                    if (line.ToUpper().IndexOf(FORGOT_PASSWORD_SUCCESS_MESSAGE.ToUpper()) > -1)
                    {
                        return true;
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Uses the same line scan as IsResetPasswordSuccessful but returns the first matching
        /// line. It returns an empty string when the body is empty or nothing matches.
        /// </summary>
        private string ResetPasswordSuccessfulText(IBrowsingContext context)
        {
            var resetPasswordText = string.Empty;
            var text = context.Active.Body.Text();
            if (!string.IsNullOrEmpty(text))
            {
                text = Helpers.Helper.RemoveTab(text);
                var textCollrction = text.Split('\n');
                var lstTexts = new List<string>(textCollrction);
                lstTexts.RemoveAll(x => { return string.IsNullOrEmpty(x.Trim()); });
                foreach (var line in lstTexts)
                {
                    if (line.ToUpper().IndexOf(FORGOT_PASSWORD_SUCCESS_MESSAGE.ToUpper()) > -1)
                    {
                        return line;
                    }
                }
            }
            return resetPasswordText;
        }
    }
}
