using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using System;
using System.Linq;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Searches for a sum assured (SA) that meets a target. Every SA returned is rounded down to
    /// the plan's SaMultipleOf step.
    /// </summary>
    public static class ReverseCalculation
    {
        /// <summary>
        /// Finds the SA whose premium, with all riders, first reaches the given premium. It starts
        /// from the premium itself, rounded to the step and raised to MinSa. newPremium receives
        /// the premium of the returned SA.
        /// </summary>
        public static long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            long sa;
            long sa2 = 0;

            var copyDetail = policyDetail.Copy(false);
            sa = (long)premium;
            // Integer divide then multiply rounds down: 123456 with a step of 5000 gives 120000.
            sa = sa / policyDetail.Plan.SaMultipleOf(policyDetail) * policyDetail.Plan.SaMultipleOf(policyDetail);
            if (sa < policyDetail.Plan.MinSa(policyDetail))
            {
                sa = policyDetail.Plan.MinSa(policyDetail);
            }
            do
            {
                // If rescaling produced the same SA as the last pass, add one step so the loop
                // always moves.
                if (sa == sa2)
                {
                    sa += policyDetail.Plan.SaMultipleOf(copyDetail);
                }
                sa2 = sa;
                copyDetail.Sa = sa;
                copyDetail.AddAllRiders(policyDetail);
                newPremium = copyDetail.Plan.Premium(copyDetail, copyDetail.Doc, decimal.Zero);
                // Once the target is reached: int.MaxValue means the plan has no cap, and a cap
                // above sa keeps sa. Otherwise sa is clamped to the cap and the premium
                // recomputed.
                if (newPremium >= premium)
                {
                    long saMax;
                    saMax = copyDetail.Plan.MaxSa(copyDetail);
                    if (saMax == int.MaxValue)
                        break;
                    if (saMax > sa)
                        break;
                    sa = saMax;
                    copyDetail.Sa = sa;
                    copyDetail.AddAllRiders(policyDetail);
                    newPremium = copyDetail.Plan.Premium(copyDetail, copyDetail.Doc, decimal.Zero);
                    break;
                }
                // Proportional rescale, assuming the premium grows roughly in line with SA. With
                // SA 100000, premium 5000 and target 6000 this gives 120000.
                decimal multiplyby = sa / newPremium;
                sa = (long)(premium * multiplyby);
                sa = sa / copyDetail.Plan.SaMultipleOf(copyDetail) * copyDetail.Plan.SaMultipleOf(copyDetail);
                copyDetail.Sa = sa;
                sa = sa / copyDetail.Plan.SaMultipleOf(copyDetail) * copyDetail.Plan.SaMultipleOf(copyDetail);
            } while (true);
            sa = sa / copyDetail.Plan.SaMultipleOf(copyDetail) * copyDetail.Plan.SaMultipleOf(copyDetail);
            return sa;
        }

        /// <summary>
        /// Finds the SA whose survival amount (or annuity purchase price) at maturity reaches the
        /// target. A maturity of 0 means the maturity of the plan's MinSa. Afterwards MinSa and the
        /// plan's minimum premium are enforced.
        /// </summary>
        public static long Maturity2SaForTraditionalPlans(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long sa;
            long sa2 = 0;
            decimal calcPremium;
            int runCount = 0;
            decimal minPremium = 0;
            PolicyDetail copyDetail;
            copyDetail = policyDetail.Copy(false);
            // Amounts are evaluated with Fup set to MaxFupPossible.
            copyDetail.Fup = copyDetail.MaxFupPossible;
            sa = maturity;
            if (maturity == 0)
            {
                copyDetail.Sa = policyDetail.Plan.MinSa(policyDetail);
                maturity = copyDetail.Plan.SurvivalAmount(copyDetail, copyDetail.MaturityDate);
            }
            else
            {
                copyDetail.Sa = maturity / copyDetail.Plan.SaMultipleOf(copyDetail) * copyDetail.Plan.SaMultipleOf(copyDetail);
            }
            sa = copyDetail.Sa;

            calcPremium = copyDetail.Plan.PremiumWithoutRider(copyDetail, copyDetail.Doc, decimal.Zero, true);
            if (copyDetail.Plan is IAnnuity annuity)
            {
                newMaturity = copyDetail.Plan.AnnuityPurchasePrice(copyDetail);
            }
            else
            {
                newMaturity = copyDetail.Plan.SurvivalAmount(copyDetail, copyDetail.MaturityDate);
            }

            decimal lastDiff = newMaturity;
            long lastCalculatedsa = sa;
            long lastCalculatedMaturity = newMaturity;
            int tries = 0;
            // At most 51 rescales. The loop stops when the gap to the target grows, or when it
            // stays unchanged more than 10 times.
            while (tries <= 50)
            {
                tries++;
                decimal diff1 = Math.Abs((decimal)newMaturity - maturity);
                if (lastDiff >= diff1)
                {
                    if (lastDiff == diff1)
                    {
                        runCount++;
                        if (runCount > 10)
                            break;
                    }
                    else
                    {
                        lastDiff = diff1;
                        lastCalculatedsa = sa;
                        lastCalculatedMaturity = newMaturity;
                    }
                }
                else
                {
                    break;
                }

                // Proportional rescale: SA 100000 giving 150000 with a target of 300000 gives
                // 200000.
                decimal divideby = sa / (decimal)newMaturity;
                sa = (long)(maturity * divideby);
                sa = sa / copyDetail.Plan.SaMultipleOf(copyDetail) * copyDetail.Plan.SaMultipleOf(copyDetail);

                // A repeated SA would cycle, so step down once.
                if (sa2 == sa)
                {
                    sa -= copyDetail.Plan.SaMultipleOf(copyDetail);
                }
                sa2 = sa;
                copyDetail.Sa = sa;
                if (copyDetail.Plan is IAnnuity annuity1)
                {
                    newMaturity = copyDetail.Plan.AnnuityPurchasePrice(copyDetail);
                }
                else
                {
                    newMaturity = copyDetail.Plan.SurvivalAmount(copyDetail, copyDetail.MaturityDate);
                }
            }
            // Restart from the closest SA found, then climb one step at a time until the target is
            // met. This is skipped when the amount is zero, since then the climb could not end.
            if (newMaturity != 0)
            {
                sa = lastCalculatedsa;
                newMaturity = lastCalculatedMaturity;
                while (newMaturity < maturity)
                {
                    sa += copyDetail.Plan.SaMultipleOf(copyDetail);
                    copyDetail.Sa = sa;
                    if (copyDetail.Plan is IAnnuity annuity5)
                    {
                        newMaturity = copyDetail.Plan.AnnuityPurchasePrice(copyDetail);
                    }
                    else
                    {
                        newMaturity = copyDetail.Plan.SurvivalAmount(copyDetail, copyDetail.MaturityDate);
                    }
                }
            }
            sa = Math.Max(sa, copyDetail.Plan.MinSa(copyDetail));
            calcPremium = copyDetail.Plan.PremiumWithoutRider(copyDetail, copyDetail.Doc, decimal.Zero, true);
            minPremium = copyDetail.Plan.MinPremium(copyDetail.Mode, copyDetail.Doc);
            // Below the plan's minimum premium, the SA is instead derived from that minimum
            // premium.
            if (calcPremium < minPremium)
            {
                sa = Premium2Sa(copyDetail, minPremium, out calcPremium);
            }
            copyDetail.Sa = sa;

            copyDetail.Sa = sa / copyDetail.Plan.SaMultipleOf(copyDetail) * copyDetail.Plan.SaMultipleOf(copyDetail);
            if (copyDetail.Plan is IAnnuity annuity4)
            {
                newMaturity = copyDetail.Plan.AnnuityPurchasePrice(copyDetail);
            }
            else
            {
                newMaturity = copyDetail.Plan.SurvivalAmount(copyDetail, copyDetail.MaturityDate);
            }
            return copyDetail.Sa;
        }
        /// <summary>
        /// The plan must be a LicPlan865, otherwise the cast throws. The annual premium is raised
        /// in steps of 1000 until the maturity amount reaches the target. A target of 0 means the
        /// maturity of MinSa.
        /// </summary>
        public static long Maturity2SaForDhanSanchay(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            var copyDetail = policyDetail.Copy(false);
            copyDetail.Fup = copyDetail.MaxFupPossible;
            var plan = (LicPlan865)policyDetail.Plan;
            if (maturity == 0)
            {
                copyDetail.Sa = policyDetail.Plan.MinSa(policyDetail);
                maturity = plan.SaOnMaturity(copyDetail);
            }
            else
            {
                copyDetail.Sa = plan.MinSa(copyDetail);
            }
            newMaturity = plan.SaOnMaturity(copyDetail);
            while (maturity > newMaturity)
            {
                var annualPremium = plan.SaToAnnualPremium(copyDetail.Sa, policyDetail.SurvivalBenefitOption);
                annualPremium += 1000;
                copyDetail.Sa = plan.AnnualPremiumToSa(annualPremium, policyDetail.SurvivalBenefitOption);
                newMaturity = plan.SaOnMaturity(copyDetail);
            }
            return copyDetail.Sa;
        }
    }
}
