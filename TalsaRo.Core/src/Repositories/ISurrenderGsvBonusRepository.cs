/*
 * Exposes the SurrenderGsvBonus rows as one enumerable table.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Repositories
{
    public interface ISurrenderGsvBonusRepository
    {
        IEnumerable<SurrenderGsvBonus> Table { get; }
    }
}
