/*
 * Messenger message with no payload beyond its sender. Its type alone is the signal.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class HideKeyboardMessage : MvxMessage
    {
        public HideKeyboardMessage(object sender) :base(sender)
        {
        }

    }
}
