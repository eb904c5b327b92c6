/*
 * Computes surrender values for child plans whose cover starts after Doc. Both public methods
 * price the premium at Doc without riders, convert it to an annual figure for the policy's mode,
 * and split on the plan's risk start date. Before that date only part of the premiums paid is
 * returned (ValueBeforeRisk). From it onward, a premium value is added to vested bonus cash value,
 * plus guaranteed additions in Child, minus survival benefits already paid. Regular-premium
 * policies whose FUP is less than three years past Doc get 0 on both sides.
 */
using System;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public static class SurrenderCalculation
    {
        public static int Child(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // A missing policy or plan yields 0 rather than an exception.
            if (policyDetail == null || policyDetail.Plan == null)
            {
                return 0;
            }

            IPlan plan = policyDetail.Plan;
            decimal premium = plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0m, true);
            int annualPremium = Helper.AnnualPremium(premium, policyDetail.Mode);
            DateTime riskStartDate = plan.RiskStartDate(policyDetail);

            if (calculationOn >= riskStartDate)
            {
                decimal premiumValue = PremiumValueAfterRisk(policyDetail, premium, annualPremium, riskStartDate);
                decimal bonusValue = plan.VestedBonusCashValue(policyDetail, calculationOn, includeFractionYear);
                decimal gaValue = plan.GaAmountCashValue(policyDetail, calculationOn, includeFractionYear);
                long survivalBenefitPaid = plan.SurvivalBenefitPaid(policyDetail, calculationOn);
                // Math.Round on decimal uses banker's rounding, so a value ending in .5 rounds to
                // the even integer.
                return (int)Math.Round(premiumValue + bonusValue + gaValue - survivalBenefitPaid);
            }

            return ValueBeforeRisk(policyDetail, calculationOn, premium, annualPremium, riskStartDate);
        }

        public static int ChildCareer(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            if (policyDetail == null || policyDetail.Plan == null)
            {
                return 0;
            }

            IPlan plan = policyDetail.Plan;
            decimal premium = plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0m, true);
            int annualPremium = Helper.AnnualPremium(premium, policyDetail.Mode);
            DateTime riskStartDate = plan.RiskStartDate(policyDetail);

            if (calculationOn >= riskStartDate)
            {
                decimal premiumValue = PremiumValueAfterRisk(policyDetail, premium, annualPremium, riskStartDate);
                decimal bonusValue = 0m;
                // Bonus counts only when surrendering more than five years before maturity; in the
                // final five years it is left out.
                if (calculationOn < policyDetail.MaturityDate.AddYears(-5))
                {
                    bonusValue = plan.VestedBonusCashValue(policyDetail, calculationOn, includeFractionYear);
                }

                long survivalBenefitPaid = plan.SurvivalBenefitPaid(policyDetail, calculationOn);
                return (int)Math.Round(premiumValue + bonusValue - survivalBenefitPaid);
            }

            return ValueBeforeRisk(policyDetail, calculationOn, premium, annualPremium, riskStartDate);
        }

        private static decimal PremiumValueAfterRisk(PolicyDetail policyDetail, decimal premium, int annualPremium, DateTime riskStartDate)
        {
            if (policyDetail.Ppt == 1)
            {
                // Single premium returns 90% of the one premium, whatever the date.
                return premium * 0.9m;
            }

            if (policyDetail.Fup >= Helper.AddYears(policyDetail.Doc, 3))
            {
                decimal beforeRisk = PremiumsBeforeRisk(policyDetail, premium, annualPremium, riskStartDate);
                // Installments from risk start to FUP, less one, are each valued at 30% of the
                // modal premium.
                decimal afterRisk = (Helper.Installments(riskStartDate, policyDetail.Fup, policyDetail.Mode) - 1) * premium * 0.3m;
                return beforeRisk + afterRisk;
            }

            return 0m;
        }

        private static int ValueBeforeRisk(PolicyDetail policyDetail, DateTime calculationOn, decimal premium, int annualPremium, DateTime riskStartDate)
        {
            if (policyDetail.Ppt == 1)
            {
                // A single premium returns nothing before three years from Doc, even though it is
                // fully paid.
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 3))
                {
                    return (int)Math.Round(premium * 0.9m);
                }

                return 0;
            }

            if (policyDetail.Fup >= Helper.AddYears(policyDetail.Doc, 3))
            {
                decimal beforeRisk = PremiumsBeforeRisk(policyDetail, premium, annualPremium, riskStartDate);
                // Math.Max stops the value from going negative when the installments before risk
                // start are worth less than one annual premium.
                return (int)Math.Round(Math.Max(0m, beforeRisk));
            }

            return 0;
        }

        private static decimal PremiumsBeforeRisk(PolicyDetail policyDetail, decimal premium, int annualPremium, DateTime riskStartDate)
        {
            // Premiums due before risk start, less one annual premium, at 90%. For example, with a
            // 10000 premium, an equal annual premium and 3 installments counted, the result is
            // (30000 - 10000) * 0.9 = 18000.
            return (Helper.Installments(policyDetail.Doc, riskStartDate.AddDays(-1), policyDetail.Mode) * premium - annualPremium) * 0.9m;
        }
    }
}
