/*
 * Finds one IRider by int id, or lists all riders.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities.Riders;

namespace TalsaRo.Core.Services
{
    public interface IRiderService
    {
        IRider FindRiderById(int id);
        IList<IRider> AllRiders();
    }
}
