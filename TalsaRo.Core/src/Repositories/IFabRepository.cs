/*
 * Exposes the Fab rows as one enumerable table.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Repositories
{
    public interface IFabRepository
    {
        IEnumerable<Fab> Table { get; }
    }
}
