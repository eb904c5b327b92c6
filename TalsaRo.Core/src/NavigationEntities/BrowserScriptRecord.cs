/*
 * Pairs a script string with a message to display alongside it.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class BrowserScriptRecord
    {
        public string Script { get; set; }
        public string DisplayMessage { get; set; }
    }
}
