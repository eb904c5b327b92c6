using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using MvvmCross;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Base for combination plans: the member ages are worked out here on the plan's birthday basis.
    /// </summary>
    public abstract class CombinationPlan : ICombinationPlan
    {
        public abstract int Id { get; }
        public abstract string Name { get; }
        public abstract DateTime StartDate { get; }
        public abstract DateTime ApplicableFrom { get; }
        public abstract DateTime EndDate { get; }
        public abstract bool MaleAllowed { get; }
        public abstract bool FemaleAllowed { get; }
        public abstract int MinEntryAge { get; }
        public abstract int MaxEntryAge { get; }
        public abstract bool NearBirthday { get; }
        public abstract CombinationBasedOn BasedOn { get; }
        public abstract bool DabApplicable { get; }
        public abstract IList<string> Highlights { get; }
        public abstract EntityValidatorBase<Combination> Validator { get; }

        public abstract IList<int> Term(Combination combination);
        public abstract IList<int> TermWithoutInstallment(Combination combination);
        public abstract bool IsTermValid(Combination combination, int term);
        public abstract int MinTerm();
        public abstract int MaxTerm(Combination combination);
        public abstract int MaturityAge();
        public abstract IList<PolicyDetail> Compute(Combination combination);
        public abstract int BenefitStartAge(Combination combination);

        /// <summary>
        /// Premium with tax of the computed policies at the plan's minimum Sa.
        /// </summary>
        public virtual decimal MinPremium(Combination combination)
        {
            decimal premium = 0;
            foreach (var policyDetail in Compute(combination))
            {
                policyDetail.Sa = policyDetail.Plan.MinSa(policyDetail);
                premium += policyDetail.Plan.PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, 0);
            }
            return premium;
        }

        public virtual int Age(Combination combination, DateTime calculationOn)
        {
            return HolderAge(combination, calculationOn);
        }

        public virtual int AgeLastBirthday(Combination combination, DateTime calculationOn)
        {
            var holder = combination?.Holder?.Member;
            return holder == null ? 0 : Helper.Age(false, holder.Dob, calculationOn);
        }

        public virtual int ProposerAge(Combination combination, DateTime calculationOn)
        {
            return MemberAge(combination, calculationOn, MemberType.Proposer, 1);
        }

        public virtual int HolderAge(Combination combination, DateTime calculationOn)
        {
            return MemberAge(combination, calculationOn, MemberType.Holder, 1);
        }

        public virtual int JointHolderAge(Combination combination, DateTime calculationOn)
        {
            return MemberAge(combination, calculationOn, MemberType.JointHolder, 1);
        }

        /// <summary>
        /// Age of the n-th (1 = first) member of the type; -1 when there is no such member, as the
        /// reports that ask for the first child expect.
        /// </summary>
        public virtual int MemberAge(Combination combination, DateTime calculationOn, MemberType memberType, int PositionOfMemberInListWhenMultiple)
        {
            var member = combination?.Members.Where(x => x.MemberType == memberType).ElementAtOrDefault(PositionOfMemberInListWhenMultiple - 1)?.Member;
            return member == null ? -1 : Helper.Age(NearBirthday, member.Dob, calculationOn);
        }

        /// <summary>
        /// Adds the accident benefit rider at its largest amount when the combination includes it;
        /// a rider the policy rejects is left out, as in Retirement814.
        /// </summary>
        protected void AddDab(Combination combination, PolicyDetail policyDetail, IList<PolicyDetail> policyDetails)
        {
            if (!combination.IncludeDab)
                return;
            var rider = Mvx.Resolve<IRiderService>().FindRiderById(Constants.DabRiderId);
            try
            {
                policyDetail.AddRiderDetail(new RiderDetail()
                {
                    Rider = rider,
                    Member = combination.Holder.Member,
                    Term = rider.Term(policyDetail, combination.Holder.Member, policyDetail.Doc),
                    Ppt = rider.Ppt(policyDetail, combination.Holder.Member, policyDetail.Doc),
                    Sa = rider.MaxAmount(policyDetail, policyDetails)
                });
            }
            catch { }
        }
    }
}
