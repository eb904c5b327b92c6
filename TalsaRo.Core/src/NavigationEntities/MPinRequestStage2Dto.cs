/*
 * Second MPIN request step: the chosen MPIN with the OTP and its reference, the app and device
 * ids, user role, MpinExist and an encryption flag.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class MPinRequestStage2Dto
    {
        public string Mpin { get; set; }
        public string Otp { get; set; }
        public string OtpReference { get; set; }
        public string AppId { get; set; }
        public string DeviceId { get; set; }
        public string MpinExist { get; set; }
        public string UserRole { get; set; }
        public bool EncryptFlag { get; set; }
    }
}
