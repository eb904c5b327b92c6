/*
 * Messenger message whose only stored content is its sender, so subscribers act on the message
 * type itself.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ShowAddressDetailMessage : MvxMessage
    {
        public ShowAddressDetailMessage(object sender, AddressDetail addressDetail)
            :base(sender)
        {

        }
    }
}
