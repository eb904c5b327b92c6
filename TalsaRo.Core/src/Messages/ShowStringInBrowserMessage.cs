/*
 * Messenger message carrying one HTML string, exposed as Html, which stays settable after
 * construction.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ShowStringInBrowserMessage : MvxMessage
    {
        public ShowStringInBrowserMessage(object sender, string html) : base(sender)
        {
            Html = html;
        }

        public string Html { get; set; }
    }
}
