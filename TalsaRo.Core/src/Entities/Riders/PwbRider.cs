using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// Premium waiver on the proposer's life: on the proposer's death the premiums still due are
    /// waived. The Sa is the instalment premium waived (policy and other riders), so the rate is per 100.
    /// </summary>
    public class PwbRider : RiderBase
    {
        public PwbRider(IRiderBasicPremiumService premiumService) : base(premiumService) { }

        public override int Id => Constants.PwbRiderId;
        public override string ShortName => "Pwb";
        public override string Name => "Premium Waiver Benefit Rider";
        public override int MaxEntryAge(PolicyDetail policyDetail) => 55;
        public override long MinAmount(PolicyDetail policyDetail) => 1L;
        public override int SaMultipleOf(PolicyDetail policyDetail) => 1;

        public override Member Member(PolicyDetail policyDetail)
        {
            return policyDetail.Proposer ?? policyDetail.Holder;
        }

        public override decimal Premium(PolicyDetail policyDetail, RiderDetail riderDetail, DateTime calculationOn)
        {
            if (policyDetail.Plan == null) return 0m;
            var age = Helper.Age(policyDetail.Plan.NearBirthday, riderDetail.Member.Dob, calculationOn);
            var sa = riderDetail.Sa == 0 ? MaxAmount(policyDetail, null) : riderDetail.Sa;
            return sa * BasicPremium(policyDetail.Plan.Id, age, riderDetail.Term, riderDetail.Ppt, riderDetail.Member.Gender) / 100m;
        }

        /// <summary>
        /// Instalment premium of the policy and of its other (non-waiver) riders.
        /// </summary>
        public override long MaxAmount(PolicyDetail policyDetail, IList<PolicyDetail> policyDetails = null)
        {
            if (policyDetail?.Plan == null) return 0L;
            var premium = policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
            foreach (var rd in policyDetail.Riders.Where(r => !(r.Rider is PwbRider) && r.Rider.Id != Constants.CiPwbRiderId))
                premium += rd.Premium == 0 ? rd.Rider.Premium(policyDetail, rd, policyDetail.Doc) : rd.Premium;
            return (long)Math.Round(premium, 0);
        }

        /// <summary>
        /// The rider runs over the premium paying term; 0 when that goes past age 70.
        /// </summary>
        public override int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail?.Plan == null || member == null) return 0;
            var age = EntryAge(policyDetail, member, calculationOn);
            return age < 0 || age + policyDetail.Ppt > MaxMaturityAge(policyDetail) ? 0 : policyDetail.Ppt;
        }

        public override int Ppt(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            return Term(policyDetail, member, calculationOn);
        }

        /// <summary>
        /// Not for single premium policies.
        /// </summary>
        public override bool IsAvailable(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            return Ppt(policyDetail, member, calculationOn) > 1;
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new RiderValidator(this);
    }
}
