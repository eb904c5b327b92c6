/*
 * Messenger message pairing a TermPpt value with a string tag. Both stay settable after
 * construction.
 */
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class TermPptMessage : MvxMessage
    {
        public TermPptMessage(object sender, TermPpt termPpt, string tag)
            :base(sender)
        {
            TermPpt = termPpt;
            Tag = tag;
        }

        public TermPpt TermPpt { get; set; }
        public string Tag { get; set; }
    }
}
