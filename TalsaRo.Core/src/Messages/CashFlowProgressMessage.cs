/*
 * Messenger message reporting an integer progress value, fixed at construction because its setter
 * is private.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace TalsaRo.Core.Messages
{
    public class CashFlowProgressMessage : MvxMessage
    {
        public CashFlowProgressMessage(object sender, int progress) :base(sender)
        {
            Progress = progress;
        }
        public int Progress { get; private set; }
    }
}
