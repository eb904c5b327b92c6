/*
 * Messenger message carrying an error text and the name of the field it concerns, set at
 * construction and read-only afterwards.
 */
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Messages
{
    public class ApplicationExceptionMessage :MvxMessage
    {
        public ApplicationExceptionMessage(object sender, string field, string message)
            :base(sender)
        {
            Field = field;
            Message = message;
        }

        public string Field { get; private set; }
        public string Message { get; private set; }
    }
}
