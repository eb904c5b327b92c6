/*
 * Holds one premium due for a MiniPolicy, with dates, amounts and grace days as set by callers.
 * Only LateFeeApplicable is derived.
 */
using System;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class PremiumDueRecord
    {
        public MiniPolicy MiniPolicy { get; set; }

        public DateTime DueDate { get; set; }

        public int InstallmentPending { get; set; }
        
        public decimal LateFee { get; set; }

        public DateTime LateFeeValidUpto { get; set; }

        /// <summary>
        /// Recomputed on each read, and true only when LateFee is strictly positive: 0.00 gives
        /// false, 25.00 gives true.
        /// </summary>
        public bool LateFeeApplicable
        {
            get { return LateFee > decimal.Zero; }
        }

        public decimal ServiceTax { get; set; }
        
        public decimal LateFeeServiceTax { get; set; }

        public decimal TotalDue { get; set; }

        public int GraceDays { get; set; }
    }
}
