/*
 * Holds one numbered, dated cash flow with separate decimal CashIn and CashOut amounts.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class YieldCalculatorRecord
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }

        public decimal CashIn { get; set; }
        public decimal CashOut { get; set; }
    }
}
