/*
 * Works out one plan's product rules and money values from a PolicyDetail: limits on entry, term
 * and paying term, premium modes, loans, surrender values, loyalty additions and death cover. The
 * chosen SurvivalBenefitOption drives most results. Options 1 and 2 are single premium and options
 * 3 and 4 pay for five years, and the option also sets the maximum term, the loan and surrender
 * factors and the death-cover multiple. TabularPremiumWithModalLoading combines PremiumRate and
 * ModeRebate into a premium for the whole sum assured, and SucAmount and RiskCoverCalculation
 * build on it. Loyalty additions start after five policy years and are added to both risk cover
 * and the special surrender value.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Most members override hooks of LicPlanNew; the survival benefit option members near the end
    /// are public and are not overrides.
    /// </summary>
    public class LicPlan861 : LicPlanNew, IEndowment, ISurvivalBenefitOption
    {
        /// <summary>
        /// Cache for the Validator property: it is created on first read and the same instance is
        /// returned afterwards.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        /// <summary>
        /// Kept here as well as in the base class so SurrenderValueFactor can call SurrenderFactor
        /// directly; it is the same instance that the constructor passes to base.
        /// </summary>
        private readonly ISurrenderService _surrenderService;
        public LicPlan861(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService,
            IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) :
            base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _surrenderService = surrenderService;
        }

        public override int Id => 861;
        public override string No => "861";
        public override string Name => "Bachat Plus";
        public override DateTime StartDate => new DateTime(2021, 3, 15);
        public override int MinEntryAge => 0;
        public override int MaxEntryAge => 70;
        public override int MinTerm() => 10;
        /// <summary>
        /// Maximum term depends on the option and on entry age, and is never negative because each
        /// limit is clamped at 0. For example, Option1 at age 30 gives min(25, 35) = 25, Option2 at
        /// age 60 gives min(25, 20) = 20, and Option4 under age 40 falls through every branch and
        /// returns 0.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            int max = 0;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                if (policyDetail.Age <= 40)
                {
                    max = Math.Min(25, Math.Max(0, 65 - policyDetail.Age));
                }
                else
                {
                    // Over age 40, Option1 is capped at 16 years; at age 50 the 65 limit wins:
                    // min(16, 15) = 15.
                    max = Math.Min(16, Math.Max(0, 65 - policyDetail.Age));
                }
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                max = Math.Min(25, Math.Max(0, 80 - policyDetail.Age));
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                max = Math.Min(25, Math.Max(0, 75 - policyDetail.Age));
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4 && policyDetail.Age >= 40)
            {
                max = Math.Min(25, Math.Max(0, 80 - policyDetail.Age));
            }

            return max;
        }

        public override int MinSa(PolicyDetail policyDetail) => 100000;
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;
        public override int MaturityAge() => 80;
        protected override string BonusType => "";
        protected override string FabType => "";
        public override int PremiumRateType => Id;
        protected override int RiskCoverTimesOfAnnualPremium => 10;
        /// <summary>
        /// A paying term of 1 means single premium, so only the Single mode is offered; any other
        /// paying term gets the five regular modes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            if (ppt == 1)
            {
                return new List<Mode> { TalsaRo.Core.Mode.Single };
            }
            else
            {
                return new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
            }
        }
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.ModeRebate.BachatPlus(policyDetail, calculationOn);
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.SaRebate.BachatPlus(policyDetail, calculationOn);
        /// <summary>
        /// Sum assured must be a multiple of 25000 up to 900000 and of 50000 above it, for example
        /// 1000000 needs steps of 50000. The single-premium and limited-premium branches currently
        /// return the same steps.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
            {
                if (policyDetail.Sa <= 900000)
                {
                    return 25000;
                }
                else
                {
                    return 50000;
                }
            }
            else
            {
                if (policyDetail.Sa <= 900000)
                {
                    return 25000;
                }
                else
                {
                    return 50000;
                }
            }
        }
        protected override int GsvType => 814;
        protected override int GsvBonusType => 0;
        protected override string SurrenderTable => "";
        /// <summary>
        /// A single-premium policy can take a loan once three months have passed since Doc. A
        /// limited-premium policy needs at least two full years of premiums paid.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allowed = false;
            if (policyDetail.Ppt == 1)
            {
                if (calculationOn >= policyDetail.Doc.AddMonths(3))
                {
                    allowed = true;
                }
            }
            else
            {
                allowed = (policyDetail.PremiumPaidInYears >= 2);
            }

            return allowed;
        }
        /// <summary>
        /// Gives the share of the surrender value that can be lent. In-force or fully paid-up
        /// policies get 0.9, except single-premium Option2, which follows the policy-year scale
        /// below. Paid-up-like statuses get 0.8, and any other status gets 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0M;
            PolicyStatus status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                if (policyDetail.Ppt == 1)
                {
                    // Single-premium policies under Option3 or Option4 keep the factor 0. Ppt only
                    // assigns those options a paying term of 5.
                    if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                    {
                        factor = 0.9M;
                    }
                    else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
                    {
                        // Adding one to the completed years gives the current policy year. For
                        // example, 9 completed years means year 10, which is in the 0.3 band.
                        int yearsCompleted = (policyDetail.YearsCompleted(calculationOn) + 1);
                        if (yearsCompleted >= 1 && yearsCompleted <= 9)
                        {
                            factor = 0.2M;
                        }
                        else if (yearsCompleted >= 10 && yearsCompleted <= 14)
                        {
                            factor = 0.3M;
                        }
                        else
                        {
                            factor = 0.35M;
                        }
                    }
                }
                else
                {
                    factor = 0.9M;
                }
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                factor = 0.8M;
            }
            return factor;
        }
        /// <summary>
        /// The rider found by Constants.DabRiderId is added automatically, and the one found by
        /// Constants.TermRiderNewId is only offered; neither is built in.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt= false},
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt= false}
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan861Validator());
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        protected override IList<RequiredFieldRecord> GetRequiredFields() => new List<RequiredFieldRecord>
        {
            new RequiredFieldRecord(){ Field = Field.Holder, Required = true },
            new RequiredFieldRecord(){ Field = Field.Proposer, Required = true },
            new RequiredFieldRecord(){ Field = Field.Term, Required = true },
            new RequiredFieldRecord(){ Field = Field.Mode, Required = true },
            new RequiredFieldRecord(){ Field = Field.Sa, Required = true },
            new RequiredFieldRecord(){ Field = Field.SurvivalBenefitOption, Required = true},
             new RequiredFieldRecord(){ Field = Field.Loyalty, Required = true},
        };
        /// <summary>
        /// The paying term is fixed by the option and not by age or term: Option1 and Option2 are
        /// single premium (1), and every other option pays for 5 years.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppt = new List<int>();
            if (survivalBenefitOption == SurvivalBenefitOption.Option1 || survivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                ppt.Add(1);
            }
            else
            {
                ppt.Add(5);
            }
            return ppt;
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.Commission.Plan861(policyDetail, calculationOn);
        /// <summary>
        /// Bonus commission applies only to limited-premium policies; single premium returns 0.
        /// </summary>
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Ppt > 1)
            {
                return Commission.Bonus40(policyDetail, calculationOn);
            }
            return 0;
        }
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        protected override IList<string> GetHighlights() => new List<string>
        {
            $"Flexibility to choose Cover",
            $"Option to choose Premium Paying Term: Single or 5 Yrs",
            $"Min Basic Sum Assured: 1,00,000",
            $"Max Basic Sum Assured: No Lomit",
            $"Maturity Benefit: Basic Sum Assured + Loyalty Addition (if any)"
        };
        public override string HighlightsImage => "familystate.png";
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.EarlyDeath.General(policyDetail, calculationOn);
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.PermanentDisability.General(policyDetail, calculationOn);
        /// <summary>
        /// Feeds AllowGsv: a limited-premium policy needs two paid years before a surrender value
        /// is allowed, and single premium needs none.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
                return 0;
            return 2;
        }
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            // Yearly, half-yearly and quarterly modes get 30 days of grace.
            // Monthly ECS and SSS get 15 days. Single, or any other mode, gets no grace.
            if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
            {
                return dueDate.AddDays(30);
            }
            else if (mode == TalsaRo.Core.Mode.MlyECS || mode == TalsaRo.Core.Mode.SSS)
            {
                return dueDate.AddDays(15);
            }

            return dueDate;
        }
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.Status.Common914(policyDetail, calculationOn);
        /// <summary>
        /// A surrender value is only possible from Doc up to, but not including, the maturity date.
        /// Inside that window, single premium always qualifies, and limited premium needs
        /// PremiumPaidInYears of at least SsvApplicableFromYear.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allow = false;
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                if (policyDetail.Ppt > 1)
                {
                    if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                    {
                        allow = true;
                    }
                }
                else
                {
                    allow = true;
                }
            }

            return allow;
        }

        public override bool IsMaturityInstallmentsAvailable => true;
        /// <summary>
        /// Risk on young lives is deferred. Age 6 or below starts two years after Doc, age 7 starts
        /// 8 - 7 = 1 year after Doc, and age 8 or above starts at Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            int age = policyDetail.Age;
            if (age <= 6)
            {
                return policyDetail.Doc.AddYears(2);
            }
            else if (age < 8)
            {
                return policyDetail.Doc.AddYears(8 - age);
            }

            return policyDetail.Doc;
        }
        /// <summary>
        /// Before risk starts, the cover is the total of the premiums in the payment schedule dated
        /// up to the earlier of Fup and calculationOn. A policy with no Plan returns 0.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int riskCover = 0;
            // Comparing ticks picks the earlier of the two dates, so premiums not yet paid up to
            // Fup are never counted.
            DateTime calculateOn = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            if (policyDetail.Plan != null)
            {
                foreach (var prem in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
                {
                    if (prem.Date <= calculateOn)
                    {
                        // Each amount is cast to int, so any fractional part of a premium is
                        // dropped before it is summed.
                        riskCover += (int)prem.Amount;
                    }
                }
            }
            return riskCover;
        }
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn) => 1.25M;
        /// <summary>
        /// The amount is derived from the premium for the whole sum assured, with a different
        /// multiple per option. For example, Option3 with a premium of 20400 and Sa 100000 gives
        /// max(100000, 204000) = 204000. An unlisted option returns 0.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            decimal suc = 0.0M;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                suc = TabularPremiumWithModalLoading(policyDetail) * 9;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                suc = TabularPremiumWithModalLoading(policyDetail) * 0.25M;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                decimal tpWithModalLoading = TabularPremiumWithModalLoading(policyDetail);
                suc = Math.Max(policyDetail.Sa, tpWithModalLoading * 10);
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                // Option4 first converts the modal premium to a yearly figure with
                // Helper.AnnualPremium before taking 7 times it.
                var annualPremiumWithModalLoading = Helper.AnnualPremium(TabularPremiumWithModalLoading(policyDetail), policyDetail.Mode);
                suc = Math.Max(policyDetail.Sa, annualPremiumWithModalLoading * 7);
            }

            // Math.Round with no mode rounds midpoints to the nearest even whole number.
            return Math.Round(suc);
        }
        /// <summary>
        /// The surrender factor is based on the current policy year (completed years + 1). Single
        /// premium uses 0.75 in year 1 and 0.9 afterwards. Limited premium uses 0 in year 1, 0.3 in
        /// year 2, 0.35 in year 3 and 0.9 in the last two years of the term. The years between come
        /// from the surrender table service.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int yearsCompleted = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (policyDetail.Ppt == 1)
            {
                if (yearsCompleted == 1)
                {
                    return 0.75M;
                }
                else
                {
                    return 0.9M;
                }
            }
            else
            {
                if (yearsCompleted <= 1)
                {
                    return 0.0M;
                }
                else if (yearsCompleted == 2)
                {
                    return 0.3M;
                }
                else if (yearsCompleted == 3)
                {
                    return 0.35M;
                }
                else
                {
                    // For example, with a 12-year term, policy years 11 and 12 both give 0.9.
                    if (yearsCompleted == policyDetail.Term || yearsCompleted == policyDetail.Term - 1)
                    {
                        return 0.9M;
                    }
                    else
                    {
                        // The table holds percentages, so dividing by 100 turns them into a
                        // fraction.
                        return SurrenderGsvService.Factor(GsvType, policyDetail.Term, yearsCompleted) / 100;
                    }
                }
            }
        }
        /// <summary>
        /// Four options are always listed, whatever the policy. The names must match the text in
        /// SurvivalBenefitOptionName.
        /// </summary>
        public IList<SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail) => new List<SurvivalBenefitOptionRecord>
        {
            new SurvivalBenefitOptionRecord() { Id = SurvivalBenefitOption.Option1, Name = "A - Single Prem (10 Times of TP)" },
            new SurvivalBenefitOptionRecord() { Id = SurvivalBenefitOption.Option2, Name = "B - Single Prem (1.25 Times of TP)" },
            new SurvivalBenefitOptionRecord() { Id = SurvivalBenefitOption.Option3, Name = "1 - Ltd Prem (10 Times of TP / SA)" },
            new SurvivalBenefitOptionRecord() { Id = SurvivalBenefitOption.Option4, Name = "2 - Ltd Prem (7 Times of TP / SA)" }
        };
        /// <summary>
        /// Returns the only option when exactly one is listed, and Option1 otherwise. With the four
        /// entries above, the result is Option1.
        /// </summary>
        public SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail)
        {
            var rows = SurvivalBenefitOptions(policyDetail);
            if (rows.Count == 1)
            {
                return rows[0].Id;
            }

            return SurvivalBenefitOption.Option1;
        }
        /// <summary>
        /// Returns the same labels as SurvivalBenefitOptions; any id not in that list gets "Not
        /// Applicable".
        /// </summary>
        public string SurvivalBenefitOptionName(SurvivalBenefitOption id)
        {
            if (id == SurvivalBenefitOption.Option1)
            {
                return "A - Single Prem (10 Times of TP)";
            }
            else if (id == SurvivalBenefitOption.Option2)
            {
                return "B - Single Prem (1.25 Times of TP)";
            }
            else if (id == SurvivalBenefitOption.Option3)
            {
                return "1 - Ltd Prem (10 Times of TP / SA)";
            }
            else if (id == SurvivalBenefitOption.Option4)
            {
                return "2 - Ltd Prem (7 Times of TP / SA)";
            }
            return "Not Applicable";
        }
        /// <summary>
        /// Builds a rate table for one age and option. It makes a temporary policy that starts
        /// today for a holder born exactly age years ago, then tries each term from Term and each
        /// paying term from Ppt.
        /// </summary>
        public IList<BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender)
        {
            List<BasicPremium> rows = new List<BasicPremium>();

            PolicyDetail policyDetail = new PolicyDetail { Plan = this, Doc = DateTime.Today };
            policyDetail.Holder = new Member { Name = "Holder", Dob = DateTime.Today.AddYears(-age), Gender = gender };
            policyDetail.SurvivalBenefitOption = option;
            foreach (int term in Term(policyDetail))
            {
                foreach (int ppt in Ppt(age, term, 0, option))
                {
                    policyDetail.Term = term;
                    policyDetail.Ppt = ppt;
                    // Only combinations whose rate exceeds 0.1 are kept, which leaves out terms
                    // that have no usable rate. The term is passed as both the term and the third
                    // argument.
                    if (BasicPremium(age, term, term, ppt, (int)option) > 0.1M)
                    {
                        rows.Add(new BasicPremium { PlanId = Id, Term = term, Ppt = ppt, Age = age, Rate = BasicPremium(age, term, term, ppt, (int)option) });
                    }
                }
            }


            return rows;
        }

        /// <summary>
        /// Premium rate per 1000 of sum assured. A null policy gives 0. Unlike the table builder,
        /// this passes 0 as the third argument to BasicPremium.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rate = 0;

            if (policyDetail != null)
            {
                // No premium is due once the policy year passes the paying term. For example, with
                // Ppt 5, a Helper.Age result of 5 makes the year 6, so the rate is 0. At Doc the
                // year is 1, so a rate is always returned there.
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return 0;
                }
                rate = BasicPremium(policyDetail.Age, policyDetail.Term, 0, policyDetail.Ppt, (int)policyDetail.SurvivalBenefitOption);
            }

            return rate;
        }
        /// <summary>
        /// Loyalty additions need at least five completed policy years; LaStartDate and
        /// LaApplicableAfterYears use the same five-year point.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                return true;
            }
            return false;
        }
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>()
        {
            new LoyaltyBasedOnRecord(){Id=LoyaltyBasedOn.SaYly, Name="SA (Yly)"},
            new LoyaltyBasedOnRecord(){Id=LoyaltyBasedOn.Sa, Name="SA (One Time)"}
        };
        protected override DateTime LaStartDate(PolicyDetail policyDetail) => policyDetail.Doc.AddYears(5);
        /// <summary>
        /// Picks the surrender table code from the option; Option3, Option4 and any other option
        /// all share "B1". The duration passed to the service comes from Helper.AgeHalfYear,
        /// measured from Doc to calculationOn.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            string planType = "";
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                planType = "BP";
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                planType = "BB";
            }
            else
            {
                planType = "B1";
            }
            decimal age = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            return _surrenderService.SurrenderFactor(planType, policyDetail.Term, age);
        }
        /// <summary>
        /// The special surrender value adds the loyalty amount that applies on surrender (death =
        /// false) to the base calculation.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear) => base.SsvCalculation(policyDetail, calculationOn, includeFractionYear) + LaAmount(policyDetail, calculationOn, false);
        /// <summary>
        /// Turns the rate per 1000 into a premium for the whole sum assured, with modal loading
        /// applied. It is always priced at Doc and returns 0 for a null policy.
        /// </summary>
        private decimal TabularPremiumWithModalLoading(PolicyDetail policyDetail)
        {
            decimal tpWithModalLoading = 0.0M;
            if (policyDetail != null)
            {
                decimal tp = PremiumRate(policyDetail, policyDetail.Doc);
                decimal modalLoading = ModeRebate(policyDetail, policyDetail.Doc);
                // For example, a rate of 100, a loading of 0.02 and Sa 200000 give (100 + 2) *
                // 200000 / 1000 = 20400.
                tpWithModalLoading = (tp + tp * modalLoading) * policyDetail.Sa / 1000;
            }

            return tpWithModalLoading;
        }
        /// <summary>
        /// Lapsed or paid-up policies get their paid-up value as cover. Other statuses get the
        /// option-based death cover plus loyalty additions, and then the cover of each rider that
        /// is still inside its term.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;
            PolicyStatus status = Status(policyDetail, calculationOn);
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                riskCover = PaidupValue(policyDetail, calculationOn, true);
            }
            else
            {
                // Fup and calculationOn are saved so the finally block can restore them. This
                // keeps the caller's PolicyDetail unchanged even if a calculation throws.
                DateTime oldFup = policyDetail.Fup;
                DateTime oldCalculationOn = calculationOn;
                try
                {
                    if (status == PolicyStatus.Inforce && policyDetail.Fup <= policyDetail.MaxFupPossible)
                    {
                        int premiumPaidInYear = policyDetail.PremiumPaidInYears;
                        // If Fup is later than the last full paid year, it is moved to the next
                        // anniversary. For example, with two paid years and Fup three months after
                        // the second anniversary, Fup becomes Doc plus three years.
                        if (policyDetail.Doc.AddYears(premiumPaidInYear) < policyDetail.Fup)
                        {
                            policyDetail.Fup = policyDetail.Doc.AddYears(premiumPaidInYear + 1);
                        }
                        if (calculationOn < policyDetail.Fup)
                        {
                            calculationOn = policyDetail.Fup;
                        }
                    }
                    // The loyalty amount uses the original calculation date with death = true,
                    // while Fup may be moved temporarily.
                    long la = LaAmount(policyDetail, oldCalculationOn, true);
                    decimal tpWithModalLoading = TabularPremiumWithModalLoading(policyDetail);
                    // Options 1 and 2 multiply the premium by 10 and 1.25. Options 3 and 4 take
                    // the greater of 10 or 7 times the premium and Sa. For example, Option2 with a
                    // premium of 20400 gives 25500.
                    if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                    {
                        riskCover = (long)Math.Round(tpWithModalLoading * 10.0M);
                    }
                    else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
                    {
                        riskCover = (long)Math.Round(tpWithModalLoading * 1.25M);
                    }
                    else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
                    {
                        riskCover = Math.Max((long)Math.Round(tpWithModalLoading * 10), policyDetail.Sa);
                    }
                    else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
                    {
                        riskCover = Math.Max((long)Math.Round(tpWithModalLoading * 7), policyDetail.Sa);
                    }
                    riskCover += la;
                }
                finally
                {
                    // Restoring Fup here is needed because the policy object is shared with the
                    // caller and with later calls.
                    policyDetail.Fup = oldFup;
                    calculationOn = oldCalculationOn;
                }

                // A rider adds cover only from Doc up to Doc plus its own term, checked against
                // the restored calculationOn.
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

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }

        /// <summary>
        /// The loyalty rate depends on the number of policy years. Active or matured policies count
        /// years up to calculationOn. Every other status counts only up to Fup, so a lapsed policy
        /// stops earning.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            PolicyStatus status = Status(policyDetail, calculationOn);
            int age;
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    age = Helper.Age(false, policyDetail.Doc, calculationOn);
                    if (death)
                    {
                        // For a death claim, the count moves up by one once calculationOn reaches
                        // Doc plus that many years, so the running year is counted.
                        if (calculationOn >= policyDetail.Doc.AddYears(age))
                        {
                            age++;
                        }
                    }
                    break;
                default:
                    age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                    break;
            }

            // The year count is capped at Term, so a matured policy beyond its term still uses the
            // rate for the final year.
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }
    }
}
