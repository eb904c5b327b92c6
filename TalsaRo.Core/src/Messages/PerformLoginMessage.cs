/*
 * Messenger message carrying a login id and a password as plain strings, in that constructor
 * order. Both stay settable after construction.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class PerformLoginMessage : MvxMessage
    {
        public PerformLoginMessage(object sender, string loginId, string password) 
            : base(sender)
        {
            LoginId = loginId;
            Password = password;
        }
        public string LoginId { get; set; }
        public string Password { get; set; }

    }
}
