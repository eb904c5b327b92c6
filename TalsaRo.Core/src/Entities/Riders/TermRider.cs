using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// Term assurance rider: pays its Sa on death within its term, on top of the policy cover.
    /// Rates per 1000 by age, term and paying term from the rider rate table.
    /// </summary>
    public class TermRider : RiderBase
    {
        public TermRider(IRiderBasicPremiumService premiumService) : base(premiumService) { }

        public override int Id => Constants.TermRiderId;
        public override string ShortName => "Tr";
        public override string Name => "Term Rider";

        public override long RiskCover(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            return RiderSa(policyDetail, member);
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new TermRiderValidator();
    }
}
