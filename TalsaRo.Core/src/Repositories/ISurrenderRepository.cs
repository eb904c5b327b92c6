/*
 * Exposes the Surrender rows as one enumerable table.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Repositories
{
    public interface ISurrenderRepository
    {
        IEnumerable<Surrender> Table { get; }
    }
}
