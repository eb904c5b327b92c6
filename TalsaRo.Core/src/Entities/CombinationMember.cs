using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A member of a combination in one role, with the income-tax rate and the least risk cover wanted on that life.
    /// </summary>
    public class CombinationMember : BaseEntity
    {
        public CombinationMember() : this(null) { }

        public CombinationMember(object key) : base(key) { }

        public MemberType MemberType { get; set; }
        public Member Member { get; set; }
        public decimal IncomeTaxRate { get; set; }
        public long MinRiskCover { get; set; }
    }
}
