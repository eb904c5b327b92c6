/*
 * Wraps a Combination entity with a Selected flag for list selection.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class CombinationRecord
    {
        public bool Selected { get; set; }
        public Entities.Combination Combination { get; set; }
    }
}
