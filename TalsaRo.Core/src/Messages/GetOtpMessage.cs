/*
 * Messenger message bundling three strings: an id, an OTP reference and the OTP itself. The
 * constructor takes them in that order, and all three stay settable.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class GetOtpMessage : MvxMessage
    {
        public GetOtpMessage(object sender, string idamId, string otpReference, string otp) : base(sender)
        {
            IdamId = idamId;
            OtpReference = otpReference;
            Otp = otp;
        }

        public string Otp { get; set; }
        public string IdamId { get; set; }
        public string OtpReference { get; set; }

    }
}
