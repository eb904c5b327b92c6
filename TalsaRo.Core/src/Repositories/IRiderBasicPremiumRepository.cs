/*
 * Exposes the RiderBasicPremium rows as one enumerable table.
 */
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Repositories
{
    public interface IRiderBasicPremiumRepository
    {
        IEnumerable<RiderBasicPremium> Table { get; }
    }
}
