/*
 * Exposes the SurrenderGsv rows as one enumerable table.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Repositories
{
    public interface ISurrenderGsvRepository
    {
        IEnumerable<SurrenderGsv> Table { get; }
    }
}
