/*
 * Wraps a PolicyDetail entity with a Selected flag for list choice.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class PolicyDetailSelectedRecord
    {
        public Entities.PolicyDetail PolicyDetail { get; set; }
        public bool Selected { get; set; }

    }
}
