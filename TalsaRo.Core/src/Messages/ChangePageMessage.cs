/*
 * Messenger message carrying the id of the page to change to, stored as NewPageId.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ChangePageMessage : MvxMessage
    {
        public ChangePageMessage(object sender, int pageId)
            :base(sender)
        {
            NewPageId = pageId;
        }
        public int NewPageId { get; set; }

    }
}
