/*
 * Messenger message handing one MiniPolicy reference to subscribers, stored exactly as passed in,
 * with no null check.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class GeneratePolicyDataSheetPdfMessage : MvxMessage
    {
        public GeneratePolicyDataSheetPdfMessage(object sender, MiniPolicy item) :base(sender)
        {
            MiniPolicy = item;
        }

        public MiniPolicy MiniPolicy { get; set; }

    }
}
