/*
 * Holds an error reply: timestamp as a long, numeric status, error text, message and request path.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class PortalErrorResponse
    {
        public long Timestamp { get; set; }
        public int Status { get; set; }
        public string Error { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
    }
}
