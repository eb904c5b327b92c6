/*
 * Messenger message carrying a tag, a string value and an integer value. The integer defaults to 0
 * when omitted, and all three are fixed after construction.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class SelectedMessage : MvxMessage
    {
        public SelectedMessage(object sender, string tag, string stringValue, int intValue = 0)
            :base(sender)
        {
            StringValue = stringValue;
            IntValue = intValue;
            Tag = tag;
        }
        public string Tag { get; private set; }
        public string StringValue { get; private set; }
        public int IntValue { get; private set; }
    }
}
