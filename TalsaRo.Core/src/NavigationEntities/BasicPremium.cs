/*
 * Holds one basic premium rate row for a plan, keyed by term, Ppt, age, gender, plan option and
 * FromYear. It is bounded by FromDate to ToDate and FromSa to ToSa, and carries Rate and
 * Class1Rate.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class BasicPremium
    {
        public int PlanId { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public int Age { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public long FromSa { get; set; }
        public long ToSa { get; set; }
        public int FromYear { get; set; }
        public int PlanOption { get; set; }
        public int Gender { get; set; }
        public decimal Rate { get; set; }
        public decimal Class1Rate { get; set; } 
    }
}
