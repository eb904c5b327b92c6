/*
 * Pairs an integer percentage with display text; no range is enforced.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class ProgressRecord
    {
        public int Percentage { get; set; }

        public string DisplayText { get; set; }
    }
}
