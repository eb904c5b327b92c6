/*
 * Holds an error message together with a details string for it.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class ErrorRestApi
    {
        public string Message { get; set; }
        public string Details { get; set; }
    }
}
