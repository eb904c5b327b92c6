/*
 * Carries the inputs for a late fee calculation: policy and plan numbers, holder name, Doc and Fup
 * dates, mode, premium, the date to calculate on and installments paid.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class LateFeeCalculatorRecord
    {
        public string PolicyNo { get; set; }
        public string HolderName { get; set; }
        public string PlanNo { get; set; }
        public DateTime Doc { get; set; }
        public Mode Mode { get; set; }
        public decimal Premium { get; set; }
        public DateTime Fup { get; set; }
        public DateTime CalculationOn { get; set; }
        public int InstallmentPaid { get; set; }
    }
}
