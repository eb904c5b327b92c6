/*
 * Payload-free messenger message. Subscribers react to its type and sender only.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class RestoreMessage : MvxMessage
    {
        public RestoreMessage(object sender) :base(sender)
        {
        }

    }
}
