using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// One benefit wanted from a combination: an amount for a member between two ages, paid as a lump sum or regularly.
    /// </summary>
    public class CombinationDetail : BaseEntity
    {
        public CombinationDetail() : this(null) { }

        public CombinationDetail(object key) : base(key) { }

        public Member PolicyMember { get; set; }
        public CombinationBenefitType BenefitType { get; set; }
        public int StartAge { get; set; }
        public int EndAge { get; set; }
        public PaymentType PaymentType { get; set; }
        public long Amount { get; set; }
        public bool IncreaseWithInflation { get; set; }
    }
}
