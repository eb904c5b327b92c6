/*
 * Holds the common portal reply fields: confirmation id, status, result info list and count.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class PortalBaseResult
    {
        public string ConfirmationId { get; set; }
        public string Status { get; set; }
        public List<PortalResultInfoList> ResultInfoList { get; set; }
        public int Count { get; set; }
    }
}
