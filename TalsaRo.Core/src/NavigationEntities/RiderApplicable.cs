/*
 * Pairs an IRider with AutoAdd and Inbuilt flags, each false unless set.
 */
using TalsaRo.Core.Entities.Riders;

namespace TalsaRo.Core.NavigationEntities
{
    public class RiderApplicable
    {
        public IRider Rider { get; set; }
        
        public bool AutoAdd { get; set; }
        
        public bool Inbuilt { get; set; }
    }
}
