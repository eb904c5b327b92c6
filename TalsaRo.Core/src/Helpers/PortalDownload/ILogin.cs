/*
 * Disposable portal sign-in contract with password login, OTP submission and resend, and MPIN
 * login. Every step except ResendOtpAsync accepts a CancellationToken and reports ProgressRecord
 * updates. SubmitOtpAsync and ResendOtpAsync both take an idamId.
 */
using TalsaRo.Core.NavigationEntities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    public interface ILogin : IDisposable
    {
        Task<AgentLoginResponseDto> LoginAsync(string loginId, string password, CancellationToken cancellationToken, IProgress<ProgressRecord> progress);

        Task<OtpResponseDto> SubmitOtpAsync(string loginId, string idamId, string otpReference, string otp,
                                        CancellationToken cancellationToken, IProgress<ProgressRecord> progress);

        Task<OtpResponseDto> ResendOtpAsync(string idamId);

        Task<string> LoginUsingMPinAsync(string mpin, string mobileNo, string key, CancellationToken cancellationToken, IProgress<ProgressRecord> progress);
    }
}
