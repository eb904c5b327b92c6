/*
 * SQLite row for CombinationMember, linking a member and member type to a combination, with a
 * MinRiskCover amount and an income tax rate.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("CombinationMember")]
    public class CombinationMemberDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string CombinationId { get; set; }
        public string MemberId { get; set; }
        public int MemberType { get; set; }

        public long MinRiskCover { get; set; }
        public decimal IncomeTaxRate { get; set; }
    }
}
