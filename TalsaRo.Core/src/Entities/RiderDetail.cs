using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Riders;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A rider taken on a policy for one member, with its term, paying term, cover and premium per instalment.
    /// </summary>
    public class RiderDetail : BaseEntity
    {
        public RiderDetail() : this(null) { }

        public RiderDetail(object key) : base(key) { }

        public IRider Rider { get; set; }
        public Member Member { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public long Sa { get; set; }
        public decimal Premium { get; set; }
    }
}
