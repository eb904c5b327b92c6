/*
 * Payload-free messenger message. Subscribers respond to its type and sender alone.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ImportFromTalsaRoMessage : MvxMessage
    {
        public ImportFromTalsaRoMessage(object sender) : base(sender)
        {
        }
    }
}
