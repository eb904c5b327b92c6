/*
 * Messenger message carrying a PolicyDetailRecord to subscribers. It is set once in the
 * constructor and is read-only afterwards.
 */
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ShowPolicyDetailMessage : MvxMessage
    {
        public ShowPolicyDetailMessage(object sender, PolicyDetailRecord policyDetailRecord)
            :base(sender)
        {
            PolicyDetailRecord = policyDetailRecord;
        }

        public PolicyDetailRecord PolicyDetailRecord { get; private set; }

    }
}
