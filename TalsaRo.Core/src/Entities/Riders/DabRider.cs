using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// Accidental death and disability benefit: a flat rate per 1000 of cover, cover up to age 70
    /// and at most 50,00,000 over all policies. Several members of one policy may each take it.
    /// </summary>
    public class DabRider : RiderBase
    {
        public DabRider() : base(null) { }

        public override int Id => Constants.DabRiderId;
        public override string ShortName => "Dab";
        public override string Name => "Accidental Death & Disability Benefit Rider";

        public override decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender) => 0.5m;

        public override int MaxEntryAge(PolicyDetail policyDetail) => policyDetail.Plan.MaxEntryAge;
        public override long MinAmount(PolicyDetail policyDetail) => 25000L;
        protected override long OverallLimit => 5000000L;
        public override bool AllowMultipleInOnePolicy => true;

        /// <summary>
        /// Policy term or 70 less the age at entry, whichever is less.
        /// </summary>
        public override int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail?.Plan == null || member == null) return 0;
            var age = EntryAge(policyDetail, member, calculationOn);
            return age < 0 ? 0 : Math.Max(0, Math.Min(policyDetail.Term, MaxMaturityAge(policyDetail) - age));
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new RiderValidator(this);
    }
}
