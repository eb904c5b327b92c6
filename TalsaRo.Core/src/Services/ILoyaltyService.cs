/*
 * LaRate returns one Loyalty row for a plan, term and duration, or all rows of a plan as a
 * sequence.
 */
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Services
{
    public interface ILoyaltyService
    {
        Loyalty LaRate (int planId, int term, int duration);
        IEnumerable<Loyalty> LaRate (int planId);
    }
}
