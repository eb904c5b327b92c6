/*
 * Exposes the Loyalty rows as one enumerable table.
 */
using TalsaRo.Core.NavigationEntities;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    public interface ILoyaltyRepository
    {
        IEnumerable<Loyalty> Table { get; }
    }
}
