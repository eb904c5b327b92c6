using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// Family benefit on the proposer's life for children's plans; priced and limited like the
    /// premium waiver rider, with its own rates.
    /// </summary>
    public class FamilyBenefitRider : PwbRider
    {
        public FamilyBenefitRider(IRiderBasicPremiumService premiumService) : base(premiumService) { }

        public override int Id => Constants.FamilyBenefitRiderId;
        public override string ShortName => "Fb";
        public override string Name => "Family Benefit Rider";
    }
}
