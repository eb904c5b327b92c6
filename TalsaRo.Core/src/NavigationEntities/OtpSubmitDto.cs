/*
 * Sends an OTP with its reference and the IdamId it belongs to.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class OtpSubmitDto
    {
        public string IdamId { get; set; }
        public string Otp { get; set; }
        public string OtpReference { get; set; }
    }
}
