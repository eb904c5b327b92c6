/*
 * Messenger message with no payload. Subscribers act on its type and sender alone.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class BackupMessage : MvxMessage
    {
        public BackupMessage(object sender) : base(sender)
        {
        }
    }
}
