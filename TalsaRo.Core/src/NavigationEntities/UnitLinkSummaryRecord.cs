/*
 * Holds one dated summary row for a named plan, pairing units with amounts for allocation,
 * deduction and balance, alongside Nav, Premium, Topup, Withdrawal and SurrenderAmount. Each value
 * is a plain decimal property, and the type does no calculation.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class UnitLinkSummaryRecord
    {
        public string PlanName { get; set; }
        public DateTime Date { get; set; }
        public decimal Nav { get; set; }
        public decimal Premium { get; set; }
        public decimal Topup { get; set; }
        public decimal AllocationUnits { get; set; }
        public decimal AllocationAmount { get; set; }
        public decimal DeductionUnits { get; set; }
        public decimal DeductionAmount { get; set; }
        public decimal Withdrawal { get; set; }
        public decimal BalanceUnits { get; set; }
        public decimal BalanceAmount { get; set; }
        public decimal SurrenderAmount { get; set; }
    }
}
