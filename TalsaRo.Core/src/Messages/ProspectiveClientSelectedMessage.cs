/*
 * Messenger message passing a ProspectiveClient to subscribers. The private setter keeps the
 * reference fixed once the constructor has set it.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ProspectiveClientSelectedMessage : MvxMessage
    {
        public ProspectiveClientSelectedMessage(object sender, ProspectiveClient prospectiveClient)
            :base (sender)
        {
            ProspectiveClient = prospectiveClient;
        }
        public ProspectiveClient ProspectiveClient { get; private set; }

    }
}
