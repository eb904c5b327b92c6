using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using MvvmCross;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Login to the old portal in a browsing context that keeps cookies. The portal answers a good
    /// login with the agent's home page (under /CLIA/ for CLIA agents, which the downloads read
    /// from the address) and keeps the session in its cookie; a refused login shows the login form
    /// again with the portal's message.
    /// </summary>
    public class Login
    {
        public static readonly string LOGIN_URL = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/portlets/util/login/begin.do");
        public static readonly string CHANGE_PASSWORD_URL = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/portlets/util/changePassword/begin.do");
        public const string CHANGE_PASSWORD_SUCCESS_MESSAGE = "Your password has been changed successfully";

        /// <summary>
        /// True when the portal took the user name and password.
        /// </summary>
        public static async Task<bool> LoginToPortal(IBrowsingContext context, string username, string password, IProgress<ProgressRecord> progress)
        {
            progress?.Report(new ProgressRecord { Percentage = 10, DisplayText = "Connecting To Portal..." });
            await context.OpenAsync(LOGIN_URL);
            var form = context.Active?.QuerySelector<IHtmlFormElement>("#loginForm");
            if (form == null)
            {
                throw new Exception("Unable to load Portal Login Page");
            }
            progress?.Report(new ProgressRecord { Percentage = 30, DisplayText = "Logging in " + username });
            await form.SubmitAsync(new Dictionary<string, string>
            {
                { "{actionForm.userId}", username ?? string.Empty },
                { "{actionForm.password}", password ?? string.Empty }
            });
            return context.Active?.QuerySelector("#loginForm") == null;
        }

        public static Task<bool> LoginToPortal(IBrowsingContext context, string username, string password, IProgress<string> progress)
        {
            return LoginToPortal(context, username, password, new Progress<ProgressRecord>(r => progress?.Report(r.DisplayText)));
        }

        /// <summary>
        /// Logs in with the password saved for the agency of this portal user name; a refused login
        /// throws InvalidUsernamePasswordException with the portal's message.
        /// </summary>
        public async Task LoginToPortalAsync(IBrowsingContext context, string username, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var agency = Mvx.IoCProvider.Resolve<IAgencyService>().FindByPortalId(username);
            await LoginAsync(context, username, agency?.Password, token, progress);
        }

        /// <summary>
        /// Logs in with the current password and changes it to the new one; a refusal throws
        /// BMException with the portal's message.
        /// </summary>
        public async Task ChangePasswordAsync(IBrowsingContext context, string username, string currentPassword, string newPassword,
            CancellationToken token, IProgress<ProgressRecord> progress)
        {
            await LoginAsync(context, username, currentPassword, token, progress);
            await context.OpenAsync(CHANGE_PASSWORD_URL);
            var form = context.Active?.QuerySelector<IHtmlFormElement>("#changePassword");
            if (form == null)
            {
                throw new Exception("Unable to load Change Password Page");
            }
            await form.SubmitAsync(new Dictionary<string, string>
            {
                { "{actionForm.oldPassword}", currentPassword },
                { "{actionForm.newPassword}", newPassword },
                { "{actionForm.confirmPassword}", newPassword }
            });
            if (context.Active?.Body?.Text().IndexOf(CHANGE_PASSWORD_SUCCESS_MESSAGE, StringComparison.OrdinalIgnoreCase) < 0)
            {
                throw new BMException(ErrorText(context) ?? "Unable to Change Password");
            }
        }

        private static async Task LoginAsync(IBrowsingContext context, string username, string password, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var loggedIn = await LoginToPortal(context, username, password, progress);
            token.ThrowIfCancellationRequested();
            if (!loggedIn)
            {
                throw new InvalidUsernamePasswordException(ErrorText(context) ?? "Invalid User ID or Password");
            }
            progress?.Report(new ProgressRecord { Percentage = 100, DisplayText = "Login Successful" });
        }

        private static string ErrorText(IBrowsingContext context)
        {
            return context.Active?.QuerySelector(".errorMessage")?.TextContent.Trim();
        }
    }
}
