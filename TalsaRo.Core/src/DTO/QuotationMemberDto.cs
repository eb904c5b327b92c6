/*
 * SQLite row tying a member and member type to one quotation detail line, with that member's Sa
 * amount.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("QuotationMember")]
    public class QuotationMemberDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string QuotationDetailId { get; set; }
        public string MemberId { get; set; }
        public int MemberType { get; set; }

        public long Sa { get; set; }
    }
}
