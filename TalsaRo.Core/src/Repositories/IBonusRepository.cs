/*
 * Exposes the Bonus rows as one enumerable table.
 */
using TalsaRo.Core.Entities;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    public interface IBonusRepository
    {
        IEnumerable<Bonus> Table { get; }
    }
}
