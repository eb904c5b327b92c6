using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Password login to the new portal: the password step makes the portal send a one-time code to
    /// the agent's mobile, and submitting that code with the IDAM id and OTP reference of the first
    /// reply returns the access token (OtpResponseDto.Accesstoken).
    /// </summary>
    public class LoginNewPortal : NewPortalClient
    {
        public const string LOGIN_PATH = "/api/agent/login";
        public const string OTP_PATH = "/api/agent/otp";
        public const string RESEND_OTP_PATH = "/api/agent/otp/resend";
        public const string USER_ROLE = "AGENT";

        /// <summary>
        /// Wrong credentials throw InvalidUsernamePasswordException with the portal's message.
        /// </summary>
        public async Task<AgentLoginResponseDto> LoginAsync(string loginId, string password, CancellationToken cancellationToken, IProgress<ProgressRecord> progress)
        {
            Report(progress, 10, "Connecting To Portal...");
            var result = await SendAsync<AgentLoginResponseDto>(HttpMethod.Post, LOGIN_PATH,
                new LoginInputDto { UserId = loginId, Password = password, UserRole = USER_ROLE }, null, cancellationToken,
                m => new InvalidUsernamePasswordException(m));
            Report(progress, 50, result?.Message ?? "OTP Sent");
            return result;
        }

        /// <summary>
        /// A wrong or expired code throws InvalidOTPException with the portal's message.
        /// </summary>
        public async Task<OtpResponseDto> SubmitOtpAsync(string loginId, string idamId, string otpReference, string otp,
            CancellationToken cancellationToken, IProgress<ProgressRecord> progress)
        {
            Report(progress, 60, "Verifying OTP...");
            var result = await SendAsync<OtpResponseDto>(HttpMethod.Post, OTP_PATH,
                new OtpSubmitDto { IdamId = idamId, OtpReference = otpReference, Otp = otp }, null, cancellationToken,
                m => new InvalidOTPException(m));
            if (string.IsNullOrEmpty(result?.Accesstoken))
            {
                throw new InvalidOTPException(result?.Message ?? "Unable to Login to Portal");
            }
            Report(progress, 100, "Login Successful");
            return result;
        }

        /// <summary>
        /// The reply carries the IDAM id and the new OTP reference to submit the next code with.
        /// </summary>
        public Task<OtpResponseDto> ResendOtpAsync(string idamId)
        {
            return SendAsync<OtpResponseDto>(HttpMethod.Post, RESEND_OTP_PATH, new OtpSubmitDto { IdamId = idamId }, null,
                CancellationToken.None, m => new InvalidOTPException(m));
        }
    }
}
