using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// The app's portal login: LoginNewPortal's password and OTP steps, and login by MPIN with the
    /// key that MPinNewPortal.SetMPinAsync returned.
    /// </summary>
    public class LoginV3 : LoginNewPortal, ILogin
    {
        public const string MPIN_LOGIN_PATH = "/api/agent/mpin/login";

        /// <summary>
        /// Returns the access token; a refused MPIN throws InvalidMPinRequestException.
        /// </summary>
        public async Task<string> LoginUsingMPinAsync(string mpin, string mobileNo, string key, CancellationToken cancellationToken, IProgress<ProgressRecord> progress)
        {
            Report(progress, 10, "Logging in using MPIN...");
            var result = await SendAsync<LoginMPinResponseDto>(HttpMethod.Post, MPIN_LOGIN_PATH,
                new LoginMPinInputDto { Mpin = mpin, MobileNumber = mobileNo, UserKey = key, AppId = TalsaRoConst.SOFTWARE_ID, Remmberme = "true" },
                null, cancellationToken, m => new InvalidMPinRequestException(m));
            Report(progress, 100, "Login Successful");
            return string.IsNullOrEmpty(result?.AccessToken) ? result?.Token : result.AccessToken;
        }
    }
}
