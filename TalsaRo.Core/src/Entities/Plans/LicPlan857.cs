/*
 * Defines one single-premium annuity plan by overriding the base annuity plan's hooks. It sets
 * fixed limits, the only allowed annuity options and payout modes, and rules for loans, surrender
 * and death that apply only to the return-of-purchase-price options. AnnuityRate reads a basic
 * rate from the injected annuity service. AnnuityLargeSaRebate adds a tiered amount to that rate.
 * Maturity2Sa and AnnuityRateIncludingLargeSaRebate work in reverse, from a wanted annuity back to
 * Sa. To do so they briefly overwrite policyDetail.Sa and restore it in a finally block.
 * LoanAmount builds on SurrenderValue, which uses SVAfterDefermentPeriod and the two age factor
 * tables.
 */
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// The base class supplies AnnuityPurchasePrice, Annuity, AnnuityEndDate, PolicyExpiryDate and
    /// LoanInterestRate, which the overrides below call. Premium and bonus features are set to zero
    /// or empty, because the value comes from the annuity.
    /// </summary>
    public class LicPlan857 : LicAnnuityPlan
    {
        /// <summary>
        /// Source of the basic annuity rate per 1000 of purchase price. AnnuityRate queries it,
        /// keyed by plan Id, option, both ages, mode and term.
        /// </summary>
        readonly IBasicAnnuityService _basicAnnuityService;

        public LicPlan857(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService,
             IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService,
             IBasicAnnuityService basicAnnuityService) :
             base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _basicAnnuityService = basicAnnuityService;
        }

        public override int Id => 857;

        public override string No => "857";

        public override string Name => "Jeevan Akshay-VII";

        public override DateTime StartDate => new DateTime(2020, 8, 25);

        public override bool NearBirthday => false;

        public override int MinEntryAge => 30;

        public override int MaxEntryAge => 100;

        /// <summary>
        /// Options offered to the caller through AnnuityOptions. Only ReturnOfPurchasePrice and
        /// ToSpouseRPP give loans, surrender value and a death benefit in this class. The three
        /// ToSpouse options require a joint holder.
        /// </summary>
        private IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>
        {
            AnnuityOption.ReturnOfPurchasePrice,
            AnnuityOption.ForLife,
            AnnuityOption.For5,
            AnnuityOption.For10,
            AnnuityOption.For15,
            AnnuityOption.For20,
            AnnuityOption.Increasing3Percent,
            AnnuityOption.ToSpouse50,
            AnnuityOption.ToSpouse100,
            AnnuityOption.ToSpouseRPP,
        };

        /// <summary>
        /// Payout frequencies for the annuity. These differ from Mode(ppt), which gives the premium
        /// payment mode.
        /// </summary>
        private IList<Mode> _annuityModes = new List<Mode>
        {
            TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.Mly,
        };

        /// <summary>
        /// There is no premium-paying or benefit term here; Term() offers only 0 as the selectable
        /// term.
        /// </summary>
        public override int MinTerm() => 0;

        public override int MaxTerm(PolicyDetail policyDetail) => 0;

        /// <summary>
        /// Lowest purchase price accepted. Maturity2Sa also lifts any reverse-calculated Sa up to
        /// this floor.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail) => 100000;

        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;

        public override int MaturityAge() => 100;

        protected override string BonusType => string.Empty;

        protected override string FabType => string.Empty;

        public override int PremiumRateType => Id;

        /// <summary>
        /// The premium is always paid once, whatever ppt is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt) => new List<Mode> { TalsaRo.Core.Mode.Single };

        /// <summary>
        /// GST is taken from the shared Plan189 rate helper rather than from a rule of this plan.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => Helpers.ServiceTax.Plan189(policyDetail, dueDate, calculationOn);

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        public override int SaMultipleOf(PolicyDetail policyDetail) => 1;

        protected override string SurrenderTable => "";

        /// <summary>
        /// Loans exist only for the two purchase-price-return options, and only once three months
        /// from Doc have passed. For example, with Doc on 10 Jan, a date of 10 Apr or later
        /// qualifies. Every other option returns false.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP) return policyDetail.Doc.AddMonths(3) <= calculationOn;
            return false;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        /// <summary>
        /// Created on first access and cached in _validator, so every later call shares one
        /// validator instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan857Validator());
        private EntityValidatorBase<PolicyDetail> _validator;

        /// <summary>
        /// Reuses the endowment breakup helper instead of a plan-specific breakup.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);

        /// <summary>
        /// Holder and Sa are mandatory. JointHolder is listed as optional here;
        /// IsJointHolderRequired decides per option when it is needed.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord
                {
                    Field = Field.Holder,
                    Required = true,
                },

                new RequiredFieldRecord
                {
                    Field = Field.JointHolder,
                    Required = false,
                },

                new RequiredFieldRecord
                {
                    Field = Field.Sa,
                    Required = true,
                },
            };
        }

        /// <summary>
        /// Commission follows the shared single-premium rule, and no bonus commission is paid.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => TalsaRo.Core.Helpers.Commission.SinglePremium(policyDetail, calculationOn);

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        /// <summary>
        /// Back-dating is not offered: the suggested date is the existing Doc.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => policyDetail.Doc;

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthImmediate(newDoc, oldDoc);

        /// <summary>
        /// Entry ages from 30 to 100 give a single one-year payment term, and any other age gives
        /// an empty list. Term, accumulation term and survival option are ignored.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> Ppts = new List<int>();
            if (age >= 30 && age <= 100)
            {
                Ppts.Add(1);
            }
            return Ppts;
        }


        public override IList<AnnuityOption> AnnuityOptions => _annuityOptions;

        public override IList<Mode> AnnuityModes => _annuityModes;

        /// <summary>
        /// Converts a tax-inclusive premium to Sa. A zero premium returns 0 and leaves newPremium
        /// at 0 without calling the tax conversion.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = default;
            long CalculatedSa = 0;
            if (premium == decimal.Zero)
            {
                return 0;
            }

            // Tax is stripped using the rate in force on Doc, so the Sa reflects only the net
            // amount paid.
            decimal tempNewPremiumWithoutTax = PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);
            CalculatedSa = Premium2Sa(policyDetail, tempNewPremiumWithoutTax, out newPremium);
            // The net premium from Premium2Sa is discarded. Callers get back the tax-inclusive
            // figure they passed in.
            newPremium = premium;
            return CalculatedSa;
        }

        /// <summary>
        /// Sa is the purchase price itself, cut to a whole number. For example, 150000.75 gives an
        /// Sa of 150000, while newPremium keeps the decimal value.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)premium;
        }

        /// <summary>
        /// Adds to or subtracts from the per-1000 annuity rate according to the size of the Sa. Up
        /// to 150000 the result is negative, from 150000 to just below 500000 it is zero, and above
        /// that it rises by tier and falls with more frequent payout. For example, Sa 600000 paid
        /// monthly gives 1.05, and yearly gives 1.25.
        /// </summary>
        protected override decimal AnnuityLargeSaRebate(PolicyDetail policyDetail)
        {
            decimal annuityLargeSaRebate = default;
            // An Sa of zero or less matches no tier and keeps the default of 0.
            if (policyDetail.Sa > 0 && policyDetail.Sa < 100000)
            {
                annuityLargeSaRebate = -5.0M;
            }
            else if (policyDetail.Sa >= 100000 && policyDetail.Sa < 150000)
            {
                annuityLargeSaRebate = -2.0M;
            }
            else if (policyDetail.Sa >= 150000 && policyDetail.Sa < 500000)
            {
                annuityLargeSaRebate = 0M;
            }
            else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
            {
                // In the tiers from 500000 up, a mode outside the four listed ones matches no
                // branch and gets 0.
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    annuityLargeSaRebate = 1.25M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    annuityLargeSaRebate = 1.15M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    annuityLargeSaRebate = 1.10M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    annuityLargeSaRebate = 1.05M;
                }
            }
            else if (policyDetail.Sa >= 1000000 && policyDetail.Sa < 2500000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    annuityLargeSaRebate = 1.85M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    annuityLargeSaRebate = 1.75M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    annuityLargeSaRebate = 1.70M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    annuityLargeSaRebate = 1.65M;
                }
            }
            else if (policyDetail.Sa >= 2500000 && policyDetail.Sa < 5000000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    annuityLargeSaRebate = 2.2M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    annuityLargeSaRebate = 2.1M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    annuityLargeSaRebate = 2.05M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    annuityLargeSaRebate = 2.0M;
                }
            }
            else if (policyDetail.Sa >= 5000000 && policyDetail.Sa < 10000000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    annuityLargeSaRebate = 2.35M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    annuityLargeSaRebate = 2.25M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    annuityLargeSaRebate = 2.20M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    annuityLargeSaRebate = 2.15M;
                }
            }
            else if (policyDetail.Sa >= 10000000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    annuityLargeSaRebate = 2.45M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    annuityLargeSaRebate = 2.35M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    annuityLargeSaRebate = 2.30M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    annuityLargeSaRebate = 2.25M;
                }
            }

            return annuityLargeSaRebate;
        }

        /// <summary>
        /// The term is passed as stored. For this plan it is 0, the only value Term() offers.
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail) => _basicAnnuityService.BasicAnnuity(Id, policyDetail.AnnuityOption, policyDetail.Age, policyDetail.JointHolderAge, policyDetail.AnnuityMode, policyDetail.Term);

        /// <summary>
        /// The rate of 1000 applies only while the years counted from Doc, plus one, stay within
        /// Ppt. With Ppt 1, any date one full year or more after Doc returns 0. A null policyDetail
        /// also returns 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal premiumRate = default;
            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return decimal.Zero;
                }
                premiumRate = 1000;
            }

            return premiumRate;
        }

        /// <summary>
        /// The death cover is the purchase price, due only from MaturityDate through AnnuityEndDate
        /// and only under the two return-of-purchase-price options. Any other option or date gives
        /// 0.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long benefitDue = 0;
            if (calculationOn >= policyDetail.MaturityDate && calculationOn <= AnnuityEndDate(policyDetail))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    benefitDue = policyDetail.Plan.AnnuityPurchasePrice(policyDetail);
                }
            }
            return benefitDue;
        }

        /// <summary>
        /// Works back from a wanted annuity installment ("maturity") to the Sa that buys it. It
        /// then reports in newMaturity the installment that Sa really produces. When the effective
        /// rate is zero, both the Sa and newMaturity come back as 0.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long calculatedSa = 0;
            newMaturity = 0;
            // The rate includes the large-Sa rebate for the tier the wanted annuity falls into, so
            // the price is not computed at the bare basic rate.
            decimal annuityRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);
            if (annuityRate > decimal.Zero)
            {
                decimal newAnnuityInstallmentAmount = Helper.AnnualPremium(maturity, policyDetail.AnnuityMode);
                // Price per 1000 of yearly annuity. For example, a rate of 60 and a yearly annuity
                // of 6000 give 1000 / 60 × 6000 = 100000.
                long annuityPurchasePrice = (long)Math.Round(1000 / annuityRate * newAnnuityInstallmentAmount, 0);

                long tempSa = policyDetail.Sa;
                try
                {
                    // Measures the purchase price for an Sa of 1000 so that the result can be
                    // scaled to the target price. The caller's Sa is held in tempSa and put back
                    // in the finally block.
                    policyDetail.Sa = 1000;

                    long allSas = AnnuityPurchasePrice(policyDetail);
                    calculatedSa = 1000 / allSas * annuityPurchasePrice;

                    int saMultipleOf = SaMultipleOf(policyDetail);
                    // Rounds to the nearest SaMultipleOf. Because that is 1 here, this only turns
                    // the value into a whole number.
                    calculatedSa = (long)(Math.Round(calculatedSa / (decimal)saMultipleOf, 0) * saMultipleOf);
                    // Sa is never returned below MinSa, so a small wanted annuity can come back
                    // with a larger newMaturity.
                    calculatedSa = Math.Max(MinSa(policyDetail), calculatedSa);
                    policyDetail.Sa = calculatedSa;

                    // The actual installment is computed with the rounded Sa set on the policy,
                    // before the finally block restores it.
                    newMaturity = (long)Annuity(policyDetail, policyDetail.AnnuityStartDate, false);
                }
                finally
                {
                    // Restores the caller's Sa even when the annuity calculation throws.
                    policyDetail.Sa = tempSa;
                }
            }
            return calculatedSa;
        }

        /// <summary>
        /// Finds the effective per-1000 rate for a wanted annuity by repeated refinement. The Sa
        /// guessed at the basic rate picks a rebate tier. That changes the rate, which changes the
        /// Sa and so possibly the tier. Returns 0 when the basic rate or the annualized annuity is
        /// zero.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            decimal rate = default;
            decimal baseRate = AnnuityRate(policyDetail);
            decimal annuityPayment = Helper.AnnualPremium(annuity, policyDetail.AnnuityMode);
            if (baseRate != decimal.Zero && annuityPayment != decimal.Zero)
            {
                // First guess at the Sa, using the basic rate with no rebate.
                long sa = (long)(1000 / baseRate * annuityPayment);
                long allSa = 0;
                long tempSa = policyDetail.Sa;
                try
                {
                    // Uses the price for an Sa of 1000 to scale the guess before the first tier
                    // lookup. The caller's Sa is restored in finally.
                    policyDetail.Sa = 1000;
                    allSa = AnnuityPurchasePrice(policyDetail);
                    allSa = 1000 / allSa * sa;
                    policyDetail.Sa = allSa;
                    decimal largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    decimal prevRebate = default;
                    int tries = 0;
                    // Stops once a pass picks the same rebate as the pass before. For example, a
                    // guess of 490000 at the basic rate may give a rebate of 0. If 0 then yields
                    // the same tier, the loop runs once and ends.
                    while (largeSaRebate != prevRebate)
                    {
                        tries++;
                        // A run of more than ten passes means the guesses keep switching between
                        // tiers, so the method throws instead of looping.
                        if (tries > 10)
                        {
                            throw new InvalidOperationException("Nested Loop While Annuity Reverse calculation of Large Sum Rebate");
                        }

                        // Each pass recomputes the Sa at the basic rate plus the current rebate
                        // and then looks up the tier for that Sa.
                        sa = (long)Math.Round(1000 / (baseRate + largeSaRebate) * annuityPayment);
                        prevRebate = largeSaRebate;
                        policyDetail.Sa = sa;
                        largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    }

                    // The rebate returned is the one at which the loop settled.
                    rate = baseRate + largeSaRebate;
                }
                finally
                {
                    // The caller's Sa is put back in every case, including the exception after ten
                    // tries.
                    policyDetail.Sa = tempSa;
                }
            }
            return rate;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Most Suitable especially for Retired Employees who would like to make one time investment. Also suitable for people who need regular and periodical amount without interruptions.",
                "Plan can be taken for self, Joint Lives & Divyangjan.",
                "Single Premium Payment to be made once in the beginning.",
                "Option to Receive Pension in Yly / Hly / Qly / Mly Mode.",
                "Pension is paid for life long. Various Options available to the annuitant for taking pensions.",
            };
        }

        public override string HighlightsImage => "retirestate.png";

        protected override decimal SucAmount(PolicyDetail policyDetail) => decimal.Zero;

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn) => TalsaRo.Core.Helpers.EarlyDeath.Annuity(policyDetail, calculationOn);

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => 0;

        /// <summary>
        /// Surrender is possible only three months or more after Doc, only under the two
        /// return-of-purchase-price options, and only while Age() for calculationOn is below 100.
        /// Otherwise the result is 0.
        /// </summary>
        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long surrenderValue = 0;

            bool isPolicyInforce = false;
            if (calculationOn >= policyDetail.Doc.AddMonths(3))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    isPolicyInforce = true;
                }
            }

            if (isPolicyInforce)
            {
                int age = Age(policyDetail, calculationOn);
                if (isPolicyInforce && age < 100)
                {
                    surrenderValue = SVAfterDefermentPeriod(policyDetail, calculationOn, true);
                    // The value from the factor formula is capped at 95% of the purchase price.
                    // For example, a price of 1000000 caps it at 950000.
                    surrenderValue = Math.Min((long)Math.Round(AnnuityPurchasePrice(policyDetail) * 0.95), surrenderValue);
                }
            }
            return surrenderValue;
        }

        /// <summary>
        /// Computes F1 × yearly annuity + F2 × Sa, using factors for the younger of holder and
        /// joint holder. From AnnuityStartDate on, it subtracts the installments counted since the
        /// latest anniversary. includeFractionYear is not read.
        /// </summary>
        private long SVAfterDefermentPeriod(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long surrenderValue = 0;
            // Ages come from the date of birth on calculationOn, not from the entry age stored on
            // the policy.
            int age = Helper.Age(false, policyDetail.Holder.Dob, calculationOn);
            if (policyDetail.JointHolder != null)
            {
                age = Math.Min(age, Helper.Age(false, policyDetail.JointHolder.Dob, calculationOn));
            }

            decimal f1 = F1Factor(age);
            decimal f2 = F2Factor(age);
            // The copy takes the yearly mode so that F1 multiplies a yearly annuity, while the
            // caller's detail keeps its own mode.
            PolicyDetail tempPolicyDetail = policyDetail.Copy(true);
            tempPolicyDetail.AnnuityMode = TalsaRo.Core.Mode.Yly;
            decimal annuity = Annuity(tempPolicyDetail, tempPolicyDetail.AnnuityStartDate, false);
            surrenderValue = (long)Math.Round(f1 * annuity + f2 * policyDetail.Sa);
            // Before annuity payments begin, nothing is deducted.
            if (calculationOn >= policyDetail.AnnuityStartDate)
            {
                // The count of years since MaturityDate moves AnnuityStartDate forward to the
                // latest anniversary.
                int policyPastYears = Helper.Age(false, policyDetail.MaturityDate, calculationOn);
                DateTime lastAnnuityDate = policyDetail.AnnuityStartDate.AddYears(policyPastYears);
                int annuityInstallmentElapsed = Helper.Installments(lastAnnuityDate, calculationOn, policyDetail.AnnuityMode);
                annuity = Annuity(policyDetail, lastAnnuityDate, false);
                // This deduction is the installment count times the installment at that
                // anniversary. The result is floored at 0, so the surrender value can never go
                // negative.
                long annuityPaymentsAfterDeferredPeriod = (long)(annuityInstallmentElapsed * annuity);
                surrenderValue = Math.Max(0, surrenderValue - annuityPaymentsAfterDeferredPeriod);
            }
            return surrenderValue;
        }

        /// <summary>
        /// Per-age multiplier of the yearly annuity. Ages 0 to 9 share one value. Any age of 100 or
        /// more uses a single fixed value, and a negative age matches nothing and returns 0.
        /// </summary>
        private decimal F1Factor(int age)
        {
            decimal factor = default;
            switch (age)
            {
                case 0: factor = 11.9987M; break;
                case 1: factor = 11.9987M; break;
                case 2: factor = 11.9987M; break;
                case 3: factor = 11.9987M; break;
                case 4: factor = 11.9987M; break;
                case 5: factor = 11.9987M; break;
                case 6: factor = 11.9987M; break;
                case 7: factor = 11.9987M; break;
                case 8: factor = 11.9987M; break;
                case 9: factor = 11.9987M; break;
                case 10: factor = 11.9931M; break;
                case 11: factor = 11.9846M; break;
                case 12: factor = 11.9744M; break;
                case 13: factor = 11.9629M; break;
                case 14: factor = 11.9505M; break;
                case 15: factor = 11.9372M; break;
                case 16: factor = 11.9233M; break;
                case 17: factor = 11.9090M; break;
                case 18: factor = 11.8944M; break;
                case 19: factor = 11.8797M; break;
                case 20: factor = 11.8649M; break;
                case 21: factor = 11.8500M; break;
                case 22: factor = 11.8348M; break;
                case 23: factor = 11.8192M; break;
                case 24: factor = 11.8030M; break;
                case 25: factor = 11.7861M; break;
                case 26: factor = 11.7681M; break;
                case 27: factor = 11.7495M; break;
                case 28: factor = 11.7299M; break;
                case 29: factor = 11.7091M; break;
                case 30: factor = 11.6870M; break;
                case 31: factor = 11.6635M; break;
                case 32: factor = 11.6384M; break;
                case 33: factor = 11.6114M; break;
                case 34: factor = 11.5824M; break;
                case 35: factor = 11.5512M; break;
                case 36: factor = 11.5175M; break;
                case 37: factor = 11.4811M; break;
                case 38: factor = 11.4417M; break;
                case 39: factor = 11.3990M; break;
                case 40: factor = 11.3528M; break;
                case 41: factor = 11.3030M; break;
                case 42: factor = 11.2497M; break;
                case 43: factor = 11.1926M; break;
                case 44: factor = 11.1317M; break;
                case 45: factor = 11.0668M; break;
                case 46: factor = 10.9978M; break;
                case 47: factor = 10.9246M; break;
                case 48: factor = 10.8468M; break;
                case 49: factor = 10.7648M; break;
                case 50: factor = 10.6780M; break;
                case 51: factor = 10.5859M; break;
                case 52: factor = 10.4881M; break;
                case 53: factor = 10.3846M; break;
                case 54: factor = 10.2753M; break;
                case 55: factor = 10.1604M; break;
                case 56: factor = 10.0397M; break;
                case 57: factor = 9.9133M; break;
                case 58: factor = 9.7810M; break;
                case 59: factor = 9.6443M; break;
                case 60: factor = 9.5026M; break;
                case 61: factor = 9.3553M; break;
                case 62: factor = 9.2086M; break;
                case 63: factor = 9.0549M; break;
                case 64: factor = 8.8940M; break;
                case 65: factor = 8.7254M; break;
                case 66: factor = 8.5485M; break;
                case 67: factor = 8.3627M; break;
                case 68: factor = 8.1594M; break;
                case 69: factor = 7.9401M; break;
                case 70: factor = 7.7061M; break;
                case 71: factor = 7.4585M; break;
                case 72: factor = 7.1984M; break;
                case 73: factor = 6.9265M; break;
                case 74: factor = 6.6433M; break;
                case 75: factor = 6.3490M; break;
                case 76: factor = 6.0433M; break;
                case 77: factor = 5.7761M; break;
                case 78: factor = 5.5044M; break;
                case 79: factor = 5.2274M; break;
                case 80: factor = 4.9440M; break;
                case 81: factor = 4.6524M; break;
                case 82: factor = 4.4579M; break;
                case 83: factor = 4.2689M; break;
                case 84: factor = 4.0856M; break;
                case 85: factor = 3.9081M; break;
                case 86: factor = 3.7365M; break;
                case 87: factor = 3.5706M; break;
                case 88: factor = 3.4105M; break;
                case 89: factor = 3.2561M; break;
                case 90: factor = 3.1073M; break;
                case 91: factor = 2.9641M; break;
                case 92: factor = 2.8262M; break;
                case 93: factor = 2.6936M; break;
                case 94: factor = 2.5662M; break;
                case 95: factor = 2.4437M; break;
                case 96: factor = 2.3261M; break;
                case 97: factor = 2.2131M; break;
                case 98: factor = 2.1047M; break;
                case 99: factor = 2.0006M; break;
            }

            if (age >= 100)
            {
                factor = 1.9006M;
            }

            return factor;
        }

        /// <summary>
        /// Per-age multiplier of Sa, built like F1Factor. Ages 0 to 9 share one value, ages of 100
        /// or more use one fixed value, and a negative age returns 0.
        /// </summary>
        private decimal F2Factor(int age)
        {
            decimal factor = default;
            switch (age)
            {
                case 0: factor = .0104M; break;
                case 1: factor = .0104M; break;
                case 2: factor = .0104M; break;
                case 3: factor = .0104M; break;
                case 4: factor = .0104M; break;
                case 5: factor = .0104M; break;
                case 6: factor = .0104M; break;
                case 7: factor = .0104M; break;
                case 8: factor = .0104M; break;
                case 9: factor = .0104M; break;
                case 10: factor = .0109M; break;
                case 11: factor = .0115M; break;
                case 12: factor = .0123M; break;
                case 13: factor = .0132M; break;
                case 14: factor = .0141M; break;
                case 15: factor = .0151M; break;
                case 16: factor = .0162M; break;
                case 17: factor = .0173M; break;
                case 18: factor = .0184M; break;
                case 19: factor = .0195M; break;
                case 20: factor = .0206M; break;
                case 21: factor = .0218M; break;
                case 22: factor = .0229M; break;
                case 23: factor = .0241M; break;
                case 24: factor = .0253M; break;
                case 25: factor = .0266M; break;
                case 26: factor = .0280M; break;
                case 27: factor = .0294M; break;
                case 28: factor = .0309M; break;
                case 29: factor = .0325M; break;
                case 30: factor = .0342M; break;
                case 31: factor = .0360M; break;
                case 32: factor = .0379M; break;
                case 33: factor = .0399M; break;
                case 34: factor = .0421M; break;
                case 35: factor = .0445M; break;
                case 36: factor = .0471M; break;
                case 37: factor = .0498M; break;
                case 38: factor = .0528M; break;
                case 39: factor = .0561M; break;
                case 40: factor = .0596M; break;
                case 41: factor = .0634M; break;
                case 42: factor = .0675M; break;
                case 43: factor = .0718M; break;
                case 44: factor = .0765M; break;
                case 45: factor = .0814M; break;
                case 46: factor = .0866M; break;
                case 47: factor = .0922M; break;
                case 48: factor = .0981M; break;
                case 49: factor = .1044M; break;
                case 50: factor = .1110M; break;
                case 51: factor = .1180M; break;
                case 52: factor = .1254M; break;
                case 53: factor = .1333M; break;
                case 54: factor = .1416M; break;
                case 55: factor = .1504M; break;
                case 56: factor = .1596M; break;
                case 57: factor = .1692M; break;
                case 58: factor = .1793M; break;
                case 59: factor = .1897M; break;
                case 60: factor = .2005M; break;
                case 61: factor = .2117M; break;
                case 62: factor = .2229M; break;
                case 63: factor = .2345M; break;
                case 64: factor = .2468M; break;
                case 65: factor = .2596M; break;
                case 66: factor = .2731M; break;
                case 67: factor = .2872M; break;
                case 68: factor = .3027M; break;
                case 69: factor = .3194M; break;
                case 70: factor = .3372M; break;
                case 71: factor = .3561M; break;
                case 72: factor = .3759M; break;
                case 73: factor = .3966M; break;
                case 74: factor = .4181M; break;
                case 75: factor = .4405M; break;
                case 76: factor = .4638M; break;
                case 77: factor = .4842M; break;
                case 78: factor = .5048M; break;
                case 79: factor = .5259M; break;
                case 80: factor = .5475M; break;
                case 81: factor = .5697M; break;
                case 82: factor = .5845M; break;
                case 83: factor = .5989M; break;
                case 84: factor = .6128M; break;
                case 85: factor = .6264M; break;
                case 86: factor = .6394M; break;
                case 87: factor = .6521M; break;
                case 88: factor = .6642M; break;
                case 89: factor = .6760M; break;
                case 90: factor = .6873M; break;
                case 91: factor = .6982M; break;
                case 92: factor = .7087M; break;
                case 93: factor = .7188M; break;
                case 94: factor = .7285M; break;
                case 95: factor = .7378M; break;
                case 96: factor = .7468M; break;
                case 97: factor = .7554M; break;
                case 98: factor = .7637M; break;
                case 99: factor = .7716M; break;
            }

            if (age >= 100)
            {
                factor = .7792M;
            }

            return factor;
        }

        /// <summary>
        /// The loan is the smaller of 80% of the surrender value and the principal whose interest,
        /// at LoanInterestRate, equals half the yearly annuity. For example, a yearly annuity of
        /// 60000 at rate 10 gives 100 / 10 × 30000 = 300000. A surrender value of 500000 allows
        /// 400000, so the loan is 300000.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long loanAmount = 0;
            bool isPolicyInforce = false;
            // Needs the three-month loan condition and a date before policy expiry. The option
            // check below repeats the one inside LoanAllowed.
            if (LoanAllowed(policyDetail, calculationOn) && calculationOn < PolicyExpiryDate(policyDetail))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    isPolicyInforce = true;
                }
            }

            if (isPolicyInforce)
            {
                decimal annuity = Annuity(policyDetail, calculationOn, false);
                long surrenderValue = SurrenderValue(policyDetail, calculationOn);
                // The installment for calculationOn is turned into a yearly amount with
                // AnnualPremium before it is halved. The result is cut to a whole number.
                decimal loanAmountCalculated = (long)(100 / LoanInterestRate(policyDetail, calculationOn) * (Helper.AnnualPremium(annuity, policyDetail.AnnuityMode) / 2));
                loanAmount = (long)Math.Round(Math.Min(surrenderValue * 0.8M, loanAmountCalculated));
            }
            return loanAmount;
        }

        /// <summary>
        /// The three spouse options continue paying to a second life, so they need a joint holder.
        /// The others do not.
        /// </summary>
        public override bool IsJointHolderRequired(PolicyDetail policyDetail)
        {
            return policyDetail.AnnuityOption == AnnuityOption.ToSpouse50 || policyDetail.AnnuityOption == AnnuityOption.ToSpouse100 || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP;
        }

        /// <summary>
        /// Interest is worked out on the Sa itself, which in this plan equals the net purchase
        /// price.
        /// </summary>
        public override decimal AnnuityPurchasePriceForInterest(PolicyDetail policyDetail) => policyDetail.Sa;

        /// <summary>
        /// Offers only term 0, within the entry age limits. ReturnOfPurchasePrice accepts ages up
        /// to 100, and every other option stops at 85. For example, age 90 with ForLife gives an
        /// empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    if (policyDetail.Age <= 100)
                    {
                        terms.Add(0);
                    }
                }
                else if (policyDetail.Age <= 85)
                {
                    terms.Add(0);
                }
            }

            return terms;
        }
    }
}
