/*
 * Messenger message carrying one text string from its sender to subscribers. The string stays
 * settable after construction.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class TextMessage : MvxMessage
    {
        public TextMessage (object sender, string message)
            :base(sender)
        {
            Message = message;
        }

        public string Message { get; set; }

    }
}
