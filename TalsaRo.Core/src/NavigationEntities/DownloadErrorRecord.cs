/*
 * Holds the error details of a failed download: message, exception message, exception type and
 * stack trace.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class DownloadErrorRecord
    {
        public string message { get; set; }
        public string exceptionMessage { get; set; }
        public string exceptionType { get; set; }
        public string stackTrace { get; set; }
    }
}
