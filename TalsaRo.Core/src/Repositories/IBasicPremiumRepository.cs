/*
 * Exposes the BasicPremium rows as one enumerable table.
 */
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Repositories
{
    public interface IBasicPremiumRepository
    {
        IEnumerable<BasicPremium> Table { get; }
    }
}
