/*
 * Declares bonus lookups keyed by a type string: one Bonus by term, sa, date and revision flag,
 * with or without ppt; all Bonus rows of a type; the last valuation date; and decimal future
 * rates.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IBonusService
    {
        Bonus BonusRate(string type, int term, long sa,  DateTime asOnDate, bool revision);
        Bonus BonusRate(string type, int term, int ppt, long sa,  DateTime asOnDate, bool revision);
        IList<Bonus> BonusRate(string type);
        DateTime BonusLastValuationOn(string type);
        decimal FutureBonusRate(string type, int term, long sa);
        decimal FutureBonusRate(string type, int term, int ppt, long sa);
    }
}
