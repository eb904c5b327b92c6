/*
 * Holds one premium row as settable properties, with From/To pairs for dates and Int64 amounts; it
 * has no logic and never checks that a From value is below its To value.
 */
using TalsaRo.Core.Entities.GenericEntities;
using System;

namespace TalsaRo.Core.Entities.NavigationEntities
{
     public class BasicPremium
    {
        public int PlanId { get; set; }

        public int Term { get; set; }

        public int Ppt { get; set; }

        public int Age { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public Int64 FromSa { get; set; }

        public Int64 ToSa { get; set; }

        public int FromYear { get; set; }

        public decimal Rate { get; set; }

        public decimal Class1Rate { get; set; }

        /// <summary>
        /// Leaves every property at its default: zero for the numbers and DateTime.MinValue for
        /// both dates.
        /// </summary>
        public BasicPremium()
        { }
    }
}
