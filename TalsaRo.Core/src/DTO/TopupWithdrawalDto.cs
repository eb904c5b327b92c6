/*
 * SQLite row for the QuotationTopupWithdrawal table: one dated CashIn and CashOut pair against a
 * quotation detail line, both held as whole-number longs.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("QuotationTopupWithdrawal")]
    public class TopupWithdrawalDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string QuotationDetailId { get; set; }
        public DateTime Date { get; set; }
        public long CashIn { get; set; }
        public long CashOut { get; set; }
    }
}
