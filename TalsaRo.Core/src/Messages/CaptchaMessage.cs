/*
 * Messenger message carrying one captcha string from its sender to subscribers. The value stays
 * settable.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class CaptchaMessage : MvxMessage
    {
        public CaptchaMessage(object sender, string captcha)
            :base(sender)
        {
            Captcha = captcha;
        }

        public string Captcha { get; set; }

    }
}
