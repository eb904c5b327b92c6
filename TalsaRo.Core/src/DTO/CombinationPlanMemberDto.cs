/*
 * SQLite row for CombinationPlanMember, tying a member and member type to a combination plan, with
 * its own Sa amount.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("CombinationPlanMember")]
    public class CombinationPlanMemberDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string CombinationPlanId { get; set; }
        public string MemberId { get; set; }
        public int MemberType { get; set; }
        public long Sa { get; set; }
    }
}
