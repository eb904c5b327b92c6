using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// New term assurance rider: entry up to 65, cover up to age 75; on the whole-life plans 845
    /// and 945 it runs to age 75 (at most 35 years). Each member of a health plan may take it.
    /// </summary>
    public class TermRiderNew : TermRider
    {
        public TermRiderNew(IRiderBasicPremiumService premiumService) : base(premiumService) { }

        public override int Id => Constants.TermRiderNewId;
        public override string Name => "New Term Assurance Rider";
        public override int MaxEntryAge(PolicyDetail policyDetail) => 65;
        public override int MaxMaturityAge(PolicyDetail policyDetail) => 75;
        public override bool AllowMultipleInOnePolicy => true;

        public override int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail?.Plan != null && member != null && (policyDetail.Plan.Id == 845 || policyDetail.Plan.Id == 945))
            {
                var age = EntryAge(policyDetail, member, calculationOn);
                return age < 0 ? 0 : Math.Max(0, Math.Min(35, MaxMaturityAge(policyDetail) - age));
            }
            return base.Term(policyDetail, member, calculationOn);
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new TermRiderNewValidator();
    }
}
