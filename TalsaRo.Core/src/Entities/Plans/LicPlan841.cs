/*
 * Models one money-back plan on top of LicPlanNew. It fixes the plan's limits: entry ages 14 to
 * 50, terms 16, 20 and 24, and Sa from 100000 to 500000. It also overrides the base calculations
 * for survival payments, paid-up value, surrender values, loyalty rate, risk cover, loans and
 * expiry. SurvivalAmount is the core: ReturnSchedule, SurvivalBenefitPaid and the maturity figure
 * all come from it, and SurvivalBenefitPaid is then taken off paid-up, guaranteed and special
 * surrender values. SsvCalculation picks one of three formulas by date and draws on the half-year
 * endowment tables and the age tables behind Factor2 and Factor3. ReturnSchedule and
 * RiskCoverCalculation change policyDetail.Fup in place for the length of a calculation and
 * restore it in a finally block, so the passed object is shared state during those calls.
 */
using TalsaRo.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Plans.Common;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Implements IMoneyback; most members either return fixed plan data or hand policyDetail to a
    /// helper, and the money calculations sit in the survival, surrender, loyalty and risk cover
    /// methods.
    /// </summary>
    public class LicPlan841 : LicPlanNew, IMoneyback
    {
        /// <summary>
        /// Takes the same eight services as LicPlanNew and forwards them unchanged; nothing is
        /// stored here, so the LoyaltyService and RiderService members read further down are
        /// inherited from the base.
        /// </summary>
        public LicPlan841(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        /// <summary>
        /// Returns only the amount due exactly on calculationOn, not a running total. That is a
        /// survival payment on the 4th, 8th, 12th, 16th or 20th anniversary of Doc before maturity,
        /// the maturity payment on MaturityDate, and 0 on any other date. Callers must pass those
        /// exact dates because the checks use equality.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Assumptions -
            // SA & GA Not Paid In between

            var status = policyDetail.Status(calculationOn);
            long survivalAmount = 0;

            // Lapsed, Paidup and ExtendedClaimConcession policies get 0 from this method on every
            // date, maturity included.
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                survivalAmount = 0;
            }
            else
            {
                if (calculationOn < policyDetail.MaturityDate)
                {
                    // Terms 16 and 20 keep the 15% default; for example Sa 200000 with term 20
                    // gives 30000 on each paying anniversary, while term 24 gives 24000.
                    decimal benefitPercentage = 0.15m;
                    // for 24 years term, the Survival Benefit will be paid once in
                    // every four years at 12% of the Basic Sum Assured.
                    if (policyDetail.Term == 24)
                    {
                        benefitPercentage = 0.12m;
                    }

                    // Only these five anniversaries are tested, and only dates before MaturityDate
                    // reach this test, so the term decides how many of the five can pay.
                    if (calculationOn == Helper.AddYears(policyDetail.Doc, 4)
                        || calculationOn == Helper.AddYears(policyDetail.Doc, 8)
                        || calculationOn == Helper.AddYears(policyDetail.Doc, 12)
                        || calculationOn == Helper.AddYears(policyDetail.Doc, 16)
                        || calculationOn == Helper.AddYears(policyDetail.Doc, 20))
                    {
                        // Math.Round on a decimal rounds halves to even before the cast to int.
                        // For Sa in the 20000 steps of SaMultipleOf, the 15% and 12% products are
                        // already whole numbers.
                        survivalAmount = (int)Math.Round((policyDetail.Sa * benefitPercentage));
                    }
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    // Maturity pays a share of Sa plus the loyalty amount: 55% for term 16 and 40%
                    // for terms 20 and 24. Any other term leaves multiple at 0, so only LaAmount
                    // is paid.
                    decimal multiple = 0m;
                    if (policyDetail.Term == 16)
                    {
                        multiple = 0.55m;
                    }
                    else if (policyDetail.Term == 20)
                    {
                        multiple = 0.4m;
                    }
                    else if (policyDetail.Term == 24)
                    {
                        multiple = 0.4m;
                    }

                    // The cast to long truncates the decimal sum. For example, Sa 200000 with term
                    // 16 and an LaAmount of 40000 gives 110000 + 40000 = 150000. LaAmount is taken
                    // at MaturityDate with the death flag false.
                    survivalAmount = (long)(policyDetail.Sa * multiple + LaAmount(policyDetail, policyDetail.MaturityDate, false));
                }
            }
            // survivalAmount starts at 0 and stays 0 for dates after MaturityDate or off the
            // payment dates; the Max only guards against a negative total.
            return System.Math.Max(survivalAmount, 0);
        }

        /// <summary>
        /// Builds the expected payout list: one record per paying anniversary and then the maturity
        /// record, all calculated as if every premium will be paid.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            List<PaymentRecord> returns = new List<PaymentRecord>();
            // Fup is saved before being overwritten so the finally block can put it back even if
            // SurvivalAmount throws.
            DateTime initialFup = policyDetail.Fup;
            try
            {
                // considering lapse will not happen.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // i from 1 to 5 yields the anniversaries 4, 8, 12, 16 and 20, the same five dates
                // SurvivalAmount accepts.
                for (int i = 1; i <= 5; i++)
                {
                    DateTime dateToConsider = Helper.AddYears(policyDetail.Doc, i * 4);
                    // Anniversaries on or after MaturityDate are skipped here so the maturity
                    // payment is listed only once, by the record added after the loop.
                    if (dateToConsider < policyDetail.MaturityDate)
                    {
                        returns.Add(new PaymentRecord()
                        {
                            Date = dateToConsider,
                            Amount = SurvivalAmount(policyDetail, dateToConsider)
                        });
                    }
                }
                // The maturity record is always appended last, even when its amount comes out as
                // 0, so the list is never empty.
                returns.Add(new PaymentRecord()
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                // Restoring Fup here undoes the temporary full-payment setting, so policyDetail
                // leaves this method as it came in.
                policyDetail.Fup = initialFup;
            }

            return returns;
        }

        /// <summary>
        /// Paid-up value stays 0 until premiums have been paid for at least SsvApplicableFromYear
        /// years. After that it is the paid share of a base amount, and the base differs before and
        /// after maturity.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // no guaranteed addition in paid up value
            long paidupValue = 0;
            // Reading PremiumPaidInYears against the base's threshold means early stoppages give
            // no paid-up value at all, not a small one.
            if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
            {
                // 10 times of annual premium where annual premium is without service tax and discount

                if (calculationOn < policyDetail.MaturityDate)
                {
                    // The minimum base is ten times the annual premium. The premium comes from
                    // PremiumWithoutRider at Doc, and Helper.AnnualPremium turns it into a yearly
                    // amount for the policy's mode.
                    int paidupValueMinimumPremiums = TalsaRo.Core.Helpers.Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true), policyDetail.Mode) * 10;
                    // The count is cast to decimal so the paid share is not cut to 0 by integer
                    // division. For example, 6 of 12 premiums, Sa 200000 and annual premium 15000
                    // give max(200000, 150000) × 0.5 = 100000, then truncated to long.
                    paidupValue = (long)(policyDetail.NoOfPremiumPaid / (decimal)policyDetail.TotalNoOfPremiums * System.Math.Max(policyDetail.Sa, paidupValueMinimumPremiums));
                }
                else if (calculationOn >= policyDetail.MaturityDate)
                {
                    // From maturity on, the base is Sa alone, and the survival payments already
                    // reached by calculationOn are subtracted on the next line.
                    paidupValue = (long)(policyDetail.NoOfPremiumPaid / (decimal)policyDetail.TotalNoOfPremiums * policyDetail.Sa);
                    paidupValue -= SurvivalBenefitPaid(policyDetail, calculationOn);
                }
            }

            return paidupValue;
        }

        /// <summary>
        /// Totals the survival payments whose anniversary has been reached by calculationOn, using
        /// SurvivalAmount for each. For example, term 20, Sa 200000 and a date between years 12 and
        /// 16 give 3 × 30000 = 90000.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long survivalBenefitPaid = 0;
            // Each amount is computed at its own anniversary, so the status on that date decides
            // whether it counts; a payment that SurvivalAmount zeroes adds nothing.
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 4))
            {
                survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 4));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 8))
            {
                survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 8));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
            {
                survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
            }
            // Years 16 and 20 are counted only when they fall before MaturityDate, which keeps the
            // maturity payment out of this total.
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16) && Helper.AddYears(policyDetail.Doc, 16) < policyDetail.MaturityDate)
            {
                survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20) && Helper.AddYears(policyDetail.Doc, 20) < policyDetail.MaturityDate)
            {
                survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20));
            }
            return survivalBenefitPaid;
        }

        /// <summary>
        /// Guaranteed surrender value from the base, less survival payments already reached, with a
        /// floor of 0 so large survival payments cannot make it negative.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return System.Math.Max(base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn), 0);
        }

        /// <summary>
        /// Commission rate comes from the shared Commission helper written for this plan's status
        /// rules.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.BimaDiamond(policyDetail, calculationOn);
        }
        /// <summary>
        /// Bonus commission uses the shared Bonus40 rate.
        /// </summary>
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Backdating suggestions use the LeanMonth rule, and BackDateMonth counts months between
        /// the new and old Doc with the matching lean-period rule.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }



        /// <summary>
        /// Display text only; the percentages in these strings are not used by the calculations in
        /// this class, which take their figures from SurvivalAmount and SsvCalculation.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "This is a low cost policy with high risk cover.",
                "On Maturity, 55% of the Basic Sum Assured (for term 16 Years) whereas 40% of the Basic Sum Assured (for term 20 & 24 years) + Loyalty Addition, if any.",
                "Auto Cover for a period of 6 months from First Unpaid premium after paying first 2 years premium whereas Auto Cover for a period of 2 years from First Unpaid Premium after paying first 5 years premium.",
                "A portion of Sum assured is paid as a percentage once in every 4 years as Survival Benefit.",
                "Life risk cover for the entire sum assured even after payment of survival benefit.",
                "Risk Cover continues even after completion of Policy Term.",
            };
        }

        /// <summary>
        /// Image name shown next to the highlights, returned as a fixed string.
        /// </summary>
        public override string HighlightsImage
        {
            get
            {
                return "moneybackstate.png";
            }
        }

        /// <summary>
        /// Early-death cash flows come from the General helper with no plan-specific change.
        /// </summary>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Status comes from a plan-specific helper. LaRate and RiskCoverCalculation call this
        /// method, while SurvivalAmount and LoanFactor call policyDetail.Status instead.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Status.BimaDiamond(policyDetail, calculationOn);
        }

        /// <summary>
        /// Offers two loyalty bases, yearly and one-time. A new list is built on every read, so
        /// callers can change it without touching the next reader.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                return new List<LoyaltyBasedOnRecord>()
                {
                    new LoyaltyBasedOnRecord()
                    {
                        Id = LoyaltyBasedOn.SaYly,
                        Name = "SA (Yly)"
                    },
                    new LoyaltyBasedOnRecord()
                    {
                        Id = LoyaltyBasedOn.Sa,
                        Name = "SA (One Time)"
                    },
                };
            }
        }

        /// <summary>
        /// Loyalty applies only once YearsCompleted reaches 5, matching LaApplicableAfterYears; the
        /// death flag does not change this rule.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 5;
        }

        /// <summary>
        /// Finds the duration used to look up the loyalty rate. For an Inforce, FullyPaidup,
        /// ExtendedClaimConcession or Matured policy it runs from Doc to calculationOn; otherwise
        /// it stops at Fup, so the rate stays fixed at the point premiums stopped.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            PolicyStatus policyStatus = Status(policyDetail, calculationOn);
            int term = 0;
            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup || policyStatus == PolicyStatus.ExtendedClaimConcession || policyStatus == PolicyStatus.Matured)
            {
                int age = Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                {
                    // On death the duration is raised by one once calculationOn has reached Doc
                    // plus that many years. For example, Helper.Age giving 7 with calculationOn on
                    // or after the 7th anniversary gives 8.
                    if (calculationOn >= policyDetail.Doc.AddYears(age))
                    {
                        age++;
                    }
                }
                term = age;
            }
            else
            {
                term = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            }
            // The duration is capped at Term, so a term 16 policy looked up after 18 years uses
            // 16; RateCommon then reads the rate through LoyaltyService.
            return Helpers.LaRateHelper.RateCommon(LoyaltyService, policyDetail, System.Math.Min(term, policyDetail.Term));
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            // Kept equal to the five-year threshold in LoyaltyAllowed so both rules start loyalty
            // at the same point.
            return 5;
        }

        /// <summary>
        /// Chooses one of three formulas by where calculationOn falls: more than a year before
        /// MaturityDate, within the final year, or on or after MaturityDate. The middle branch
        /// returns on its own.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssvAccruedValue = 0;
            if (calculationOn < policyDetail.MaturityDate.AddYears(-1))
            {
                // Early surrender adds an endowment part and a discounted extended-cover part;
                // both scale by NoOfPremiumPaid / TotalNoOfPremiums.
                ssvAccruedValue = SSVEndowment(policyDetail, calculationOn) + SSVExtended(policyDetail, calculationOn);
            }
            else if (calculationOn >= policyDetail.MaturityDate.AddYears(-1) && calculationOn < policyDetail.MaturityDate)
            {
                // In the final year LaAmount is included without checking Fup. SSVEndowment adds
                // it only when Fup equals MaxFupPossible.
                decimal la = LaAmount(policyDetail, calculationOn, false);
                decimal Ewp;
                // Ewp is the maturity share of Sa, 55% for term 16 and 40% for any other term,
                // truncated to a whole amount. For example, Sa 200000 with term 20 gives 80000.
                if (policyDetail.Term == 16)
                {
                    Ewp = (long)(policyDetail.Sa * .55m);
                }
                else
                {
                    Ewp = (long)(policyDetail.Sa * .4m);
                }

                // A is the month-based factor from Factor4, and B and C come from the age tables
                // at policyDetail.Age. D = 0.5 × Sa × B + C; for example, term 20, age 30 and Sa
                // 200000 give B 0.0636 and D = 6360 + 3724.63 = 10084.63.
                decimal A = Factor4(policyDetail, calculationOn);
                decimal B = Factor2(policyDetail.Term, policyDetail.Age);
                decimal C = Factor3(policyDetail.Term, policyDetail.Age);
                decimal D = .5m * policyDetail.Sa * B + C;
                // E compounds 9% over the years left to Term. Math.Pow works in double and the
                // result is cast to decimal. With 19 of 20 years completed E is 1.09, so D / E is
                // about 9251.96.
                decimal E = (decimal)Math.Pow(1.09, policyDetail.Term - policyDetail.YearsCompleted(calculationOn));

                // The value is (Ewp + la) × A + D / E, truncated to long and floored at 0.
                ssvAccruedValue = (long)((Ewp + la) * A + D / E);
                return Math.Max(0, ssvAccruedValue);
            }
            else if (calculationOn >= policyDetail.MaturityDate)
            {
                // After maturity B, C and D are built exactly as in the final-year branch, but
                // only D is used, shrinking in equal steps over ExtendedCoverPeriod.
                decimal B = Factor2(policyDetail.Term, policyDetail.Age);
                decimal C = Factor3(policyDetail.Term, policyDetail.Age);
                decimal D = .5m * policyDetail.Sa * B + C;


                int extendedCoverPeriod = ExtendedCoverPeriod(policyDetail);
                // ageAfterTerm is the time from MaturityDate to calculationOn as Helper.Age counts
                // it with its first argument true.
                int ageAfterTerm = Helper.Age(true, policyDetail.MaturityDate, calculationOn);
                // For example, term 20 gives a period of 10, so three counted years after maturity
                // the value is D × 7 / 10. Multiplying before dividing keeps decimal precision
                // until the final cast.
                ssvAccruedValue = (long)((D) * (extendedCoverPeriod - ageAfterTerm) / extendedCoverPeriod);
            }
            return ssvAccruedValue;
        }

        /// <summary>
        /// Endowment part of early surrender value: the paid share of Sa times the half-year table
        /// factor, plus loyalty when fully paid, less survival payments already reached, floored at
        /// 0.
        /// </summary>
        private long SSVEndowment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal Ewp = 0;

            long la = 0;
            // Loyalty is added only when Fup equals MaxFupPossible, so a policy with premiums
            // still due, or stopped, gets none in this part.
            if (policyDetail.Fup == policyDetail.MaxFupPossible)
            {
                la = LaAmount(policyDetail, calculationOn, false);
            }

            // duration is the time since Doc in half-year steps and must match a table key
            // exactly. A value that is not a key, such as one below 2, gives factor 0 and so an
            // endowment part of 0.
            decimal duration = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            decimal factor = SSVFactorEndowment(duration, policyDetail.Term);
            // For example, term 16, duration 5, 5 of 10 premiums paid and Sa 200000 give 0.5 ×
            // 200000 × 0.4835 = 48350.
            Ewp = policyDetail.NoOfPremiumPaid / (decimal)policyDetail.TotalNoOfPremiums * policyDetail.Sa * factor;

            // Continuing the example, the year-4 payment of 30000 is removed, leaving 18350 plus
            // any loyalty amount; a larger deduction is clamped to 0 on the next line.
            Ewp = Ewp + la - SurvivalBenefitPaid(policyDetail, calculationOn);
            return (long)Math.Max(decimal.Zero, Ewp);

        }

        /// <summary>
        /// Extended-cover part of early surrender value. It takes D as in SsvCalculation, discounts
        /// it by E for the years left to Term, and scales it by the paid share. Math.Round then
        /// sends halves to even.
        /// </summary>
        private long SSVExtended(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal total = 0;
            decimal B = Factor2(policyDetail.Term, policyDetail.Age);
            decimal C = Factor3(policyDetail.Term, policyDetail.Age);
            total = .5m * policyDetail.Sa * B + C;
            decimal E = (decimal)Math.Pow(1.09, policyDetail.Term - policyDetail.YearsCompleted(calculationOn));
            total = policyDetail.NoOfPremiumPaid / (decimal)policyDetail.TotalNoOfPremiums * total / E;
            return (long)Math.Round(total, 0);
        }

        /// <summary>
        /// Picks the endowment table by term and turns its percentage into a fraction; any term
        /// other than 16, 20 or 24 gives 0.
        /// </summary>
        private decimal SSVFactorEndowment(decimal duration, int term)
        {
            decimal factor = decimal.Zero;
            if (term == 16)
            {
                factor = SSVFactorEndowment16(duration);
            }
            else if (term == 20)
            {
                factor = SSVFactorEndowment20(duration);
            }
            else if (term == 24)
            {
                factor = SSVFactorEndowment24(duration);
            }
            // Table values are percentages, so dividing by 100 turns, for example, 48.35 into
            // 0.4835.
            return factor / 100;
        }

        /// <summary>
        /// Percentage table for term 16, keyed by duration from 2 to 15 in half-year steps. Values
        /// rise with duration, and anything that is not a key returns 0.
        /// </summary>
        private decimal SSVFactorEndowment16(decimal duration)
        {
            decimal factor = 0;
            if (duration == 2m)
            {
                factor = 36.62M;
            }
            else if (duration == 2.5M)
            {
                factor = 38.46M;
            }
            else if (duration == 3M)
            {
                factor = 40.31M;
            }
            else if (duration == 3.5M)
            {
                factor = 42.26M;
            }
            else if (duration == 4M)
            {
                factor = 44.22M;
            }
            else if (duration == 4.5M)
            {
                factor = 46.28M;
            }
            else if (duration == 5m)
            {
                factor = 48.35M;
            }
            else if (duration == 5.5M)
            {
                factor = 50.54M;
            }
            else if (duration == 6m)
            {
                factor = 52.74M;
            }
            else if (duration == 6.5M)
            {
                factor = 54.67M;
            }
            else if (duration == 7m)
            {
                factor = 58.14M;
            }
            else if (duration == 7.5M)
            {
                factor = 61.6M;
            }
            else if (duration == 8m)
            {
                factor = 65.05M;
            }
            else if (duration == 8.5M)
            {
                factor = 68.65M;
            }
            else if (duration == 9m)
            {
                factor = 72.24M;
            }
            else if (duration == 9.5M)
            {
                factor = 72.9M;
            }
            else if (duration == 10m)
            {
                factor = 73.56M;
            }
            else if (duration == 10.5M)
            {
                factor = 74.53M;
            }
            else if (duration == 11m)
            {
                factor = 75.5M;
            }
            else if (duration == 11.5M)
            {
                factor = 76.53M;
            }
            else if (duration == 12m)
            {
                factor = 78.53M;
            }
            else if (duration == 12.5M)
            {
                factor = 80.53M;
            }
            else if (duration == 13m)
            {
                factor = 82.53M;
            }
            else if (duration == 13.5M)
            {
                factor = 84.53M;
            }
            else if (duration == 14m)
            {
                factor = 86.53M;
            }
            else if (duration == 14.5M)
            {
                factor = 88.53M;
            }
            else if (duration == 15m)
            {
                factor = 91.74M;
            }
            return factor;
        }

        /// <summary>
        /// Term 20 table, keys 2 to 19 in half-year steps. Integer keys written without the m
        /// suffix, such as 17, are converted to decimal and compare the same way.
        /// </summary>
        private decimal SSVFactorEndowment20(decimal duration)
        {
            decimal factor = 0;
            if (duration == 2m)
            {
                factor = 28.93M;
            }
            else if (duration == 2.5M)
            {
                factor = 30.67M;
            }
            else if (duration == 3M)
            {
                factor = 32.41M;
            }
            else if (duration == 3.5M)
            {
                factor = 34.23M;
            }
            else if (duration == 4M)
            {
                factor = 36.06M;
            }
            else if (duration == 4.5M)
            {
                factor = 37.96M;
            }
            else if (duration == 5m)
            {
                factor = 39.87M;
            }
            else if (duration == 5.5M)
            {
                factor = 41.86M;
            }
            else if (duration == 6m)
            {
                factor = 43.86M;
            }
            else if (duration == 6.5M)
            {
                factor = 45.95M;
            }
            else if (duration == 7m)
            {
                factor = 48.04M;
            }
            else if (duration == 7.5M)
            {
                factor = 50.24M;
            }
            else if (duration == 8m)
            {
                factor = 52.44M;
            }
            else if (duration == 8.5M)
            {
                factor = 54.75M;
            }
            else if (duration == 9m)
            {
                factor = 60.11M;
            }
            else if (duration == 9.5M)
            {
                factor = 63.56M;
            }
            else if (duration == 10m)
            {
                factor = 67M;
            }
            else if (duration == 10.5M)
            {
                factor = 70.25M;
            }
            else if (duration == 11m)
            {
                factor = 73.5M;
            }
            else if (duration == 11.5M)
            {
                factor = 74.3M;
            }
            else if (duration == 12m)
            {
                factor = 75.09M;
            }
            else if (duration == 12.5M)
            {
                factor = 75.63M;
            }
            else if (duration == 13m)
            {
                factor = 76.17M;
            }
            else if (duration == 13.5M)
            {
                factor = 76.39M;
            }
            else if (duration == 14m)
            {
                factor = 76.6M;
            }
            else if (duration == 14.5M)
            {
                factor = 78M;
            }
            else if (duration == 15m)
            {
                factor = 79.4M;
            }
            else if (duration == 15.5M)
            {
                factor = 80.8M;
            }
            else if (duration == 16m)
            {
                factor = 82.2M;
            }
            else if (duration == 16.5M)
            {
                factor = 83.6m;
            }
            else if (duration == 17)
            {
                factor = 85m;
            }
            else if (duration == 17.5M)
            {
                factor = 86.4m;
            }
            else if (duration == 18)
            {
                factor = 87.8m;
            }
            else if (duration == 18.5M)
            {
                factor = 89.2m;
            }
            else if (duration == 19)
            {
                factor = 91.74M;
            }
            return factor;
        }


        /// <summary>
        /// Term 24 table, keys 2 to 23 in half-year steps, with the same exact-match rule and 0 for
        /// anything else.
        /// </summary>
        private decimal SSVFactorEndowment24(decimal duration)
        {
            decimal factor = 0;
            if (duration == 2m)
            {
                factor = 22.5M;
            }
            else if (duration == 2.5M)
            {
                factor = 23.94M;
            }
            else if (duration == 3M)
            {
                factor = 25.38M;
            }
            else if (duration == 3.5M)
            {
                factor = 26.88M;
            }
            else if (duration == 4M)
            {
                factor = 28.38M;
            }
            else if (duration == 4.5M)
            {
                factor = 29.93M;
            }
            else if (duration == 5m)
            {
                factor = 31.49M;
            }
            else if (duration == 5.5M)
            {
                factor = 33.11M;
            }
            else if (duration == 6m)
            {
                factor = 34.74M;
            }
            else if (duration == 6.5M)
            {
                factor = 36.43M;
            }
            else if (duration == 7m)
            {
                factor = 38.13M;
            }
            else if (duration == 7.5M)
            {
                factor = 39.9M;
            }
            else if (duration == 8m)
            {
                factor = 41.67M;
            }
            else if (duration == 8.5M)
            {
                factor = 43.52M;
            }
            else if (duration == 9m)
            {
                factor = 45.38M;
            }
            else if (duration == 9.5M)
            {
                factor = 47.32M;
            }
            else if (duration == 10m)
            {
                factor = 49.27M;
            }
            else if (duration == 10.5M)
            {
                factor = 51.31M;
            }
            else if (duration == 11m)
            {
                factor = 53.35M;
            }
            else if (duration == 11.5M)
            {
                factor = 55.49M;
            }
            else if (duration == 12m)
            {
                factor = 62M;
            }
            else if (duration == 12.5M)
            {
                factor = 65M;
            }
            else if (duration == 13m)
            {
                factor = 68M;
            }
            else if (duration == 13.5M)
            {
                factor = 71.13M;
            }
            else if (duration == 14m)
            {
                factor = 74.25M;
            }
            else if (duration == 14.5M)
            {
                factor = 74.63M;
            }
            else if (duration == 15m)
            {
                factor = 75M;
            }
            else if (duration == 15.5M)
            {
                factor = 75.38M;
            }
            else if (duration == 16m)
            {
                factor = 76.22M;
            }
            else if (duration == 16.5M)
            {
                factor = 76.42M;
            }
            else if (duration == 17)
            {
                factor = 76.62M;
            }
            else if (duration == 17.5M)
            {
                factor = 77.24M;
            }
            else if (duration == 18)
            {
                factor = 78.46M;
            }
            else if (duration == 18.5M)
            {
                factor = 79.68M;
            }
            else if (duration == 19)
            {
                factor = 80.9M;
            }
            else if (duration == 19.5M)
            {
                factor = 82.12M;
            }
            else if (duration == 20)
            {
                factor = 83.34M;
            }
            else if (duration == 20.5M)
            {
                factor = 84.56M;
            }
            else if (duration == 21)
            {
                factor = 85.78M;
            }
            else if (duration == 21.5M)
            {
                factor = 87M;
            }
            else if (duration == 22)
            {
                factor = 88.22M;
            }
            else if (duration == 22.5M)
            {
                factor = 89.44M;
            }
            else if (duration == 23)
            {
                factor = 91.74M;
            }

            return factor;
        }

        /// <summary>
        /// Age factor B as a fraction: the per-term table value divided by 100. Terms other than
        /// 16, 20 and 24 give 0.
        /// </summary>
        private decimal Factor2(int term, int age)
        {
            decimal factor = 0;
            if (term == 16)
            {
                factor = Factor2ForTerm16(age);
            }
            else if (term == 20)
            {
                factor = Factor2ForTerm20(age);
            }
            else if (term == 24)
            {
                factor = Factor2ForTerm24(age);
            }
            return factor / 100;
        }

        /// <summary>
        /// Age amount C is returned as it stands, with no division by 100, and is added to 0.5 × Sa
        /// × B in the surrender formulas.
        /// </summary>
        private decimal Factor3(int term, int age)
        {
            decimal factor = 0;
            if (term == 16)
            {
                factor = Factor3ForTerm16(age);
            }
            else if (term == 20)
            {
                factor = Factor3ForTerm20(age);
            }
            else if (term == 24)
            {
                factor = Factor3ForTerm24(age);
            };
            return factor;
        }

        /// <summary>
        /// Term 16 table for ages 14 to 50, the same range Term allows for that term. The int age
        /// is compared with decimal literals, which gives the same result as an integer comparison.
        /// </summary>
        private decimal Factor2ForTerm16(int age)
        {
            decimal factor = 0;
            if (age == 14m)
            {
                factor = .93m;
            }
            else if (age == 15M)
            {
                factor = .97M;
            }
            else if (age == 16m)
            {
                factor = 1.03M;
            }
            else if (age == 17m)
            {
                factor = 1.09M;
            }
            else if (age == 18)
            {
                factor = 1.16M;
            }
            else if (age == 19)
            {
                factor = 1.25M;
            }
            else if (age == 20)
            {
                factor = 1.34M;
            }
            else if (age == 21)
            {
                factor = 1.46M;
            }
            else if (age == 22)
            {
                factor = 1.59M;
            }
            else if (age == 23)
            {
                factor = 1.73M;
            }
            else if (age == 24)
            {
                factor = 1.91M;
            }
            else if (age == 25)
            {
                factor = 2.1M;
            }
            else if (age == 26)
            {
                factor = 2.33M;
            }
            else if (age == 27)
            {
                factor = 2.58M;
            }
            else if (age == 28)
            {
                factor = 2.86M;
            }
            else if (age == 29)
            {
                factor = 3.16M;
            }
            else if (age == 30)
            {
                factor = 3.49M;
            }
            else if (age == 31)
            {
                factor = 3.85M;
            }
            else if (age == 32)
            {
                factor = 4.22M;
            }
            else if (age == 33)
            {
                factor = 4.62M;
            }
            else if (age == 34)
            {
                factor = 5.02M;
            }
            else if (age == 35)
            {
                factor = 5.43M;
            }
            else if (age == 36)
            {
                factor = 5.86M;
            }
            else if (age == 37)
            {
                factor = 6.29M;
            }
            else if (age == 38)
            {
                factor = 6.74M;
            }
            else if (age == 39)
            {
                factor = 7.21M;
            }
            else if (age == 40)
            {
                factor = 7.69M;
            }
            else if (age == 41)
            {
                factor = 8.2M;
            }
            else if (age == 42)
            {
                factor = 8.73M;
            }
            else if (age == 43)
            {
                factor = 9.31M;
            }
            else if (age == 44)
            {
                factor = 9.92M;
            }
            else if (age == 45)
            {
                factor = 10.57M;
            }
            else if (age == 46)
            {
                factor = 11.26M;
            }
            else if (age == 47)
            {
                factor = 11.99M;
            }
            else if (age == 48)
            {
                factor = 12.77M;
            }
            else if (age == 49)
            {
                factor = 13.58M;
            }
            else if (age == 50)
            {
                factor = 14.43M;
            }
            return factor;
        }
        /// <summary>
        /// Term 20 table for ages 14 to 45, matching the age limit Term uses for a 20-year term;
        /// other ages give 0.
        /// </summary>
        private decimal Factor2ForTerm20(int age)
        {
            decimal factor = 0;
            if (age == 14m)
            {
                factor = 1.48M;
            }
            else if (age == 15M)
            {
                factor = 1.6M;
            }
            else if (age == 16m)
            {
                factor = 1.73M;
            }
            else if (age == 17)
            {
                factor = 1.89M;
            }
            else if (age == 18)
            {
                factor = 2.06M;
            }
            else if (age == 19)
            {
                factor = 2.26M;
            }
            else if (age == 20)
            {
                factor = 2.5M;
            }
            else if (age == 21)
            {
                factor = 2.76M;
            }
            else if (age == 22)
            {
                factor = 3.05M;
            }
            else if (age == 23)
            {
                factor = 3.37M;
            }
            else if (age == 24)
            {
                factor = 3.72M;
            }
            else if (age == 25)
            {
                factor = 4.11M;
            }
            else if (age == 26)
            {
                factor = 4.51M;
            }
            else if (age == 27)
            {
                factor = 4.95M;
            }
            else if (age == 28)
            {
                factor = 5.4M;
            }
            else if (age == 29)
            {
                factor = 5.87M;
            }
            else if (age == 30)
            {
                factor = 6.36M;
            }
            else if (age == 31)
            {
                factor = 6.86M;
            }
            else if (age == 32)
            {
                factor = 7.37M;
            }
            else if (age == 33)
            {
                factor = 7.9M;
            }
            else if (age == 34)
            {
                factor = 8.44M;
            }
            else if (age == 35)
            {
                factor = 9.01M;
            }
            else if (age == 36)
            {
                factor = 9.61M;
            }
            else if (age == 37)
            {
                factor = 10.24M;
            }
            else if (age == 38)
            {
                factor = 10.9M;
            }
            else if (age == 39)
            {
                factor = 11.6M;
            }
            else if (age == 40)
            {
                factor = 12.34M;
            }
            else if (age == 41)
            {
                factor = 13.13M;
            }
            else if (age == 42)
            {
                factor = 13.96M;
            }
            else if (age == 43)
            {
                factor = 14.82M;
            }
            else if (age == 44)
            {
                factor = 15.72M;
            }
            else if (age == 45)
            {
                factor = 16.65M;
            };
            return factor;
        }
        /// <summary>
        /// Term 24 table for ages 14 to 41, matching the limit Term uses for a 24-year term.
        /// </summary>
        private decimal Factor2ForTerm24(int age)
        {
            decimal factor = 0M;
            if (age == 14m)
            {
                factor = 2.59M;
            }
            else if (age == 15M)
            {
                factor = 2.85M;
            }
            else if (age == 16m)
            {
                factor = 3.14M;
            }
            else if (age == 17)
            {
                factor = 3.46M;
            }
            else if (age == 18)
            {
                factor = 3.82M;
            }
            else if (age == 19)
            {
                factor = 4.21M;
            }
            else if (age == 20)
            {
                factor = 4.63M;
            }
            else if (age == 21)
            {
                factor = 5.08M;
            }
            else if (age == 22)
            {
                factor = 5.56M;
            }
            else if (age == 23)
            {
                factor = 6.06M;
            }
            else if (age == 24)
            {
                factor = 6.59M;
            }
            else if (age == 25)
            {
                factor = 7.14M;
            }
            else if (age == 26)
            {
                factor = 7.70M;
            }
            else if (age == 27)
            {
                factor = 8.28M;
            }
            else if (age == 28)
            {
                factor = 8.89M;
            }
            else if (age == 29)
            {
                factor = 9.51M;
            }
            else if (age == 30)
            {
                factor = 10.16M;
            }
            else if (age == 31)
            {
                factor = 10.84M;
            }
            else if (age == 32)
            {
                factor = 11.55M;
            }
            else if (age == 33)
            {
                factor = 12.29M;
            }
            else if (age == 34)
            {
                factor = 13.08M;
            }
            else if (age == 35)
            {
                factor = 13.90M;
            }
            else if (age == 36)
            {
                factor = 14.77M;
            }
            else if (age == 37)
            {
                factor = 15.68M;
            }
            else if (age == 38)
            {
                factor = 16.62M;
            }
            else if (age == 39)
            {
                factor = 17.61M;
            }
            else if (age == 40)
            {
                factor = 18.61M;
            }
            else if (age == 41)
            {
                factor = 19.64M;
            };
            return factor;
        }

        /// <summary>
        /// C values for term 16, ages 14 to 50; they fall as age rises, from 2890.56 down to
        /// 2200.96.
        /// </summary>
        private decimal Factor3ForTerm16(int age)
        {
            decimal factor = 0;
            if (age == 14)
            {
                factor = 2890.56M;
            }
            else if (age == 15)
            {
                factor = 2888.17M;
            }
            else if (age == 16)
            {
                factor = 2885.81M;
            }
            else if (age == 17)
            {
                factor = 2883.43M;
            }
            else if (age == 18)
            {
                factor = 2880.97M;
            }
            else if (age == 19)
            {
                factor = 2878.37M;
            }
            else if (age == 20)
            {
                factor = 2875.54M;

            }
            else if (age == 21)
            {
                factor = 2872.38M;
            }
            else if (age == 22)
            {
                factor = 2868.8M;
            }
            else if (age == 23)
            {
                factor = 2864.67M;
            }
            else if (age == 24)
            {
                factor = 2859.9M;
            }
            else if (age == 25)
            {
                factor = 2854.35M;
            }
            else if (age == 26)
            {
                factor = 2847.89M;
            }
            else if (age == 27)
            {
                factor = 2840.40M;
            }
            else if (age == 28)
            {
                factor = 2831.74M;
            }
            else if (age == 29)
            {
                factor = 2821.79M;
            }
            else if (age == 30)
            {
                factor = 2810.43M;
            }
            else if (age == 31)
            {
                factor = 2797.57M;
            }
            else if (age == 32)
            {
                factor = 2783.11M;
            }
            else if (age == 33)
            {
                factor = 2766.99M;
            }
            else if (age == 34)
            {
                factor = 2749.17M;
            }
            else if (age == 35)
            {
                factor = 2729.61M;
            }
            else if (age == 36)
            {
                factor = 2708.30M;
            }
            else if (age == 37)
            {
                factor = 2685.22M;
            }
            else if (age == 38)
            {
                factor = 2660.35M;
            }
            else if (age == 39)
            {
                factor = 2633.68M;
            }
            else if (age == 40)
            {
                factor = 2605.16M;
            }
            else if (age == 41)
            {
                factor = 2574.75M;
            }
            else if (age == 42)
            {
                factor = 2542.37M;
            }
            else if (age == 43)
            {
                factor = 2507.94M;
            }
            else if (age == 44)
            {
                factor = 2471.37M;
            }
            else if (age == 45)
            {
                factor = 2432.55M;
            }
            else if (age == 46)
            {
                factor = 2391.37M;
            }
            else if (age == 47)
            {
                factor = 2347.74M;
            }
            else if (age == 48)
            {
                factor = 2301.53M;
            }
            else if (age == 49)
            {
                factor = 2252.65M;
            }
            else if (age == 50)
            {
                factor = 2200.96M;
            }
            return factor;
        }
        /// <summary>
        /// C values for term 20, ages 14 to 45. Any other age gives 0, which leaves D as 0.5 × Sa ×
        /// B alone.
        /// </summary>
        private decimal Factor3ForTerm20(int age)
        {
            decimal factor = 0;
            if (age == 14)
            {
                factor = 3940.02M;
            }
            else if (age == 15)
            {
                factor = 3934.59M;
            }
            else if (age == 16)
            {
                factor = 3928.83M;
            }
            else if (age == 17)
            {
                factor = 3922.65M;
            }
            else if (age == 18)
            {
                factor = 3915.91M;
            }
            else if (age == 19)
            {
                factor = 3908.45M;
            }
            else if (age == 20)
            {
                factor = 3900.09M;
            }
            else if (age == 21)
            {
                factor = 3890.63M;
            }
            else if (age == 22)
            {
                factor = 3879.87M;
            }
            else if (age == 23)
            {
                factor = 3867.59M;
            }
            else if (age == 24)
            {
                factor = 3853.59M;
            }
            else if (age == 25)
            {
                factor = 3837.7M;
            }
            else if (age == 26)
            {
                factor = 3819.73M;
            }
            else if (age == 27)
            {
                factor = 3799.55M;
            }
            else if (age == 28)
            {
                factor = 3777.03M;
            }
            else if (age == 29)
            {
                factor = 3752.09M;
            }
            else if (age == 30)
            {
                factor = 3724.63M;
            }
            else if (age == 31)
            {
                factor = 3694.61M;
            }
            else if (age == 32)
            {
                factor = 3661.97M;
            }
            else if (age == 33)
            {
                factor = 3626.67M;
            }
            else if (age == 34)
            {
                factor = 3588.63M;
            }
            else if (age == 35)
            {
                factor = 3547.81M;
            }
            else if (age == 36)
            {
                factor = 3504.09M;
            }
            else if (age == 37)
            {
                factor = 3457.38M;
            }
            else if (age == 38)
            {
                factor = 3407.53M;
            }
            else if (age == 39)
            {
                factor = 3354.39M;
            }
            else if (age == 40)
            {
                factor = 3297.8M;
            }
            else if (age == 41)
            {
                factor = 3237.57M;
            }
            else if (age == 42)
            {
                factor = 3173.53M;
            }
            else if (age == 43)
            {
                factor = 3105.53M;
            }
            else if (age == 44)
            {
                factor = 3033.42M;
            }
            else if (age == 45)
            {
                factor = 2957.10M;
            }
            return factor;
        }
        /// <summary>
        /// C values for term 24, ages 14 to 41, following the same falling pattern as the other two
        /// tables.
        /// </summary>
        private decimal Factor3ForTerm24(int age)
        {
            decimal factor = 0;
            if (age == 14)
            {
                factor = 5136.05M;
            }
            else if (age == 15)
            {
                factor = 5122.9M;
            }
            else if (age == 16)
            {
                factor = 5108.48M;
            }
            else if (age == 17)
            {
                factor = 5092.57M;
            }
            else if (age == 18)
            {
                factor = 5074.95M;
            }
            else if (age == 19)
            {
                factor = 5055.37M;
            }
            else if (age == 20)
            {
                factor = 5033.58M;
            }
            else if (age == 21)
            {
                factor = 5009.32M;
            }
            else if (age == 22)
            {
                factor = 4982.36M;
            }
            else if (age == 23)
            {
                factor = 4952.5M;
            }
            else if (age == 24)
            {
                factor = 4919.53M;
            }
            else if (age == 25)
            {
                factor = 4883.30M;
            }
            else if (age == 26)
            {
                factor = 4843.66M;
            }
            else if (age == 27)
            {
                factor = 4800.48M;
            }
            else if (age == 28)
            {
                factor = 4753.63M;
            }
            else if (age == 29)
            {
                factor = 4703.01M;
            }
            else if (age == 30)
            {
                factor = 4648.47M;
            }
            else if (age == 31)
            {
                factor = 4589.88M;
            }
            else if (age == 32)
            {
                factor = 4527.09M;
            }
            else if (age == 33)
            {
                factor = 4459.90M;
            }
            else if (age == 34)
            {
                factor = 4388.14M;
            }
            else if (age == 35)
            {
                factor = 4311.58M;
            }
            else if (age == 36)
            {
                factor = 4230.00M;
            }
            else if (age == 37)
            {
                factor = 4143.19M;
            }
            else if (age == 38)
            {
                factor = 4050.94M;
            }
            else if (age == 39)
            {
                factor = 3953.04M;
            }
            else if (age == 40)
            {
                factor = 3849.36M;
            }
            else if (age == 41)
            {
                factor = 3739.77M;
            }
            return factor;
        }

        /// <summary>
        /// Factor A for the final-year formula, chosen by whole months from calculationOn to
        /// MaturityDate. It is 0 on or after MaturityDate and for any month count outside 1 to 11
        /// not caught by the two date checks.
        /// </summary>
        private decimal Factor4(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            if (calculationOn < policyDetail.MaturityDate)
            {
                // The month count from Helper.AgeInMonths is read only by the month branches
                // below; the two date checks come first and take priority.
                int months = TalsaRo.Core.Helpers.Helper.AgeInMonths(false, calculationOn, policyDetail.MaturityDate);
                // A date within 15 days before Doc plus Term gets the one-month factor .99284,
                // whatever the month count says.
                if (calculationOn.AddDays(15) >= policyDetail.Doc.AddYears(policyDetail.Term))
                {
                    factor = .99284m;
                }
                else if (calculationOn >= policyDetail.MaturityDate.AddYears(-1) && calculationOn <= policyDetail.MaturityDate.AddYears(-1).AddDays(15))
                {
                    // The first 15 days of the final year get .91743, the lowest value in this
                    // method, ahead of the month-count branches.
                    factor = .91743m;
                }
                else if (months == 1)
                {
                    // From here factors fall by about 0.007 per extra month, from .99284 at 1
                    // month to .92404 at 11.
                    factor = .99284m;
                }
                else if (months == 2)
                {
                    factor = .98574m;
                }
                else if (months == 3)
                {
                    factor = .97869m;
                }
                else if (months == 4)
                {
                    factor = .97168m;
                }
                else if (months == 5)
                {
                    factor = .96473m;
                }
                else if (months == 6)
                {
                    factor = .95783m;
                }
                else if (months == 7)
                {
                    factor = .95097m;
                }
                else if (months == 8)
                {
                    factor = .94417m;
                }
                else if (months == 9)
                {
                    factor = .93741m;
                }
                else if (months == 10)
                {
                    factor = .93070m;
                }
                else if (months == 11)
                {
                    factor = .92404m;
                }
            }
            return factor;
        }

        /// <summary>
        /// Half the term by integer division: 8, 10 or 12 years for terms 16, 20 and 24. It drives
        /// expiry, post-maturity cover and the post-maturity fall in surrender value.
        /// </summary>
        private int ExtendedCoverPeriod(PolicyDetail policyDetail)
        {
            return policyDetail.Term / 2;
        }

        /// <summary>
        /// Expiry is Doc plus Term plus ExtendedCoverPeriod, pushed out by Installment - 1 years
        /// when the payout is split, and by 6 more months for Hly installment mode. For example,
        /// term 20 with 3 Hly installments gives Doc plus 32 years and 6 months.
        /// </summary>
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            DateTime maturityDate = Helper.AddYears(policyDetail.Doc, policyDetail.Term + ExtendedCoverPeriod(policyDetail));

            // One installment, or a value of 0 or less, leaves the expiry at Doc plus Term plus
            // the extended cover.
            if (policyDetail.Installment > 1)
            {
                maturityDate = Helper.AddYears(maturityDate, policyDetail.Installment - 1);
                if (policyDetail.InstallmentMode == Core.Mode.Hly)
                {
                    maturityDate = maturityDate.AddMonths(6);
                }
            }

            return maturityDate;
        }

        /// <summary>
        /// After maturity, cover is Sa / 2 by integer division until MaturityDate plus
        /// ExtendedCoverPeriod, and 0 from then on. For example, Sa 200000 gives 100000.
        /// </summary>
        public override long RiskCoverAfterMaturity(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.MaturityDate.AddYears(ExtendedCoverPeriod(policyDetail)))
            {
                return policyDetail.Sa / 2;
            }
            return 0;
        }

        /// <summary>
        /// Death cover on calculationOn. For Lapsed or Paidup policies it is paid-up value plus
        /// vested bonus and GaAmount. Otherwise it is the Sa-based death amount, raised to the
        /// ten-premium minimum when Ppt is not 1, plus loyalty and rider cover.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;

            // Status comes from this class's Status, not from policyDetail.Status, so it follows
            // the plan-specific helper.
            var status = Status(policyDetail, calculationOn);

            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                // PaidupValue is asked for with fraction years included, and riders are not added
                // in this branch.
                riskCover = PaidupValue(policyDetail, calculationOn, true) + VestedBonus(policyDetail, calculationOn) + GaAmount(policyDetail, calculationOn, true);
            }
            else
            {
                // Fup is saved so the temporary move below can be undone in the finally block.
                var fup = policyDetail.Fup;
                var calculationDate = calculationOn;

                try
                {
                    // even though it can be with lapse - no guaranteed addition.
                    // Assumption -- lapse and Auto Cover is going to be visited together.
                    if (status == PolicyStatus.Inforce && policyDetail.Fup <= policyDetail.MaxFupPossible)
                    {
                        // PremiumPaidInYears is read before Fup changes, so the adjustment uses
                        // the original count.
                        int premiumPaidInYears = policyDetail.PremiumPaidInYears;
                        // When Fup lies past the anniversary reached by whole premium years, it is
                        // moved to the next anniversary for the rest of the calculation. For
                        // example, 4 paid years with Fup after Doc plus 4 becomes Doc plus 5;
                        // LaAmount and DeathMultiplier then see the moved Fup.
                        if (policyDetail.Doc.AddYears(premiumPaidInYears) < policyDetail.Fup)
                        {
                            policyDetail.Fup = policyDetail.Doc.AddYears(premiumPaidInYears + 1);
                        }
                    }
                    // Assumptions -- Survival Benefit has been fully paid
                    long la = LaAmount(policyDetail, calculationDate, true);

                    // DeathMultiplier scales Sa at calculationOn, and Math.Round sends halves to
                    // even.
                    riskCover += (long)Math.Round(
                        policyDetail.Sa * DeathMultiplier(policyDetail, calculationDate)
                        , 0);

                    // Ppt 1 skips the minimum; any other Ppt gets at least ten times the annual
                    // premium, the same minimum PaidupValue uses before maturity.
                    if (policyDetail.Ppt != 1)
                    {
                        int minimumRiskCover = Helpers.Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true), policyDetail.Mode) * 10;
                        riskCover = Math.Max(riskCover, minimumRiskCover);
                    }

                    // Loyalty, taken with the death flag, is added after the minimum is applied,
                    // so the minimum never absorbs it.
                    riskCover += la;
                }
                finally
                {
                    // Fup is restored even if a calculation throws, so the rider loop below and
                    // later callers see the original value.
                    policyDetail.Fup = fup;
                    calculationOn = calculationDate;
                }

                // Rider cover is added only in the non-lapsed branch, and only while calculationOn
                // is between Doc and Doc plus that rider's own term.
                foreach (RiderDetail rider in policyDetail.Riders)
                {
                    if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, rider.Term))
                    {
                        riskCover += rider.Rider.RiskCover(policyDetail, rider.Member, calculationOn);
                    }
                }
            }

            return riskCover;
        }

        /// <summary>
        /// Disability cash flows come from the General helper with no plan-specific change.
        /// </summary>
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Returns a fixed DateTime built anew on each read; StartDate further down works the same
        /// way.
        /// </summary>
        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2017, 8, 31);
            }
        }

        protected override string BonusType
        {
            get
            {
                return string.Empty;
            }
        }

        protected override string FabType
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns Id, so the premium rate type is 841.
        /// </summary>
        public override int PremiumRateType
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// Ten times annual premium. PaidupValue and RiskCoverCalculation write the same multiple
        /// of 10 directly instead of reading this property.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Offers terms by entry age: 16 up to age 50, 20 up to 45 and 24 up to 41, with none
        /// outside MinEntryAge to MaxEntryAge. For example, age 43 gets [16, 20] and age 30 gets
        /// all three.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                if (policyDetail.Age <= 50)
                {
                    terms.Add(16);
                }
                if (policyDetail.Age <= 45)
                {
                    terms.Add(20);
                }
                if (policyDetail.Age <= 41)
                {
                    terms.Add(24);
                }
            }
            return terms;
        }

        /// <summary>
        /// Each term has one premium paying term: 10 for 16, 12 for 20 and 15 for 24. age,
        /// accumulationTerm and survivalBenefitOption are not used, and any other term gives an
        /// empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();
            if (term == 16)
            {
                ppts.Add(10);
            }
            else if (term == 20)
            {
                ppts.Add(12);
            }
            else if (term == 24)
            {
                ppts.Add(15);
            }
            return ppts;
        }

        /// <summary>
        /// The same five modes are returned whatever ppt is passed, in a new list on each call.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            // no source of reference currently.
            return new List<Core.Mode>()
            {
                Core.Mode.Yly,
                Core.Mode.Hly,
                Core.Mode.Qly,
                Core.Mode.MlyECS,
                Core.Mode.SSS,
            };
        }

        /// <summary>
        /// Service tax rate comes from the General helper for the given due date.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        /// <summary>
        /// Mode rebate follows the TwoOne helper rule.
        /// </summary>
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        /// <summary>
        /// Sa rebate uses the helper written for this plan.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.Plan841(policyDetail, calculationOn);
        }

        /// <summary>
        /// Sa steps of 20000; between MinSa 100000 and MaxSa 500000 that gives 21 values: 100000,
        /// 120000 and so on up to 500000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 20000;
        }

        protected override string SurrenderTable
        {
            get
            {
                return "1";
            }
        }

        protected override int GsvType
        {
            get
            {
                return 814;
            }
        }

        protected override int GsvBonusType
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Loans need at least three whole years of premiums and a date before PolicyExpiryDate, so
        /// the check still passes during the extended cover after maturity.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3 && calculationOn < PolicyExpiryDate(policyDetail);
        }

        /// <summary>
        /// Loan factor by status from policyDetail.Status: 0.9 for Inforce, FullyPaidup and
        /// Matured, 0.8 for MaturedPaidup, Paidup and ExtendedClaimConcession, and 0 for any other
        /// status.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor = 0;
            var status = policyDetail.Status(calculationOn);
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.Matured:
                    loanFactor = 0.9m;
                    break;
                case PolicyStatus.MaturedPaidup:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    loanFactor = 0.8m;
                    break;
            }

            return loanFactor;
        }

        /// <summary>
        /// Two riders are offered, each found by id through RiderService: the one for
        /// Constants.DabRiderId is added automatically and the one for Constants.TermRiderNewId is
        /// optional; neither is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false,
                },
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt = false,
                },
            };
        }

        /// <summary>
        /// A new validator object is returned on every read.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                return new LicPlan841Validator();
            }
        }

        /// <summary>
        /// The maturity breakup is built by the GaPlan helper, which receives this plan instance
        /// along with policyDetail.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        /// <summary>
        /// Holder, Mode, Sa and Loyalty are all marked required.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord()
                {
                    Field = Field.Holder,
                    Required = true,
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Mode,
                    Required = true,
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Sa,
                    Required = true,
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Loyalty,
                    Required = true,
                },
            };
        }

        /// <summary>
        /// MinTerm and MaxTerm bracket the three terms that Term can return.
        /// </summary>
        public override int MinTerm()
        {
            return 16;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 24;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return 500000;
        }

        /// <summary>
        /// 66 equals the oldest entry age for term 16, which is 50, plus 16. Ages 45 + 20 and 41 +
        /// 24 both give 65, so every combination Term offers ends within it.
        /// </summary>
        public override int MaturityAge()
        {
            return 66;
        }

        /// <summary>
        /// Fixed at 18; VestingDate further down is worked out by the common helper, not from this
        /// value.
        /// </summary>
        public override int VestingAge
        {
            get
            {
                return 18;
            }
        }

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Entities.Plans.Common.VestingDate.Common(policyDetail);
        }

        /// <summary>
        /// Id and No hold the same plan number as an int and a string, and PremiumRateType reuses
        /// Id.
        /// </summary>
        public override int Id
        {
            get
            {
                return 841;
            }
        }

        public override string No
        {
            get
            {
                return "841";
            }
        }

        public override string Name
        {
            get
            {
                return "Bima Diamond";
            }
        }

        public override DateTime StartDate
        {
            get
            {
                return new DateTime(2016, 9, 15);
            }
        }

        /// <summary>
        /// Entry ages 14 to 50 bound Term and match the first and last age keys of the term 16
        /// factor tables.
        /// </summary>
        public override int MinEntryAge
        {
            get
            {
                return 14;
            }
        }

        public override int MaxEntryAge
        {
            get
            {
                return 50;
            }
        }
    }
}
