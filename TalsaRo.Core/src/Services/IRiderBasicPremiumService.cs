/*
 * Returns a rider's decimal basic premium from age, term, ppt and gender, optionally also keyed by
 * plan.
 */
namespace TalsaRo.Core.Services
{
    public interface IRiderBasicPremiumService
    {
        decimal BasicPremium(int riderId, int age, int term, int ppt, Gender gender);
        decimal BasicPremium(int riderId, int planId, int age, int term, int ppt, Gender gender);
    }
}
