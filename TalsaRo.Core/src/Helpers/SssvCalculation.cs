using System;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Special surrender value of a single-premium policy in its first three years: the whole Sa is
    /// paid up, so Sa, vested bonus, GA (and interim bonus with includeFractionYear) are scaled by the
    /// plan's surrender factor (%), without the paid-up rules that count premium years.
    /// </summary>
    public static class SssvCalculation
    {
        public static decimal SinglePremiumBefore3years(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var plan = (LicPlan)policyDetail.Plan;
            decimal value = policyDetail.Sa + plan.VestedBonus(policyDetail, calculationOn) + plan.GaAmount(policyDetail, calculationOn, includeFractionYear);
            if (includeFractionYear)
            {
                value += plan.InterimBonusAmount(policyDetail, calculationOn);
            }
            return Math.Round(value * plan.SurrenderValueFactor(policyDetail, calculationOn) / 100);
        }
    }
}
