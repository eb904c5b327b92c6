/*
 * Stores figures for one policy's revival: the Fup date, the installments due, premiums, late fee
 * and totals, plus a validity date. The totals are stored as given, not computed here.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class RevivalResultRecord
    {
        public string PolicyNo { get; set; }

        public string PlanNo { get; set; }

        public DateTime Fup { get; set; }

        public int InstallmentsDue { get; set; }

        public decimal Premium { get; set; }

        public decimal TotalPremiumAmount { get; set; }

        public decimal LateFee { get; set; }

        public decimal TotalRevivalAmount { get; set; }

        public DateTime QuotationValidUpto { get; set; }
    }
}
