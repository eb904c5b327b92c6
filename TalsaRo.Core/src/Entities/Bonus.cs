/*
 * A plain data holder for one bonus rate with its keys: a type, a valuation year, From/To bounds
 * on Sa, term, PPT and Doc, and a Revision flag.
 */
using System;

namespace TalsaRo.Core.Entities
{
    public class Bonus
    {
        public string BonusType { get; set; }
        public DateTime ValuationYear { get; set; }
        public long FromSa { get; set; }
        public long ToSa { get; set; }

        public int FromTerm { get; set; }
        public int ToTerm { get; set; }

        public int FromPPT { get; set; }
        public int ToPPT { get; set; }

        public decimal Rate { get; set; }
        public DateTime FromDoc { get; set; }
        public DateTime ToDoc { get; set; }
        public bool Revision { get; set; }
    }
}
