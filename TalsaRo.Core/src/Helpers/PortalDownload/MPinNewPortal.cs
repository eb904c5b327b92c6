using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Sets up login by MPIN for a logged-in agent: the first request makes the portal send a
    /// one-time code, which the user types in; the second sends the MPIN with that code and returns
    /// the key that LoginV3.LoginUsingMPinAsync sends later with the MPIN and mobile number.
    /// </summary>
    public class MPinNewPortal : NewPortalClient
    {
        public const string MPIN_REQUEST_PATH = "/api/agent/mpin/request";
        public const string MPIN_PATH = "/api/agent/mpin";

        public async Task<string> SetMPinAsync(string systemId, string mobileNo, string mpin, string token, CancellationToken cancellationToken,
            IProgress<ProgressRecord> progress)
        {
            Report(progress, 10, "Requesting OTP for MPIN...");
            var request = await SendAsync<MPinRequestResponseDto>(HttpMethod.Post, MPIN_REQUEST_PATH,
                new MPinRequestStage1Dto { AppId = TalsaRoConst.SOFTWARE_ID, DeviceId = systemId, UserRole = LoginNewPortal.USER_ROLE },
                token, cancellationToken);
            var otp = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                InputType = InputType.Default,
                OkText = "Submit",
                Title = "MPIN Setup",
                Message = "Enter the OTP sent to " + mobileNo
            });
            if (!otp.Ok || string.IsNullOrWhiteSpace(otp.Text))
            {
                throw new InvalidOTPException("OTP not entered");
            }
            Report(progress, 50, "Setting MPIN...");
            var result = await SendAsync<MPinStage2ResponseDto>(HttpMethod.Post, MPIN_PATH, new MPinRequestStage2Dto
            {
                Mpin = mpin,
                Otp = otp.Text.Trim(),
                OtpReference = request?.otpReference,
                AppId = TalsaRoConst.SOFTWARE_ID,
                DeviceId = systemId,
                MpinExist = request?.deviceIdExist,
                UserRole = LoginNewPortal.USER_ROLE
            }, token, cancellationToken, m => new InvalidMPinRequestException(m));
            if (string.IsNullOrEmpty(result?.UserKey))
            {
                throw new InvalidMPinRequestException(result?.Result ?? "Unable to set MPIN");
            }
            Report(progress, 100, "MPIN Set");
            return result.UserKey;
        }
    }
}
