/*
 * Holds one row of a cash flow projection: duration, date, ages, risk covers, premium parts, tax
 * rebate, returns, surrender and loan amounts.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class CashFlowRecord
    {
        public int Duration { get; set; }
        public DateTime Date { get; set; }
        public int Age { get; set; }
        public int ChildAge { get; set; }
        public long NormalRiskCover { get; set; }
        public long AccidentRiskCover { get; set; }
        public int NormalPremium { get; set; }
        public int HealthPremium { get; set; }
        public int ServiceTax { get; set; }
        public int TaxRebate { get; set; }
        public int NetPremium { get; set; }
        public long Returns { get; set; }
        public long CashInHand { get; set; }
        public long SurrenderAmount { get; set; }
        public long LoanAmount { get; set; }
        /// <summary>
        /// Tells whether CashInHand should be shown for this row.
        /// </summary>
        public bool ShowCashInHand { get; set; }
    }
}
