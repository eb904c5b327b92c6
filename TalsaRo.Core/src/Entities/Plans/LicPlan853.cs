/*
 * Sets up plan 853, an endowment plan built on LicPlanNew, and a validator for its policy details.
 * The plan overrides eligibility (entry age, term, PPT, modes, sum assured steps), premium rate
 * lookup, death and risk cover, paid-up and special surrender values, loans, loyalty additions and
 * survival benefit options. Many members hand off to shared helpers (ModeRebate, SaRebate, Status,
 * Commission, BackDating) or to services passed in through the constructor. Risk cover and
 * surrender values are built by chaining Status, SAOnDeath, PaidupValue and LaAmount. The
 * validator reads the plan's own Term, Ppt, Mode, MinSa/MaxSa and SaMultipleOf, so the choice
 * lists and the validation rules stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.NavigationEntities;
using System.Linq.Expressions;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using Newtonsoft.Json;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// The survival benefit option chosen on the policy (Option1 or Option2) changes the maximum
    /// term, the death multiplier in SAOnDeath and SucAmount, and the entry and maturity age limits
    /// in the validator.
    /// </summary>
    public class LicPlan853 : LicPlanNew, IEndowment, ISurvivalBenefitOption
    {
        /// <summary>
        /// Kept as a field because SurrenderValueFactor calls the surrender service directly with a
        /// table name chosen by PPT.
        /// </summary>
        private readonly ISurrenderService _surrenderService;
        public LicPlan853(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _surrenderService = surrenderService;
        }

        public override int Id => 853;
        public override string No => "853";
        public override string Name => "Nav Jeevan";
        public override DateTime StartDate => new DateTime(2019, 3, 18);
        public override int MinEntryAge => 0;  
        public override int MaxEntryAge => 65;
        public override int MinTerm() => 10;
        /// <summary>
        /// Single premium (Ppt 1 or Single mode) caps maturity at 62 and leaves term 0 above age
        /// 44. Limited premium caps maturity at 75 for Option1 and 80 for Option2. The result never
        /// exceeds 18. For example, age 30 single gives 62-30=32, so 18; age 65 Option2 gives
        /// 80-65=15.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            var term = 0;
            if(policyDetail.Ppt == 1 || policyDetail.Mode == TalsaRo.Core.Mode.Single)
            {
                if(policyDetail.Age <= 44)
                    term = 62 - policyDetail.Age;
            }
            else
            {
                if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                    term = 75 - policyDetail.Age;
                else
                    term = 80 - policyDetail.Age;

            }

            return Math.Min(18, term);
        }

        /// <summary>
        /// Steps term upward from MinTerm (10) while age plus term stays within MaturityAge (80).
        /// Each term must pass the base IsTermValid check and give a maturity age of at least 18.
        /// An age outside 0 to 65 yields an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                for (int term = MinTerm(); policyDetail.Age + term <= MaturityAge(); term++)
                {
                    if (IsTermValid(policyDetail, term))
                    {
                        // This matches the validator's MinMaturityAge rule. At age 0, terms 10 to
                        // 17 are dropped, so the first candidate is 18.
                        if((term + policyDetail.Age) >= 18)
                            terms.Add(term);
                    }
                }
            }
            return terms;
        }
        public override int MinSa(PolicyDetail policyDetail) => 100000;
        /// <summary>
        /// There is no upper limit on SA beyond the int range.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail) => Int32.MaxValue;

        public override int MaturityAge() => 80;
        /// <summary>
        /// An SA from 1,00,000 to 9,00,000 steps in 20000 in every mode. Above that, Single mode
        /// steps in 50000 and other modes in 25000; for example, SA 10,00,000 yearly is checked
        /// against 25000. Single is judged by Mode here, not by Ppt.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if(policyDetail.Mode == TalsaRo.Core.Mode.Single)
            {
                if(policyDetail.Sa >= 100000 && policyDetail.Sa <= 900000)
                    return 20000;
                else
                    return 50000;
            }
            else
            {
                if(policyDetail.Sa >= 100000 && policyDetail.Sa <= 900000)
                    return 20000;
                else
                    return 25000;
            }
        }

        protected override String BonusType => "";
        protected override String FabType => "";
        public override int PremiumRateType => Id;
        protected override int RiskCoverTimesOfAnnualPremium => 10;
        /// <summary>
        /// The survival benefit option and loyalty basis are mandatory inputs, alongside holder,
        /// mode and SA.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields() => new List<RequiredFieldRecord>()
        {
            new RequiredFieldRecord { Field = Field.Holder, Required = true},
            new RequiredFieldRecord { Field = Field.Mode, Required = true},
            new RequiredFieldRecord { Field = Field.Sa, Required = true},
            new RequiredFieldRecord { Field = Field.Loyalty, Required = true},
            new RequiredFieldRecord { Field = Field.SurvivalBenefitOption, Required = true}
        };
        /// <summary>
        /// PPT 1 allows only Single mode. Any other PPT gets the five regular modes listed, and the
        /// validator rejects Single for it.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            if (ppt == 1)
                return new List<Mode> { TalsaRo.Core.Mode.Single };
            else
                return new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
        }

        /// <summary>
        /// A null policyDetail gives 0. When the Helper.Age value between Doc and calculationOn,
        /// plus one, exceeds Ppt, no rate applies. For example, with Ppt 5 and an age value of 5, 6
        /// &gt; 5 returns 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rate = 0M;
            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                    return 0;
                // The rate is looked up by entry age, term, accumulation term, PPT and the option
                // cast to int.
                rate = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.AccumulationTerm, policyDetail.Ppt, (int)policyDetail.SurvivalBenefitOption);
            }
            return rate;
        }
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        /// <summary>
        /// The same mode rebate, taken at Doc, also scales the annualised premium in SAOnDeath and
        /// SucAmount.
        /// </summary>
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => TalsaRo.Core.Helpers.ModeRebate.NavJeevan(policyDetail, calculationOn);
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => SaRebate.NavJeevan(policyDetail, calculationOn);
        /// <summary>
        /// The plan-specific status drives RiskCoverCalculation, SsvCalculation and LaRate.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn) => TalsaRo.Core.Helpers.Status.PaidUpNavJeevan(policyDetail, calculationOn);

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => TalsaRo.Core.Helpers.MaturityBreakup.GaPlan(this, policyDetail);

        /// <summary>
        /// One rider, looked up by DabRiderId, is added automatically and is not inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders() => new List<RiderApplicable>
        {
            new RiderApplicable { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false}
        };

        /// <summary>
        /// Only age matters here. Ages up to 44 may choose single (1) or 5-year payment, and older
        /// entrants only 5, matching the single-premium entry limit of 44.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            if(age <= 44)
                return new List<int> { 1, 5};
            else
                return new List<int> { 5 };
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
        {
            new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)"},
            new LoyaltyBasedOnRecord { Id =  LoyaltyBasedOn.Sa, Name = "SA (One Time)"}
        };


        /// <summary>
        /// Loyalty is allowed from 5 completed policy years, whether or not this is a death
        /// calculation. This matches LaStartDate and LaApplicableAfterYears.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var allowed = false;
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
                allowed = true;
            return allowed;
        }

        /// <summary>
        /// A lapsed or paid-up policy gets the reduced death paid-up value. Otherwise cover is SA
        /// on death plus loyalty additions computed for death.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = 0L;
            var status = Status(policyDetail, calculationOn);
            if(status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                riskCover = DeathPaidupValue(policyDetail, calculationOn, true);
            }
            else
            {
                // Fup is saved so the finally block can put it back even if SAOnDeath or LaAmount
                // throws or changes it.
                var fup = policyDetail.Fup;
                var calcOn = calculationOn;
                try
                {
                    riskCover = SAOnDeath(policyDetail, calculationOn);
                    var totalLa = LaAmount(policyDetail, calculationOn, true);
                    riskCover = riskCover + totalLa;
                }
                finally
                {
                    policyDetail.Fup = fup;
                    calculationOn = calcOn;
                }
            }
            return riskCover;
        }

        /// <summary>
        /// Applies once premiums paid in years reaches SsvApplicableFromYear: always for single
        /// premium, after 2 years otherwise. SA on death is scaled by the premiums paid out of the
        /// total. For example, 500000 with 24 of 60 paid gives 200000. A zero TotalNoOfPremiums
        /// makes the decimal division throw.
        /// </summary>
        private long DeathPaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long paidUpValue = 0L;
            if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
            {
                paidUpValue = SAOnDeath(policyDetail, calculationOn);
                paidUpValue = (long)Math.Round((decimal)paidUpValue * policyDetail.NoOfPremiumPaid / policyDetail.TotalNoOfPremiums);
            }
            return paidUpValue;
        }

        /// <summary>
        /// Same proportion rule as DeathPaidupValue, but applied to the basic SA. For example, SA
        /// 500000 with 3 of 5 yearly premiums gives 300000. Below the threshold the value is 0.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long paidUpValue = 0L;
            if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
            {
                paidUpValue = policyDetail.Sa;
                paidUpValue = (long)Math.Round((decimal)paidUpValue * policyDetail.NoOfPremiumPaid / policyDetail.TotalNoOfPremiums);
            }
            return paidUpValue;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.NavJeevan(policyDetail, calculationOn);
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Bonus40(policyDetail, calculationOn);

        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateOthers(policyDetail);
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthImmediate(newDoc, oldDoc);

        /// <summary>
        /// The table used for limited premium; ActualSurrenderTable swaps in "N1" when PPT is 1.
        /// </summary>
        protected override string SurrenderTable => "NJ";
        protected override int GsvType => 814;
        protected override int GsvBonusType => 0;

        /// <summary>
        /// The annualised premium is rate × (1 + mode rebate at Doc) × (Sa/1000). It is multiplied
        /// by 10 for Option1 or 7 for Option2, and the result is never below Sa. For example, rate
        /// 60 and SA 500000 give 30000×10=300000, so 500000; rate 120 gives 600000.
        /// </summary>
        private long SAOnDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal premium = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.AccumulationTerm, policyDetail.Ppt, (int)policyDetail.SurvivalBenefitOption) * (1 + ModeRebate(policyDetail, policyDetail.Doc)) * (policyDetail.Sa / 1000);
            int times = 0;
            if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                times = 10;
            else
                times = 7;
            return (long)Math.Round(Math.Max(premium * times, policyDetail.Sa));
        }

        /// <summary>
        /// Loyalty additions count from the fifth policy anniversary.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail) => policyDetail.Doc.AddYears(5);

        /// <summary>
        /// Single premium allows a loan from 3 months after Doc. Limited premium needs 2 full years
        /// of premiums. Both stop at the maturity date.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if(policyDetail.Ppt == 1)
                return calculationOn >= policyDetail.Doc.AddMonths(3) && calculationOn < policyDetail.MaturityDate;
            else
                return policyDetail.PremiumPaidInYears >= 2 && calculationOn < policyDetail.MaturityDate;
        }

        /// <summary>
        /// The factor is 0.8 for in-force, fully paid-up and matured policies and 0.7 for
        /// paid-up-type statuses. Any other status, such as lapsed, leaves 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            var status = policyDetail.Status(calculationOn);
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.Matured:
                    factor = 0.8M;
                    break;
                case PolicyStatus.MaturedPaidup:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    factor = 0.7M;
                    break;
            }
            return factor;
        }

        /// <summary>
        /// A new validator instance is created on each access.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan853Validator();
        /// <summary>
        /// Display text only; the figures it quotes are enforced by MaxTerm, SAOnDeath, Ppt and the
        /// validator, not here.
        /// </summary>
        protected override IList<string> GetHighlights() => new List<string>
        {
            "A flexible plan for the policyholder to select Premium Paying Term of his choice (Single or 5yrs).",
            "Premium to be paid for a fixed term. However, the life risk coverage continues till the end of the policy term.",
            "Option to select Term of policy between 10 to 18 years",
            "The death benefits are sum of 'Sum Assured on Death', loyalty additions (after 5 yrs) (if any). 'Sum Assured On Death' is higher of Basic Sum Assured or 10 times of annualised premium(Option 1) or 7 times of annualised premium(Otion 2).",
            "Maturity Amount = Basic Sum Assured + Loyalty Additions (After 5yrs) (if any)",
            "Loan Available"
        };

        public override string HighlightsImage => "familystate.png";

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn) => TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) => TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);

        /// <summary>
        /// Risk is deferred for young entrants. Up to age 6 it starts one day before the second
        /// anniversary of Doc. At age 7 it starts after 8-7=1 year less a day. From age 8 it starts
        /// on Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = policyDetail.Age;
            if (age <= 6)
            {
                var riskStart = policyDetail.Doc;
                riskStart = riskStart.AddYears(2);
                return riskStart.AddDays(-1);
            }
            else if (age < 8)
            {
                var riskStart = policyDetail.Doc;
                riskStart = riskStart.AddYears(8 - age);
                return riskStart.AddDays(-1);
            }
            else
            {
                return policyDetail.Doc;
            }
        }
        /// <summary>
        /// Single premium allows GSV at any time; limited premium only after 2 years of premiums.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if(policyDetail.Ppt == 1)
                return true;
            else
                return policyDetail.PremiumPaidInYears >= 2;
        }
        /// <summary>
        /// The surrender factor is looked up from the table chosen by PPT, the policy term and the
        /// Helper.AgeHalfYear value measured from Doc.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var table = ActualSurrenderTable(policyDetail.Ppt);
            var term = policyDetail.Term;
            var age = policyDetail.AgeOnDate(calculationOn);
            var ageNextBirthday = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            return _surrenderService.SurrenderFactor(table, term, ageNextBirthday);
        }

        private string ActualSurrenderTable(int ppt)
        {
            if(ppt == 1)
                return "N1";
            return SurrenderTable;
        }
        /// <summary>
        /// Gates PaidupValue and DeathPaidupValue: 0 years for single premium, 2 otherwise.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            if(policyDetail.Ppt == 1)
                return 0;
            return 2;
        }
        /// <summary>
        /// In the final policy year (completed years ≥ term−1), a discount factor read as a percent
        /// is applied instead of the surrender factor. Earlier years use the paid-up value times
        /// the surrender factor percent plus loyalty. For example, 300000 × 40% + 20000 = 140000.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            if(policyDetail.YearsCompleted(calculationOn) >= policyDetail.Term -1)
            {
                // Only paid-up, fully paid-up and in-force statuses give a value in the final
                // year; any other status returns 0.
                var policyStatus = Status(policyDetail, calculationOn);
                if(policyStatus == PolicyStatus.Paidup)
                {
                    var paidUpValue = (decimal)PaidupValue(policyDetail, calculationOn, true);
                    var discount = DiscountedFactor.Rate(policyDetail, calculationOn);
                    var ssv = (long)Math.Round(paidUpValue * (discount / 100));
                    return ssv;
                }
                else if(policyStatus == PolicyStatus.FullyPaidup || policyStatus == PolicyStatus.Inforce)
                {
                    var sumAssured = (decimal)policyDetail.Sa;
                    var totalLa = LaAmount(policyDetail, calculationOn, false);
                    var discount = DiscountedFactor.Rate(policyDetail, calculationOn);
                    // For example, SA 500000 plus loyalty 50000 at discount 95 gives 522500.
                    var ssv = (long)Math.Round((sumAssured + totalLa) * (discount / 100));
                    return ssv;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                var paidUpValue = PaidupValue(policyDetail, calculationOn, includeFractionYear);
                var factor = SurrenderValueFactor(policyDetail, calculationOn);
                var totalLa = LaAmount(policyDetail, calculationOn, false);
                var ssv = (long)Math.Round((paidUpValue * (factor / 100)) + totalLa);
                return ssv;
            }
        }

        /// <summary>
        /// Ages up to 44 get only Option1, 45 to 60 get both options, and above 60 only Option2.
        /// This matches the validator's Option1 entry limit of 60.
        /// </summary>
        public IList<SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail)
        {
            if(policyDetail.Age <= 44)
            {
                return new List<SurvivalBenefitOptionRecord>
                {
                    new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option1, Name = "Option 1"}
                };
            }
            else if(policyDetail.Age >= 45 && policyDetail.Age <= 60)
            {
                return new List<SurvivalBenefitOptionRecord>
                {
                    new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option1, Name = "Option 1"},
                    new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option2, Name = "Option 2"}
                };
            }
            else
            {
                return new List<SurvivalBenefitOptionRecord>
                {
                    new SurvivalBenefitOptionRecord { Id = SurvivalBenefitOption.Option2, Name = "Option 2"}
                };
            }
        }

        /// <summary>
        /// When only one option is offered, it is the default; when both are offered, Option1 is
        /// chosen.
        /// </summary>
        public SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail)
        {
            var options = SurvivalBenefitOptions(policyDetail);
            if(options.Count == 1)
                return options.First().Id;
            else
                return SurvivalBenefitOption.Option1;
        }

        /// <summary>
        /// Any value other than Option1 or Option2 is named "Not Applicable".
        /// </summary>
        public string SurvivalBenefitOptionName(SurvivalBenefitOption id)
        {
            if(id == SurvivalBenefitOption.Option1)
                return "Option 1";
            if(id == SurvivalBenefitOption.Option2)
                return "Option 2";
            return "Not Applicable";
        }

        /// <summary>
        /// Builds a rate table for one age, option and gender. It uses a scratch policy dated today
        /// whose holder was born exactly age years earlier. Every valid term is paired with every
        /// PPT from Ppt, and the accumulation term is set equal to the term.
        /// </summary>
        public IList<BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender)
        {
            var basicPremiums = new List<BasicPremium>();
            var policyDetail = new PolicyDetail
            {
                Plan = this,
                Doc = DateTime.Today,
                Holder = new Member
                {
                    Name = "Holder",
                    Dob = DateTime.Today.AddYears(-age),
                    Gender = gender
                },
                SurvivalBenefitOption = option
            };
            var terms = Term(policyDetail);
            foreach (var term in terms)
            {
                foreach (var ppt in Ppt(age, term, 0, option))
                {
                    policyDetail.Term = term;
                    policyDetail.Ppt = ppt;
                    basicPremiums.Add(new BasicPremium { PlanId = Id, Term = term, Ppt = ppt, Age = age, Rate = BasicPremium(age, term, term, ppt, (int)option) });
                }
            }
            return basicPremiums;
        }

        /// <summary>
        /// A single-premium policy gives 70% in the first policy year (0 completed years) and 90%
        /// after that. Limited premium defers to the base factor.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Ppt == 1)
            {
                //one time premium
                if (policyDetail.YearsCompleted(calculationOn) == 0)
                {
                    return 0.70M;
                }
                else
                {
                    return 0.90M;
                }
            }

            else
            {
                return base.GsvFactor(policyDetail, calculationOn);
            }
        }

        /// <summary>
        /// Uses the same annualised premium as SAOnDeath. Single premium takes 9 times it with no
        /// SA floor. Limited premium takes 10 times (Option1) or 7 times (Option2), never below Sa.
        /// For example, rate 100 and SA 500000 give 50000×9 = 450000 for single premium.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            var amount = 0L;
            var premium = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.AccumulationTerm, policyDetail.Ppt, (int)policyDetail.SurvivalBenefitOption);
            premium = premium * (1 + ModeRebate(policyDetail, policyDetail.Doc)) * (policyDetail.Sa / 1000);
            int times = 0;
            if(policyDetail.Ppt == 1)
            {
                times = 9;
                amount = (long)Math.Round(premium * times);
            }
            else
            {
                times = 10;
                if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
                    times = 7;
                else
                    times = 10;
                amount = (long)Math.Round(Math.Max(premium * times, policyDetail.Sa));
            }
            return amount;
        }

        /// <summary>
        /// Before risk starts, cover is the rider-free premium at Doc multiplied by the number of
        /// premiums paid.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn) => (long)PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true) * policyDetail.NoOfPremiumPaid;
        public override bool IsMaturityInstallmentsAvailable => true;
        public override DateTime EndDate => new DateTime(2019, 8, 14);

        /// <summary>
        /// The age passed to the loyalty rate lookup is capped at the term. For in-force, fully
        /// paid-up, extended-claim and matured policies it is the Helper.Age value from Doc to
        /// calculationOn, raised by one for death when calculationOn is on or after Doc plus that
        /// many years. Other statuses measure to Fup.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            int age = 0;
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    var ageNow = Helper.Age(false, policyDetail.Doc, calculationOn);
                    if (death)
                    {
                        if(calculationOn >= policyDetail.Doc.AddYears(ageNow))
                            ageNow++;
                    }
                    age = ageNow;
                    break;
                default:
                    age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                    break;
            }
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));

        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail) => 5;


    }

    /// <summary>
    /// Each rule is registered by name with a predicate, a message and the field key the message
    /// belongs to.
    /// </summary>
    public class LicPlan853Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan853Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc >  DateTime.MinValue), "Empty Doc", "Doc"));
            // The Doc must fall on or after the start of the financial year containing the plan's
            // StartDate.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
            // Only values between Option1 and Option2 inclusive pass.
            AddValidation("SurvivalBenefitOptionMust", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.SurvivalBenefitOption >= SurvivalBenefitOption.Option1 && x.SurvivalBenefitOption <= SurvivalBenefitOption.Option2), "Either Option 1 or Option 2 Must be selected", "Option"));
            AddValidation("IsValidSurvivalBenefitOption", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsValidOptionSelected(x)), "Option 2 Allowed only when Holder Age is 45 Yrs or more && Limited Premium is selected", "Option"));
            AddValidation("MinEntryAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsValidMinEntryAge(x)), "Minimum Age 90 Days Completed (Single Premium, Option1) & 45 Yrs Near Birthday (Option2)", "HolederDob"));
            AddValidation("MaxEntryAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsValidMaxEntryAge(x)), "Max Entry Age 44 Yrs Near Birthday(Single Prem), 60 Yrs N.B. (Option1), 65 Yrs N.B. (Option2)", "HolederDob"));
            // Uses age last birthday, so an entrant may reach 18 completed years exactly at
            // maturity.
            AddValidation("MinMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday + x.Term >= 18), "Min Maturity Age Must be 18 Yrs completed", "HolederDob"));
            AddValidation("MaxMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsValidMaturityAge(x)), "Max Maturity Age 62 Yrs Near Birthday(Single Prem), 75 Yrs N.B. (Option1), 80 Yrs N.B. (Option2)", "HolederDob"));
            // The real check is membership in the plan's Term list, which also applies age limits;
            // the message only quotes the broad range.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be between 10 to 18", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be either 1 or 5 years", "Ppt"));
            // Mode.All always passes.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {100000}", "Sa"));
            // A policy passes when SA divides evenly by the step chosen in SaMultipleOf, which
            // depends on SA and mode.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), "Sa must be multiple of 20,000 for SA between (1,00,000 - 9,00,000), 50,000 (above 9,00,000 & Single Premium) & 25,000(above 9,00,000 Limited Premium)", "Sa"));
        }

        /// <summary>
        /// A null policy or an unset Doc fails. Single premium and Option1 need the holder to be
        /// born at least 90 days before Doc; Option2 needs age 45 or more.
        /// </summary>
        private bool IsValidMinEntryAge(PolicyDetail policyDetail)
        {
            var valid = false;
            if (policyDetail != null && policyDetail.Doc > DateTime.MinValue)
            {
                if (policyDetail.Ppt == 1)
                    valid = policyDetail.Doc.AddDays(-90) >= policyDetail.Holder.Dob;
                else
                {
                    if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                        valid = policyDetail.Doc.AddDays(-90) >= policyDetail.Holder.Dob;
                    else
                        valid = policyDetail.Age >= 45;
                }
            }
            return valid;
        }

        /// <summary>
        /// The cap is 44 for single premium, 60 for Option1 and 65 for Option2.
        /// </summary>
        private bool IsValidMaxEntryAge(PolicyDetail policyDetail)
        {
            var valid = false;
            if (policyDetail.Ppt == 1)
                valid = policyDetail.Age <= 44;
            else
            {
                if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                    valid = policyDetail.Age <= 60;
                else
                    valid = policyDetail.Age <= 65;
            }
            return valid;
        }

        /// <summary>
        /// Single premium must use Option1, and so must limited premium at age 44 or below. From 45
        /// either option passes.
        /// </summary>
        private bool IsValidOptionSelected(PolicyDetail policyDetail)
        {
            var valid = false;
            if (policyDetail.Ppt == 1 )
                valid = policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1;
            else
                if (policyDetail.Age <= 44)
                    valid = policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1;
                else
                    valid = true;
            return valid;
        }

        /// <summary>
        /// Maturity age (age plus term) may be at most 62 for single premium, 75 for Option1 and 80
        /// for Option2, the same limits used in MaxTerm.
        /// </summary>
        private bool IsValidMaturityAge(PolicyDetail policyDetail)
        {
            var valid = false;
            if (policyDetail.Ppt == 1)
                valid = policyDetail.Age + policyDetail.Term <= 62;
            else
            {
                if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                    valid = policyDetail.Age + policyDetail.Term <= 75;
                else
                    valid = policyDetail.Age + policyDetail.Term <= 80;
            }
            return valid;
        }
    }
}
