/*
 * Messenger message pairing a policy number with string content for a policy image. The number
 * comes first in the constructor, and both stay settable.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class PolicyImageSuccessMessage : MvxMessage
    {
        public PolicyImageSuccessMessage(object sender, string policyno, string content) : base(sender)
        {
            PolicyNo = policyno;
            Content = content;
        }

        public string PolicyNo { get; set; }
        public string Content { get; set; }
    }
}
