/*
 * Messenger message carrying a captcha image as a string, which stays settable after construction.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class CaptchaImageSavedMessage : MvxMessage
    {
        public CaptchaImageSavedMessage(object sender, string captchaImage) :base(sender)
        {
            CaptchaImage = captchaImage;
        }

        public string CaptchaImage { get; set; }

    }
}
