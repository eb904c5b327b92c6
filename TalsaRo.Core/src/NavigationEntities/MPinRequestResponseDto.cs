/*
 * Holds the reply to an MPIN request: count, user id, OTP reference, error code, message, result,
 * and whether the device and app ids already exist, as strings.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class MPinRequestResponseDto
    {
        public int count { get; set; }
        public string userId { get; set; }
        public string otpReference { get; set; }
        public string errorCode { get; set; }
        public string message { get; set; }
        public string deviceIdExist { get; set; }
        public string appIdExist { get; set; }
        public string result { get; set; }
    }
}
