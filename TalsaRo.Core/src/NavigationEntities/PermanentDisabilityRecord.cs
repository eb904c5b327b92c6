/*
 * Holds one dated row of a permanent disability projection: age, normal and accident risk cover,
 * premium, service tax, net premium and returns.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class PermanentDisabilityRecord
    {
        public DateTime Date { get; set; }
        public int Age { get; set; }
        public long NormalRiskCover { get; set; }
        public long AccidentRiskCover { get; set; }
        public int Premium { get; set; }
        public int ServiceTax { get; set; }
        public int NetPremium { get; set; }
        public long Returns { get; set; }
    }
}
