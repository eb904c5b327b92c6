/*
 * SQLite row for the CombinationDetail table: one benefit entry of a combination, linked through
 * CombinationId and MemberId, covering a StartAge to EndAge span.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("CombinationDetail")]
    public class CombinationDetailDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string CombinationId { get; set; }
        public string MemberId { get; set; }
        public CombinationBenefitType BenefitType { get; set; }
        public int StartAge { get; set; }
        public int EndAge { get; set; }
        public PaymentType PaymentType { get; set; }
        public decimal Amount { get; set; }
        public bool IncreaseWithInflation { get; set; }
    }
}
