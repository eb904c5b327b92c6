using TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// Accident benefit without the disability cover; same limits as the Dab rider, a lower rate,
    /// one per policy and not together with the Dab rider.
    /// </summary>
    public class AccidentOnlyRider : DabRider
    {
        public override int Id => Constants.AccidentRiderId;
        public override string ShortName => "Ab";
        public override string Name => "Accident Benefit Rider";

        public override decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender) => 0.4m;

        public override bool AllowMultipleInOnePolicy => false;

        public override EntityValidatorBase<PolicyDetail> Validator => new AccidentOnlyRiderValidator();
    }
}
