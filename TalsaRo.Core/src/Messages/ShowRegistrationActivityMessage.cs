/*
 * Payload-free messenger message. Subscribers act on its type and sender alone.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ShowRegistrationActivityMessage : MvxMessage
    {
        public ShowRegistrationActivityMessage(object sender)
            :base(sender)
        {
        }

    }
}
