namespace TalsaRo.Core.Entities.Rules
{
    /// <summary>
    /// A failed check: the message to show and the property (field) it belongs to.
    /// </summary>
    public class ValidationError
    {
        public ValidationError(string message, string property)
        {
            Message = message;
            Property = property;
        }

        public string Message { get; private set; }

        public string Property { get; private set; }
    }
}
