using System;
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A dated top-up (CashIn) or partial withdrawal (CashOut) on a unit-linked policy.
    /// </summary>
    public class TopupWithdrawal : BaseEntity
    {
        public TopupWithdrawal() : this(null) { }

        public TopupWithdrawal(object key) : base(key) { }

        public DateTime Date { get; set; }
        public long CashIn { get; set; }
        public long CashOut { get; set; }
    }
}
