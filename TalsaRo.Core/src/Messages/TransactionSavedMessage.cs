/*
 * Messenger message that may carry a BaseEntity. The entity parameter is optional and defaults to
 * null, so subscribers must allow for no entity.
 */
using TalsaRo.Core.DomainBase;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class TransactionSavedMessage : MvxMessage
    {
        public TransactionSavedMessage(object sender, BaseEntity entity = null)
            : base(sender)
        {
            Entity = entity;
        }

        public BaseEntity Entity { get; set; }

    }
}
