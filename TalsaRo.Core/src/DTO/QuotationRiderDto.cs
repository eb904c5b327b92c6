/*
 * SQLite row for one rider, by integer RiderId, attached to a quotation detail line for a member,
 * with its own Term, Ppt, Sa and Premium.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("QuotationRider")]
    public class QuotationRiderDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string QuotationDetailId { get; set; }
        public int RiderId { get; set; }
        public string MemberId { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public long Sa { get; set; }
        public decimal Premium { get; set; }
    }
}
