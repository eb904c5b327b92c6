/*
 * Payload-free messenger message. Subscribers react to its type and sender only.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class GeneralSettingSavedMessage : MvxMessage
    {
        public GeneralSettingSavedMessage(object sender)
            : base(sender)
        {
        }
    }
}
