/*
 * Defines one male-only endowment plan by overriding the base plan's members with fixed
 * eligibility limits, allowed modes, and the rebate, tax, commission, status and backdating
 * helpers it delegates to. The same limits appear in two places: in the members here and again in
 * the validator, which reads several of them back through x.Plan and hardcodes others. Loan,
 * loyalty-addition and surrender figures are computed here from the policy's status, completed
 * years and term. SsvCalculation combines PaidupValue, SurrenderValueFactor and LaAmount into one
 * rounded amount. The validator is created on first use and cached in a field.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan943 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Cache for the validator, filled on first read of Validator and reused on every later
        /// read.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        public LicPlan943(IBasicPremiumService basicPremiumService,
                                      IBonusService bonusService, IFabService fabService,
                                      ISurrenderService surrenderService, IRiderService riderService,
                                      ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
                                      ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        { }

        public override int Id
        {
            get { return 943; }
        }

        public override string No
        {
            get { return "943"; }
        }

        public override string Name
        {
            get { return "Aadhaar Stambh"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2020, 2, 1); }
        }

        public override bool FemaleAllowed
        {
            get { return false; }
        }

        public override int MinEntryAge
        {
            get { return 8; }
        }

        public override int MaxEntryAge
        {
            get { return 55; }
        }

        public override int MinTerm()
        {
            return 10;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 75000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return 300000;
        }

        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType
        {
            get { return ""; }
        }

        protected override string FabType
        {
            get { return ""; }
        }

        public override int PremiumRateType
        {
            get { return 843; }
        }

        /// <summary>
        /// Seven times the annual premium matches the 'Sum Assured on Death' multiple stated in the
        /// highlights text below.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium
        {
            get
            {
                return 7;
            }

        }

        /// <summary>
        /// The ppt argument is ignored, so every term offers the same five modes; the validator
        /// checks the chosen mode against this list.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.Plan843(policyDetail, calculationOn);
        }

        /// <summary>
        /// Sum assured from 75,000 to 150,000 inclusive must be a multiple of 5,000, and any other
        /// amount a multiple of 10,000. For example, 150,000 passes with step 5,000, but 155,000
        /// fails because 155,000 % 10,000 is 5,000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Sa >= 75000 && policyDetail.Sa <= 150000)
                return 5000;
            return 10000;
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
        /// A loan needs at least two full years of premiums paid; the calculation date plays no
        /// part.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 2;
        }

        /// <summary>
        /// Returns 0.9 when the policy is in force or fully paid-up and 0.8 for any other status,
        /// such as a paid-up or lapsed policy.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var rate = 0.0M;
            var status = policyDetail.Status(calculationOn);

            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                rate = 0.9M;
            }
            else
            {
                rate = 0.8M;
            }
            return rate;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = true, Inbuilt = false }
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // The null-coalescing assignment builds the validator only once per plan instance.
            get { return _validator ?? (_validator = new LicPlan943Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord(){ Field = Field.Holder, Required = true },
                new RequiredFieldRecord(){ Field = Field.Term, Required = true },
                new RequiredFieldRecord(){ Field = Field.Sa, Required = true },
                new RequiredFieldRecord(){ Field = Field.Loyalty, Required = true }
            };
        }

        private IList<string> _highlights;
        /// <summary>
        /// Premium paying term always equals the policy term, so the list holds either that one
        /// term or nothing. With age 55, term 20 gives 75, above 70, so the list is empty; term 15
        /// gives 70 and yields [15].
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var list = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                list.Add(term);
            }
            return list;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Auto Risk Cover - Risk Cover Continues even if premium is not paid for 6 months or 2 years depending on No of Premium Installments paid.",
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death', Loyalty Addition (if any). 'Sum Assured on Death' is higher of Basic Sum Assured or 7 times of annualized premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death. ",
                "Maturity Amount = Sum Assured + Loyalty Addition, if any.",
                "Loan Available.",
                "Accidental Death and Disability Benefit Rider Available."
            };
        }

        public override string HighlightsImage
        {
            get => "familystate.png";
        }

        /// <summary>
        /// The death flag is not used: loyalty applies once five policy years are completed,
        /// matching LaStartDate and LaApplicableAfterYears.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                return true;
            }
            return false;
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                return new List<LoyaltyBasedOnRecord>()
                {
                    new LoyaltyBasedOnRecord() { Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)" },
                    new LoyaltyBasedOnRecord() { Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)" }
                };
            }
        }

        /// <summary>
        /// Loyalty additions start five years after the date of commencement; keep this in step
        /// with LaApplicableAfterYears and LoyaltyAllowed.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(5);
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override MedicalType MedicalType
        {
            get
            {
                return MedicalType.Stambh;
            }
        }

        /// <summary>
        /// No survival benefit is paid during the term, so the amount is always zero.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return 0;
        }

        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            // Yearly, half-yearly and quarterly modes get a grace period of 30 days.
            // All other modes get 15 days.
            if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
            {

                return dueDate.AddDays(30);
            }
            else
            {
                return dueDate.AddDays(15);
            }
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Status.BimaDiamond(policyDetail, calculationOn);
        }

        /// <summary>
        /// Special surrender value is allowed from the second policy year; AllowGsv compares both
        /// premium years paid and years completed against this value.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Completed years since Doc plus one gives the running policy year. After 4 completed
            // years the year is 5, which is looked up in the table.
            int age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            // The second and third years use fixed factors, checked before the term test below.
            if (age == 2)
            {
                return 0.3M;
            }
            else if (age == 3)
            {
                return 0.35M;
            }
            else if (age == policyDetail.Term || age == (policyDetail.Term - 1))
            {
                return 0.9M;
            }
            else
            {
                // The table value is divided by 100 to turn it into a fraction, like the fixed
                // factors above.
                return SurrenderGsvService.Factor(GsvType, policyDetail.Term, age) / 100;
            }
        }

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allow = false;
            // A regular-premium policy needs two years of premiums paid and two completed years. A
            // single-premium policy (Ppt of 1) needs only the completed years.
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail) &&
                    policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    allow = true;
                }
            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    allow = true;
                }
            }
            return allow;
        }

        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Below a duration of 3, as measured by Helper.AgeHalfYear from Doc, no surrender
            // value factor is given. Otherwise the base plan's factor applies.
            if (Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < 3)
            {
                return 0.0M;
            }
            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        public override bool IsMaturityInstallmentsAvailable
        {
            get
            {
                return true;
            }
        }

        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            // The status decides which date the loyalty duration is measured to: the calculation
            // date for live or matured policies, or the first unpaid premium date for any other
            // status.
            var status = Status(policyDetail, calculationOn);
            int age = 0;
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    var Age = Helper.Age(false, policyDetail.Doc, calculationOn);
                    // For a death claim, the count moves up by one once the calculation date
                    // reaches the anniversary for the completed years, so the running year is
                    // counted.
                    if (death)
                    {
                        if (calculationOn >= policyDetail.Doc.AddYears(Age))
                        {
                            Age += 1;
                        }
                    }
                    age = Age;
                    break;
                default:
                    age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                    break;
            }
            // The duration is capped at the term before the rate lookup. For example, 12 years on
            // a 10-year term is looked up as 10.
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }

        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var value = PaidupValue(policyDetail, calculationOn, includeFractionYear);
            var factor = SurrenderValueFactor(policyDetail, calculationOn);
            var laAmount = LaAmount(policyDetail, calculationOn, false);
            // The factor is divided by 100, and the loyalty amount is added without the factor.
            // For example, paid-up value 100,000, factor 30 and loyalty 5,000 give 35,000.
            // Math.Round on a decimal rounds halves to the nearest even value.
            return (long)Math.Round((value * factor) / 100 + laAmount);
        }
    }
}
