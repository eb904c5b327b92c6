using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A numbered combination: a combination plan worked out for a holder (and other members)
    /// from the benefits asked for, giving the policies in Plans.
    /// </summary>
    public class Combination : BaseEntity, IAggregateRoot
    {
        private Member _policyMember;

        public Combination() : this(null) { }

        public Combination(object key) : base(key) { }

        public int No { get; set; }
        public DateTime Doc { get; set; }
        public ICombinationPlan CombinationPlan { get; set; }
        public bool IncludeDab { get; set; }
        public decimal Inflation { get; set; }
        public bool ProposeMinPolicy { get; set; }
        public decimal Sa { get; set; }
        public PromotionalSms PromotionalSms { get; set; }

        /// <summary>
        /// Holder's age at Doc on the plan's birthday basis, and last birthday.
        /// </summary>
        public int Age => CombinationPlan?.Age(this, Doc) ?? 0;
        public int AgeLastBirthday => CombinationPlan?.AgeLastBirthday(this, Doc) ?? 0;

        // Entry fields the validators name their messages after.
        public DateTime CalculationDate => Doc;
        public string HolderName => Holder?.Member?.Name;
        public DateTime HolederDob => Holder?.Member?.Dob ?? DateTime.MinValue;
        public int StartAge => CombinationDetails.FirstOrDefault()?.StartAge ?? 0;
        public int EndAge => CombinationDetails.FirstOrDefault()?.EndAge ?? 0;

        public EntityValidatorBase<Combination> Validator => CombinationPlan.Validator;

        public IList<CombinationMember> Members { get; } = new List<CombinationMember>();
        public IList<CombinationDetail> CombinationDetails { get; } = new List<CombinationDetail>();
        public IList<PolicyDetail> Plans { get; set; } = new List<PolicyDetail>();

        /// <summary>
        /// The client the combination is for; the holder's member unless set from a stored row.
        /// </summary>
        public Member PolicyMember
        {
            get { return _policyMember ?? Holder?.Member; }
            set { _policyMember = value; }
        }

        /// <summary>
        /// The member typed Holder; setting replaces it (null removes it).
        /// </summary>
        public CombinationMember Holder
        {
            get { return Members.FirstOrDefault(m => m.MemberType == MemberType.Holder); }
            set
            {
                if (value == null)
                {
                    RemoveMembers(MemberType.Holder);
                    return;
                }
                value.MemberType = MemberType.Holder;
                AddMember(value);
            }
        }

        /// <summary>
        /// Adds the member in place of any member of the same type.
        /// </summary>
        public void AddMember(CombinationMember member)
        {
            RemoveMembers(member.MemberType);
            Members.Add(member);
            if (member.MemberType == MemberType.Holder)
                _policyMember = null;
        }

        private void RemoveMembers(MemberType memberType)
        {
            foreach (var m in Members.Where(x => x.MemberType == memberType).ToList())
                Members.Remove(m);
        }
    }
}
