/*
 * Pairs an Agency with a Selected flag as one selectable entry.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class AgencyRecord
    {
        public bool Selected { get; set; }
        public Agency Agency { get; set; }
    }
}
