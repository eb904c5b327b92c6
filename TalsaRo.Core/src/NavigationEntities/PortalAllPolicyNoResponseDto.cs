/*
 * Holds a portal reply listing policy numbers, with status, one result info entry and a count.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class PortalAllPolicyNoResponseDto
    {
        public object ConfirmationId { get; set; }
        public string Status { get; set; }
        public PortalResultInfoList ResultInfoList { get; set; }
        public int Count { get; set; }
        public  List<Policy> Policies { get; set; }
    }

    /// <summary>
    /// Wraps one policy number string from the list.
    /// </summary>
    public class Policy
    {
        public string PolicyNumber { get; set; }
    }
}
