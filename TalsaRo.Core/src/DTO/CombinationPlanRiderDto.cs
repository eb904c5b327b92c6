/*
 * SQLite row for CombinationPlanRider: one rider, by integer RiderId, attached to a combination
 * plan for a given member, with its own Term, Ppt, Sa and Premium.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("CombinationPlanRider")]
    public class CombinationPlanRiderDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string CombinationPlanId { get; set; }
        public int RiderId { get; set; }
        public string MemberId { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public long Sa { get; set; }
        public decimal Premium { get; set; }
    }
}
