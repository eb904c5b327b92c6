/*
 * Messenger message handing subscribers the chosen IPlan, fixed at construction because the setter
 * is private.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class PlanSelectedMessage : MvxMessage
    {
        public PlanSelectedMessage(object sender, IPlan plan)
            :base (sender)
        {
            Plan = plan;
        }
        public IPlan Plan { get; private set; }

    }
}
