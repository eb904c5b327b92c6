/*
 * Messenger message that accepts any object but casts it to MiniPolicyRecord in the constructor,
 * so an item of another type fails there.
 */
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class MiniPolicyRegisterOptionMessage : MvxMessage
    {
        public MiniPolicyRegisterOptionMessage(object sender, object item)
            :base(sender)
        {
            MiniPolicyRecord = (MiniPolicyRecord)item;
        }

        public MiniPolicyRecord MiniPolicyRecord { get; set; }
    }
}
