/*
 * Messenger message carrying a Quotation reference from its sender to subscribers. It can be
 * replaced later through the public setter.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class QuotationSavedMessage : MvxMessage
    {
        public QuotationSavedMessage(object sender, Quotation quotation) 
            :base(sender)
        {
            Quotation = quotation;
        }

        public Quotation Quotation { get; set; }

    }
}
