/*
 * Describes one term-assurance plan to the shared plan engine: entry limits, allowed terms,
 * premium-paying terms and modes, rebates, death cover, special surrender value and medical
 * requirements. Most members override base-class hooks with fixed values or hand off to shared
 * helpers. The plan-specific arithmetic sits in PremiumRate, SaRebatePercentage, SAOnDeath and
 * SsvCalculation. The selected SurvivalBenefitOption carries two choices at once: smoking status
 * and level versus increasing cover. Nearly every calculation branches on it. PremiumRate looks
 * rates up by age, term, ppt, option and gender, and the rebate and surrender methods build on
 * that rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan855 : LicPlanNew, ITerm, ISurvivalBenefitOption
    {
        public LicPlan855
        (
            IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService
        ) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        { }

        public override int Id => 855;

        public override string No => "855";

        public override string Name => "Jeevan Amar";

        public override DateTime StartDate => new DateTime(2019, 08, 05);

        public override int MinEntryAge => 18;

        public override int MaxEntryAge => 65;

        public override int MinTerm() => 10;

        /// <summary>
        /// Caps the term so that it never exceeds 40 and age plus term stays within 80. For
        /// example, Age 50 gives min(40, 30) = 30. An age last birthday above 65 yields 0, which
        /// makes the validator's term check fail.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
            => policyDetail.AgeLastBirthday <= 65 ? Math.Min(40, 80 - policyDetail.Age) : 0;

        public override int MinSa(PolicyDetail policyDetail) => 25_00_000;

        public override int MaxSa(PolicyDetail policyDetail) => Int32.MaxValue;

        /// <summary>
        /// Ppt uses this to drop any term whose end would pass age 80.
        /// </summary>
        public override int MaturityAge() => 80;

        protected override string BonusType => "";

        protected override string FabType => "";

        public override int PremiumRateType => Id;

        protected override int RiskCoverTimesOfAnnualPremium => 7;

        /// <summary>
        /// A ppt of 1 allows only Single, and every other ppt allows Yly and Hly. The validator
        /// checks the chosen mode against this list.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
            => ppt == 1 ? new List<Mode> { TalsaRo.Core.Mode.Single } : new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly };

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
            => Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.ModeRebate.AnmolJeevan2(policyDetail, calculationOn);

        /// <summary>
        /// Returns a negative adjustment computed as rate × percentage × −1. For example, a rate of
        /// 2.00 with a 10% rebate gives −0.20. When the sum-assured band earns no rebate, the
        /// result stays 0.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var rebate = 0.0M;

            var rebatePercentage = SaRebatePercentage(policyDetail, calculationOn);
            if (rebatePercentage > 0)
                rebate = PremiumRate(policyDetail, calculationOn) * rebatePercentage * -1;

            return rebate;
        }

        protected override decimal HighPremiumRebate(decimal premium, PolicyDetail policyDetail, DateTime calculationOn) => 0;

        protected override decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn) => 0;

        /// <summary>
        /// Sum assured steps by 1,00,000 from 25,00,000 to 40,00,000 inclusive, and by 10,00,000
        /// otherwise. So 35,00,000 is valid, but 45,00,000 must become 50,00,000 or another
        /// multiple of 10,00,000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Sa >= 25_00_000 && policyDetail.Sa <= 40_00_000)
                return 1_00_000;
            return 10_00_000;
        }

        protected override string SurrenderTable => "";

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) => false;

        /// <summary>
        /// The accident rider is offered and added automatically, but it is not inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders() => new List<RiderApplicable>
        {
            new RiderApplicable { Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = true, Inbuilt = false }
        };

        public override Rules.EntityValidatorBase<PolicyDetail> Validator => new LicPlan855Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => new List<MaturityBreakupRecord> { };

        /// <summary>
        /// Every listed field is mandatory, including the option, because premium, rebate and cover
        /// all branch on it.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields() => new List<RequiredFieldRecord>
        {
            new RequiredFieldRecord { Field = Field.Holder, Required = true },
            new RequiredFieldRecord { Field = Field.Term, Required = true },
            new RequiredFieldRecord { Field = Field.Mode, Required = true },
            new RequiredFieldRecord { Field = Field.Sa, Required = true },
            new RequiredFieldRecord { Field = Field.SurvivalBenefitOption, Required = true },
        };

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.Status.OnlyOneMonth(policyDetail, calculationOn);

        /// <summary>
        /// This plan reports zero paid-up and guaranteed surrender values and disallows GSV. The
        /// only surrender amount it computes comes from SsvCalculation.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear) => 0;

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear) => 0;

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn) => false;

        /// <summary>
        /// Offers single pay, term − 5, term − 10 when the term is 15 to 40, and regular pay. It
        /// does so only for a term of at least MinTerm whose maturity age stays within 80;
        /// otherwise the list is empty. Example: age 40 and term 20 give [1, 10, 15, 20], and term
        /// 12 gives [1, 7, 12].
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();

            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(1);

                if (term >= 15 && term <= 40)
                {
                    ppts.Add(term - 10);
                    ppts.Add(term - 5);
                }
                else
                {
                    ppts.Add(term - 5);
                }

                ppts.Add(term);
            }

            return ppts;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.AmulyaJeevan(policyDetail, calculationOn);

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Bonus40(policyDetail, calculationOn);

        protected override int GsvType => 0;

        protected override int GsvBonusType => 0;

        /// <summary>
        /// Back-dating suggests the commencement date itself.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => policyDetail.Doc;

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthImmediate(newDoc, oldDoc);

        protected override IList<string> GetHighlights() => new List<string>
        {
            "This policy is useful for those who want to be insured at a very low cost.",
            "Option to choose Death Cover: Leval Sum Assured or Increasing Sum Assured.",
            "Flexibilty to choose the Death Benefit payout whether in lumpsum or in installments over 5, 10 or 15 years.",
            "Special Premium rates for women",
            "Special Premium rates for non smokers"
        };

        public override string HighlightsImage => "terminsurancestate.png";

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.EarlyDeath.General(policyDetail, calculationOn);

        /// <summary>
        /// Each option combines smoking status with level or increasing cover.
        /// SurvivalBenefitOptionName returns the same four labels.
        /// </summary>
        public IList<SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail) => new List<SurvivalBenefitOptionRecord>
        {
            new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option1, Name = "Non Smoking (Level SA)" },
            new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option2, Name = "Non Smoking (Increasing SA)" },
            new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option3, Name = "Smoking (Level SA)" },
            new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option4, Name = "Smoking (Increasing SA)" }
        };

        /// <summary>
        /// The list above has four entries, so Count is never 1 and the default is Option3
        /// (smoking, level SA).
        /// </summary>
        public SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail)
        {
            var options = SurvivalBenefitOptions(policyDetail);
            return options.Count == 1 ? options[0].Id : SurvivalBenefitOption.Option3;
        }

        /// <summary>
        /// These names match those in SurvivalBenefitOptions. The option also drives the
        /// smoking and level/increasing choice elsewhere in this class.
        /// </summary>
        public string SurvivalBenefitOptionName(SurvivalBenefitOption id)
        {
            switch (id)
            {
                case SurvivalBenefitOption.Option1:
                    return "Non Smoking (Level SA)";
                case SurvivalBenefitOption.Option2:
                    return "Non Smoking (Increasing SA)";
                case SurvivalBenefitOption.Option3:
                    return "Smoking (Level SA)";
                case SurvivalBenefitOption.Option4:
                    return "Smoking (Increasing SA)";
                // Any value outside Option1 to Option4 falls here.
                default:
                    return "Not Applicable";
            }
        }

        /// <summary>
        /// Builds a rate table for one age, option and gender across the terms from Term and the
        /// ppts from Ppt. It uses a temporary policy dated today whose holder was born exactly age
        /// years ago. Combinations whose looked-up rate is zero are left out.
        /// </summary>
        public IList<BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender)
        {
            var result = new List<BasicPremium>();

            var policyDetail = new PolicyDetail
            {
                Plan = this,
                Doc = DateTime.Today,
                Holder = new Member { Name = "Holder", Dob = DateTime.Today.AddYears(-age), Gender = gender },
                SurvivalBenefitOption = option
            };

            foreach (var term in Term(policyDetail))
            {
                foreach (var ppt in Ppt(age, term, 0, option))
                {
                    policyDetail.Term = term;
                    policyDetail.Ppt = ppt;

                    if (BasicPremium(age, term, ppt, (int)option, gender) > 0.0M)
                    {
                        result.Add(new BasicPremium
                        {
                            PlanId = Id,
                            Term = term,
                            Ppt = ppt,
                            Age = age,
                            Rate = BasicPremium(age, term, ppt, (int)option, gender)
                        });
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Lapsed and paid-up policies carry no cover; otherwise the cover comes from SAOnDeath.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = 0L;

            var status = Status(policyDetail, calculationOn);
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                riskCover = 0;
            }
            else
            {
                // Fup is saved and put back in the finally block. Any change made to it during the
                // calculation therefore does not persist on the caller's policy, even when an
                // exception is thrown.
                var fup = policyDetail.Fup;
                var referenceDate = calculationOn;
                try
                {
                    riskCover = SAOnDeath(policyDetail, calculationOn);
                }
                finally
                {
                    policyDetail.Fup = fup;
                    calculationOn = referenceDate;
                }
            }

            return riskCover;
        }

        /// <summary>
        /// The death benefit is the larger of the option's sum assured and a premium-based floor.
        /// The annual premium is taken at the commencement date without riders. For regular and
        /// limited pay, the floor is the larger of 7 × annual premium and 105% of premiums paid to
        /// calculationOn. For single pay, the floor is 1.25 × annual premium.
        /// </summary>
        private long SAOnDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var saOnDeath = 0L;
            var annualPremium = (decimal)TalsaRo.Core.Helpers.Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0.0M), policyDetail.Mode);
            var multipliyingRate = 7.0M;
            var saOption = 0.0M;

            if (policyDetail.Ppt > 1)
                multipliyingRate = 7.0M;
            else
                multipliyingRate = 1.25M;

            if ((policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3))
            {
                saOption = policyDetail.Sa;
            }
            else
            {
                // Increasing cover stays at Sa for the first five policy years, then grows by 10%
                // of Sa per year up to twice Sa. Example: Sa 50,00,000 with 7 years completed
                // gives incOption 8 and 50,00,000 + 5,00,000 × 3 = 65,00,000. From 14 years
                // completed, the cap of 1,00,00,000 applies.
                if (policyDetail.YearsCompleted(calculationOn) <= 4)
                {
                    saOption = policyDetail.Sa;
                }
                else if (policyDetail.YearsCompleted(calculationOn) > 4)
                {
                    var incOption = policyDetail.YearsCompleted(calculationOn) + 1;
                    saOption = ((policyDetail.Sa * 0.1M) * (incOption - 5)) + policyDetail.Sa;
                    saOption = Math.Min(saOption, (policyDetail.Sa * 2));
                }
            }

            saOption = Math.Round(saOption);

            if (policyDetail.Ppt != 1)
            {

                saOnDeath = (long)Math.Round(Math.Max(annualPremium * multipliyingRate, policyDetail.TotalPremiumPaid(true, true, calculationOn) * 1.05M));
                saOnDeath = (long)Math.Max(saOption, saOnDeath);
            }
            else
            {
                // Example: an annual premium of 4,00,000 gives 5,00,000, so a 50,00,000 sum
                // assured wins.
                saOnDeath = (long)Math.Round(Math.Max(annualPremium * multipliyingRate, saOption));
            }

            return saOnDeath;
        }

        /// <summary>
        /// Returns 0 for a null policy. It also returns 0 when Helper.Age(false, Doc,
        /// calculationOn) + 1 exceeds Ppt. For example, a value of 15 with Ppt 15 gives 16 &gt; 15
        /// and a rate of 0. SsvCalculation asks for the rate at Doc.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var premium = 0.0M;

            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                    return 0;

                premium = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Ppt, (int)policyDetail.SurvivalBenefitOption, policyDetail.Holder.Gender);

            }
            return premium;
        }

        /// <summary>
        /// Single pay and regular pay get 0. Limited pay qualifies after 2 paid years when ppt is
        /// under 10, and after 3 otherwise. Until then 0 is returned, which SsvCalculation reads as
        /// no surrender value.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
                return 0;
            else if (policyDetail.Term != policyDetail.Ppt)
            {
                if (policyDetail.Ppt < 10)
                    return policyDetail.PremiumPaidInYears >= 2 ? 2 : 0;
                else
                    return policyDetail.PremiumPaidInYears >= 3 ? 3 : 0;
            }

            return 0;
        }

        /// <summary>
        /// Computes the special surrender value for single pay and for limited pay; all other cases
        /// return 0. Each formula applies the rate per 1000 of Sa and removes the sum-assured
        /// rebate share, so a 12% rebate leaves 0.88.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var surrenderValue = 0L;

            var ssvFactorPercent = 0.0M;
            // For single pay, the factor is 0.75, 0.8, 0.85 and then 0.9 by completed years,
            // multiplied by the unexpired share of the term. Example: term 20, 4 years completed,
            // 10% rebate, rate 100 and Sa 50,00,000 give 0.9 × 0.9 × (15/20) × 100 × 5000 =
            // 3,03,750.
            if (policyDetail.Ppt == 1)
            {
                if (policyDetail.YearsCompleted(calculationOn) == 0)
                    ssvFactorPercent = 0.75M;
                else if (policyDetail.YearsCompleted(calculationOn) == 1)
                    ssvFactorPercent = 0.8M;
                else if (policyDetail.YearsCompleted(calculationOn) == 2)
                    ssvFactorPercent = 0.85M;
                else if (policyDetail.YearsCompleted(calculationOn) >= 3)
                    ssvFactorPercent = 0.9M;

                var premiumRate = PremiumRate(policyDetail, policyDetail.Doc);
                var RebatePercentage = SaRebatePercentage(policyDetail, policyDetail.Doc) * 100;
                // The cast to decimal keeps the division from truncating to zero.
                var remainingT = ((decimal)policyDetail.Term - (policyDetail.YearsCompleted(calculationOn) + 1)) / policyDetail.Term;

                surrenderValue = (long)Math.Round(ssvFactorPercent * ((100 - RebatePercentage) / 100) * remainingT * premiumRate
                    * (policyDetail.Sa / 1000));
            }
            else if (policyDetail.Term != policyDetail.Ppt && policyDetail.Mode != TalsaRo.Core.Mode.Single)
            {
                var ssvApplicableFromYear = SsvApplicableFromYear(policyDetail);
                if (ssvApplicableFromYear != 0 && policyDetail.PremiumPaidInYears >= ssvApplicableFromYear)
                {
                    var ssvConstant = 0.0M;
                    var RebatePercentage = SaRebatePercentage(policyDetail, policyDetail.Doc) * 100;
                    var premiumRateAtPpt = PremiumRate(policyDetail, policyDetail.Doc);

                    // This is the rate the same policy would carry with premiums paid over the
                    // whole term. The value is built on the extra rate paid for the shorter ppt.
                    var policyAtTerm = policyDetail.Copy(true);
                    policyAtTerm.Ppt = policyDetail.Term;
                    var premiumRateAtTerm = PremiumRate(policyAtTerm, policyDetail.Doc);
                    // If either rate is zero, both are zeroed, so the difference and the value
                    // come out as 0 rather than a one-sided amount.
                    if (premiumRateAtPpt == 0 || premiumRateAtTerm == 0)
                    {
                        premiumRateAtPpt = 0;
                        premiumRateAtTerm = 0;
                    }

                    // The constant depends on the policy year (completed years + 1): 0.65 for
                    // years 2–9, 0.70 for years 10–14, and 0.75 otherwise.
                    if ((policyDetail.YearsCompleted(calculationOn) + 1) >= 2 && (policyDetail.YearsCompleted(calculationOn) + 1) <= 9)
                        ssvConstant = 0.65M;
                    else if ((policyDetail.YearsCompleted(calculationOn) + 1) >= 10 && (policyDetail.YearsCompleted(calculationOn) + 1) <= 14)
                        ssvConstant = 0.7M;
                    else
                        ssvConstant = 0.75M;

                    // Before MaxFupPossible, and after it while premiums remain unpaid, the value
                    // grows with years paid. Once all premiums are paid, the full ppt years are
                    // run down over the years left after ppt. For example, term 20, ppt 15 and
                    // policy year 17 keep (20 − 17)/(20 − 15) = 0.6. Term differs from ppt in this
                    // branch, so the divisor is never zero.
                    if (calculationOn < policyDetail.MaxFupPossible)
                        surrenderValue = (long)Math.Round(ssvConstant * ((100 - RebatePercentage) / 100) * policyDetail.PremiumPaidInYears
                        * (premiumRateAtPpt - premiumRateAtTerm) * policyDetail.Sa / 1000);
                    else if (policyDetail.Fup >= policyDetail.MaxFupPossible)
                        surrenderValue = (long)Math.Round(ssvConstant * ((100 - RebatePercentage) / 100) * policyDetail.Ppt
                        * (premiumRateAtPpt - premiumRateAtTerm) * (policyDetail.Term - (policyDetail.YearsCompleted(calculationOn) + 1))
                        / (policyDetail.Term - policyDetail.Ppt) * (policyDetail.Sa / 1000));
                    else
                        surrenderValue = (long)Math.Round(ssvConstant * ((100 - RebatePercentage) / 100) * policyDetail.PremiumPaidInYears
                        * (premiumRateAtPpt - premiumRateAtTerm) * (policyDetail.Sa / 1000));
                }
            }

            return surrenderValue;
        }

        /// <summary>
        /// The rebate share depends on the option group, the age last birthday and the sum-assured
        /// band; sums below 50,00,000 and unknown options get 0. Level options give 12/20% up to
        /// age 30, 10/15% for ages 31–50 and 5/7% above. Increasing options give 10/18%, 8/13% and
        /// 4/6%. The first figure applies from 50,00,000 to below 1,00,00,000, and the second from
        /// 1,00,00,000. Example: Option3, age 35 and Sa 75,00,000 give 0.10.
        /// </summary>
        private decimal SaRebatePercentage(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var SaRebatePercentage = 0.0M;

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                if (policyDetail.AgeLastBirthday <= 30)
                {
                    if (policyDetail.Sa >= 50_00_000 && policyDetail.Sa < 100_00_000)
                        SaRebatePercentage = 0.12M;
                    else if (policyDetail.Sa >= 100_00_000)
                        SaRebatePercentage = 0.20M;
                }
                else if (policyDetail.AgeLastBirthday >= 31 && policyDetail.AgeLastBirthday <= 50)
                {
                    if (policyDetail.Sa >= 50_00_000 && policyDetail.Sa < 100_00_000)
                        SaRebatePercentage = 0.10M;
                    else if (policyDetail.Sa >= 100_00_000)
                        SaRebatePercentage = 0.15M;
                }
                else
                {
                    if (policyDetail.Sa >= 50_00_000 && policyDetail.Sa < 100_00_000)
                        SaRebatePercentage = 0.05M;
                    else if (policyDetail.Sa >= 100_00_000)
                        SaRebatePercentage = 0.07M;
                }
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                if (policyDetail.AgeLastBirthday <= 30)
                {
                    if (policyDetail.Sa >= 50_00_000 && policyDetail.Sa < 100_00_000)
                        SaRebatePercentage = 0.10M;
                    else if (policyDetail.Sa >= 100_00_000)
                        SaRebatePercentage = 0.18M;
                }
                else if (policyDetail.AgeLastBirthday >= 31 && policyDetail.AgeLastBirthday <= 50)
                {
                    if (policyDetail.Sa >= 50_00_000 && policyDetail.Sa < 100_00_000)
                        SaRebatePercentage = 0.08M;
                    else if (policyDetail.Sa >= 100_00_000)
                        SaRebatePercentage = 0.13M;
                }
                else
                {
                    if (policyDetail.Sa >= 50_00_000 && policyDetail.Sa < 100_00_000)
                        SaRebatePercentage = 0.04M;
                    else if (policyDetail.Sa >= 100_00_000)
                        SaRebatePercentage = 0.06M;
                }
            }

            return SaRebatePercentage;
        }

        public override bool NearBirthday => false;

        /// <summary>
        /// Level options use Sa. Increasing options scale Sa by term: 1.25 up to 10 years, 1.5 for
        /// 11–15 and 1.75 above. For example, Sa 50,00,000 over 20 years gives 87,50,000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                return policyDetail.Sa;
            }
            else
            {
                if (policyDetail.Term <= 10)
                    return policyDetail.Sa * 1.25M;
                else if (policyDetail.Term >= 11 && policyDetail.Term <= 15)
                    return (policyDetail.Sa * 1.5M);
                else
                    return (policyDetail.Sa * 175M / 100);
            }
        }

        /// <summary>
        /// Works out to 30,000 for Single and 3,000 for other modes.
        /// </summary>
        public override decimal MinPremium(Mode mode, DateTime calculationOn)
           => mode == TalsaRo.Core.Mode.Single ? 3_00_000 * 0.1M : 30_000 * 0.1M;

        /// <summary>
        /// Returns one entry for the holder, or an empty list when there is no holder. The tests
        /// are added only when suc exceeds 10,00,00,000. Ages 18–55 get twelve reports, ages 56 and
        /// above get the same twelve plus PsaMaleLives, and ages below 18 get none. Option1 and
        /// Option2 add UrineCotinine at any suc, so the holder's list may hold only that test or
        /// nothing.
        /// </summary>
        public override IList<Tuple<Member, List<MedicalReport>>> NmgMedicalReport(PolicyDetail policyDetail, decimal suc)
        {
            var result = new List<Tuple<Member, List<MedicalReport>>>();

            var requiredMedicalReports = new List<MedicalReport>();

            if (policyDetail.Holder != null)
            {
                var age = policyDetail.Age;
                if (age >= 18 && age <= 55)
                {
                    if (suc > 10_00_00_000)
                    {
                        requiredMedicalReports.Add(MedicalReport.Mer);
                        requiredMedicalReports.Add(MedicalReport.Ecg);
                        requiredMedicalReports.Add(MedicalReport.Sbt13);
                        requiredMedicalReports.Add(MedicalReport.Rua);
                        requiredMedicalReports.Add(MedicalReport.Haemogram);
                        requiredMedicalReports.Add(MedicalReport.Hba1c);
                        requiredMedicalReports.Add(MedicalReport.Ctmt);
                        requiredMedicalReports.Add(MedicalReport.ChestXRay);
                        requiredMedicalReports.Add(MedicalReport.AntiHcv);
                        requiredMedicalReports.Add(MedicalReport.UsgAbdomen);
                        requiredMedicalReports.Add(MedicalReport.SpotUrine);
                        requiredMedicalReports.Add(MedicalReport.Echo2DDoppler);
                    }
                }
                else if (age >= 56)
                {
                    if (suc > 10_00_00_000)
                    {
                        requiredMedicalReports.Add(MedicalReport.Mer);
                        requiredMedicalReports.Add(MedicalReport.Ecg);
                        requiredMedicalReports.Add(MedicalReport.Sbt13);
                        requiredMedicalReports.Add(MedicalReport.Rua);
                        requiredMedicalReports.Add(MedicalReport.Haemogram);
                        requiredMedicalReports.Add(MedicalReport.Hba1c);
                        requiredMedicalReports.Add(MedicalReport.Ctmt);
                        requiredMedicalReports.Add(MedicalReport.ChestXRay);
                        requiredMedicalReports.Add(MedicalReport.AntiHcv);
                        requiredMedicalReports.Add(MedicalReport.UsgAbdomen);
                        requiredMedicalReports.Add(MedicalReport.SpotUrine);
                        requiredMedicalReports.Add(MedicalReport.Echo2DDoppler);
                        requiredMedicalReports.Add(MedicalReport.PsaMaleLives);
                    }
                }

                if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 ||
                    policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
                    requiredMedicalReports.Add(MedicalReport.UrineCotinine);

                result.Add(new Tuple<Member, List<MedicalReport>>(policyDetail.Holder, requiredMedicalReports));
            }

            return result;
        }

        /// <summary>
        /// Returns the same requirements as NmgMedicalReport.
        /// </summary>
        public override IList<Tuple<Member, List<MedicalReport>>> NmsMedicalReport(PolicyDetail policyDetail, decimal suc) => NmgMedicalReport(policyDetail, suc);

    }
}
