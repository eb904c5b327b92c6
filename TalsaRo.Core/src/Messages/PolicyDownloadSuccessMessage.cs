/*
 * Messenger message pairing a policy number with string content. The constructor takes the number
 * first and the content second, and both stay settable.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class PolicyDownloadSuccessMessage : MvxMessage
    {
        public PolicyDownloadSuccessMessage(object sender, string policyno, string content) :base(sender)
        {
            PolicyNo = policyno;
            Content = content;
        }

        public string PolicyNo { get; set; }
        public string Content { get; set; }
    }
}
