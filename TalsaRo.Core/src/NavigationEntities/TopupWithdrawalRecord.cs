/*
 * In-memory counterpart of a top-up or withdrawal row: a string Id, a date, and long CashIn and
 * CashOut.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class TopupWithdrawalRecord
    {
        public string Id { get; set; }
        public DateTime Date { get; set; }
        public long CashIn { get; set; }
        public long CashOut { get; set; }
    }
}
