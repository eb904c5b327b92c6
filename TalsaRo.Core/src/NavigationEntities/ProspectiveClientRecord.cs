/*
 * Wraps one ProspectiveClient entity with a Selected flag, false until set.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class ProspectiveClientRecord
    {
        public bool Selected { get; set; }

        public ProspectiveClient ProspectiveClient { get; set; }
    }
}
