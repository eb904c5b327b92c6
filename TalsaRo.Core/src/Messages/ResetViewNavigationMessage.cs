/*
 * Declares a messenger message holding two Field values, From and To, and the two-member Field
 * enum those values come from.
 */
using MvvmCross.Plugin.Messenger;
using System.Linq;

namespace TalsaRo.Core.Messages
{
    public class ResetViewNavigationMessage : MvxMessage
    {
        public ResetViewNavigationMessage(object sender, Field from, Field to)
            :base(sender)
        {
            From = from;
            To = to;
        }

        public Field From { get; set; }
        public Field To { get; set; }


    }

    public enum Field
    {
        From,
        To,
    }

}
