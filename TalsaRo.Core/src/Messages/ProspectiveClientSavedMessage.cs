/*
 * Messenger message passing a ProspectiveClient to subscribers. Its public setter lets any holder
 * of the message replace the reference.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ProspectiveClientSavedMessage : MvxMessage
    {
        public ProspectiveClientSavedMessage(object sender, ProspectiveClient prospectiveClient)
            :base(sender)
        {
            ProspectiveClient = prospectiveClient;
        }

        public ProspectiveClient ProspectiveClient { get; set; }

    }
}
