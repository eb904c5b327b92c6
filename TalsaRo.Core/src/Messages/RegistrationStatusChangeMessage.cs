/*
 * Messenger message with no payload. The sender and the message type are all that subscribers
 * receive.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class RegistrationStatusChangeMessage : MvxMessage
    {
        public RegistrationStatusChangeMessage(object sender)
            :base(sender)
        {
        }
    
    }
}
