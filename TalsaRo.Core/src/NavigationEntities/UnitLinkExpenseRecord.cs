/*
 * Holds one dated row of charges for a named plan at a given age: Premium, AllocationCharge,
 * NetAllocation, the per-cover charges, Fmc, AdminCharge, ServiceTax and TotalCharge. All amounts
 * are decimals, and the type does no summing, so TotalCharge is whatever the caller stores.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class UnitLinkExpenseRecord
    {
        public string PlanName { get; set; }
        public DateTime Date { get; set; }
        public int Age { get; set; }
        public decimal Premium { get; set; }
        public decimal AllocationCharge { get; set; }
        public decimal NetAllocation { get; set; }
        public decimal LifeCharge { get; set; }
        public decimal DabCharge { get; set; }
        public decimal CriticalIllnessCharge { get; set; }
        public decimal MSBCharge { get; set; }
        public decimal HCBCharge { get; set; }
        public decimal Fmc { get; set; }
        public decimal AdminCharge { get; set; }
        public decimal ServiceTax { get; set; }
        public decimal TotalCharge { get; set; }
    }
}
