using TalsaRo.Core.DomainBase;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A member on a policy in one role (holder, joint holder, proposer, ...) with the cover on that life.
    /// </summary>
    public class PolicyMember : BaseEntity
    {
        public PolicyMember() : this(null) { }

        public PolicyMember(object key) : base(key) { }

        public MemberType MemberType { get; set; }
        public Member Member { get; set; }
        public long Sa { get; set; }

        public PolicyMemberRecord CopyForNavigation()
        {
            return new PolicyMemberRecord { Id = Id, MemberType = MemberType, Member = Member.CopyForNavigation(), Sa = Sa };
        }
    }
}
