/*
 * Messenger message with no payload. Its type and sender are all that subscribers receive.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ShowUsernamePasswordFragmentMessage : MvxMessage
    {
        public ShowUsernamePasswordFragmentMessage(object sender)
            :base(sender)
        {
        }

    }
}
