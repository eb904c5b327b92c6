/*
 * Messenger message whose only stored content is its sender, so subscribers act on the message
 * type itself.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ShowContactDetailMessage : MvxMessage
    {
        public ShowContactDetailMessage(object sender, ContactDetail addressDetail)
            :base(sender)
        {

        }

    }
}
