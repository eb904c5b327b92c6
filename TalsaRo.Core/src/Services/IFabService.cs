/*
 * Looks up one Fab by type, premiumPaid and sa, or lists every Fab of a type.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IFabService
    {
        Fab FabRate(string type, int premiumPaid, long sa);
        IList<Fab> FabRate(string type);
    }
}
