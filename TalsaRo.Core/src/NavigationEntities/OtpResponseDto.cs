/*
 * Holds the reply to an OTP request or check: status and result info list, an error code and
 * message, the OTP and its reference, IdamId, user name, access token, last access time and roles.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class OtpResponseDto
    {
        public string ConfirmationId { get; set; }
        public string Status { get; set; }
        public List<PortalResultInfoList> ResultInfoList { get; set; }
        public int Count { get; set; }
        public string Name { get; set; }
        public string Accesstoken { get; set; }
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string Otp { get; set; }
        public string IdamId { get; set; }
        public string OtpReference { get; set; }
        public string LastAccessTime { get; set; }
        public List<string> Roles { get; set; }
    }
}
