/*
 * Defines one endowment plan's fixed limits and rules, plus the validator that checks a
 * PolicyDetail against them. The plan class overrides base-class members with constants for age,
 * term, sum assured, modes and table keys. It passes rebates, tax, commission, back-dating,
 * status, early-death and disability cash flows to shared helper classes. Its own logic covers the
 * premium paying term (term minus three), loan eligibility and factor, rider-based risk cover,
 * grace periods and guaranteed surrender value eligibility and factor. The validator reads most
 * limits back through x.Plan, hard-codes the age 18 and maturity 65 checks, and adds a minimum
 * maturity installment rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// A concrete plan on top of LicPlanNew; nearly every member returns a constant or one helper
    /// call, so base-class calculations pick up this plan's values through these overrides.
    /// </summary>
    public class LicPlan933 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Filled on the first read of Validator and reused after that, so each plan instance
        /// builds at most one validator.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        /// <summary>
        /// Takes no plan-specific state; every service goes unchanged to the base class, which
        /// exposes them to the overrides below (for example RiderService and SurrenderGsvService).
        /// </summary>
        public LicPlan933(
            IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService, 
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(
                basicPremiumService,
                bonusService,
                fabService,
                surrenderService,
                riderService,
                loyaltyService,
                surrenderGsvService,
                surrenderGsvBonusService)
        {
        }

        public override int Id
        {
            get { return 933; }
        }

        public override string No
        {
            get { return "933"; }
        }

        public override string Name
        {
            get { return "Jeevan Lakshya"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2020, 2, 1); }
        }

        public override int MinEntryAge
        {
            get { return 18; }
        }

        public override int MaxEntryAge
        {
            get { return 50; }
        }

        /// <summary>
        /// Together with MaxTerm this gives a term range of 13 to 25 years, the same range the
        /// validator's TermWithinValidRange rule checks.
        /// </summary>
        public override int MinTerm()
        {
            return 13;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 1_00_000;
        }

        /// <summary>
        /// With int.MaxValue as the ceiling, only MinSa and the 10,000 multiple limit the sum
        /// assured in practice.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Ppt reads this to reject terms that would end past age 65; the validator's
        /// MaturityUptoAge rule checks the same 65 as a literal.
        /// </summary>
        public override int MaturityAge()
        {
            return 65;
        }

        protected override string BonusType
        {
            get { return "933"; }
        }

        protected override string FabType
        {
            get { return "ENP"; }
        }

        public override int PremiumRateType
        {
            get { return 833; }
        }

        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 7; }
        }

        /// <summary>
        /// The ppt argument is ignored, so every paying term offers the same five modes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.SaRebate.NewEndowment(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }

        protected override string SurrenderTable
        {
            get { return "1"; }
        }

        protected override int GsvType
        {
            get { return 814; }
        }

        protected override int GsvBonusType
        {
            get { return 814; }
        }

        /// <summary>
        /// Only the count of premium years paid matters here; the date and policy status are not
        /// consulted.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 2;
        }

        /// <summary>
        /// Starts at zero, so any status outside the two groups below (for example Lapsed) yields a
        /// factor of 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loanFactor = 0.0m;
            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
                loanFactor = 0.9m;
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
                loanFactor = 0.8m;
            return loanFactor;
        }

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
                    Rider = RiderService.FindRiderById(Constants.AccidentRiderId),
                    AutoAdd = false,
                    Inbuilt = false,
                },
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt = false,
                },
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.CinRiderId),
                    AutoAdd = false,
                    Inbuilt = false,
                },
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // The ?? assignment creates the validator on the first call and returns the stored
            // instance on later calls.
            get { return _validator ?? (_validator = new LicPlan933Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord()
                {
                    Field = Field.Holder,
                    Required = true
                },

                new RequiredFieldRecord()
                {
                    Field = Field.Term,
                    Required = true
                },

                new RequiredFieldRecord()
                {
                    Field = Field.Mode,
                    Required = true
                },

                new RequiredFieldRecord()
                {
                    Field = Field.Sa,
                    Required = true
                },
            };
        }

        /// <summary>
        /// Yields at most one paying term, always term minus three, and an empty list when the term
        /// is too short or maturity would pass age 65; accumulationTerm and survivalBenefitOption
        /// are not used.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();

            // Example: age 30 and term 20 give 50 at maturity, within 65, so the list holds 17;
            // age 50 and term 20 give 70, so the list is empty.
            if (MinTerm() <= term && age + term <= MaturityAge())
                ppts.Add(term - 3);

            return ppts;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2575(policyDetail, calculationOn);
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
                "Limited Payment Endowment Plan which helps in fulfilling many long term and short term financial needs.",
                "Premium to be paid for the 3 years less than policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of \'Sum Assured on Death\', Vested Bonus and Final Additional Bonus (if any). \'Sum Assured On Death\' includes, 10% of the Basic Sum Assured payable every year till the policy anniversary prior to maturity + 110% of Basic Sum Assured payable on due date of maturity.",
                "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus, if any.",
                "Loan Available after premium payment of 2 full years.",
                "Surrender Available after premium payment of 2 full years.",
            };
        }

        public override string HighlightsImage
        {
            get { return "familystate.png"; }
        }

        /// <summary>
        /// Cover here comes only from the attached riders; the base sum assured is not added in
        /// this override.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = 0L;

            // Outside the window from Doc up to, but excluding, PolicyExpiryDate there is no cover
            // at all, whatever the status.
            if (calculationOn < policyDetail.Doc || calculationOn >= PolicyExpiryDate(policyDetail))
                return 0L;

            // Uses this plan's Status override, which goes through Helpers.Status.Common914.
            var status = Status(policyDetail, calculationOn);
            
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
                riskCover = 0;
            else
            {
                riskCover = 0;

                // Each rider counts only during its own term, measured in whole years from Doc, so
                // a rider with a shorter term stops adding cover before the policy expires.
                foreach (var rider in policyDetail.Riders)
                {
                    if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, rider.Term))
                        riskCover += rider.Rider.RiskCover(policyDetail, rider.Member, calculationOn);
                }
            }

            return riskCover;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.EarlyDeath.JeevanLakshya(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            // Yearly, half-yearly and quarterly modes get 30 days, and every other mode gets 15
            // days.
            if (mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly)
                return dueDate.AddDays(30);
            else
                return dueDate.AddDays(15);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Status.Common914(policyDetail, calculationOn);
        }

        /// <summary>
        /// AllowGsv compares both premium years paid and policy years completed against this value.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }

        /// <summary>
        /// Uses hard-coded factors for the early years and the last two years, and looks up the
        /// table only for the years in between.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Adds one to the Helper.Age result so the factor used is the one for the following
            // policy year.
            var age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1; //Since we need to calculate it next year
            // Example: a Helper.Age result of 1 gives age 2 and a factor of 0.3; a result of 2
            // gives 0.35.
            if (age == 2)
                return 0.3m;
            else if (age == 3)
                return 0.35m;
            else if (age == policyDetail.Term || age == policyDetail.Term - 1)
                return 0.9m;
            else
                return SurrenderGsvService.Factor(GsvType, policyDetail.Term, age) / 100;
        }

        /// <summary>
        /// Eligibility needs two years by both measures when premiums are paid over several years,
        /// and only two elapsed years when there is a single paying year.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allowed = false;

            // When Ppt is 1 or less, there is no count of paid premium years to check, so the else
            // branch tests elapsed years alone.
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail) &&
                    policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                    allowed = true;
            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                    allowed = true;
            }

            return allowed;
        }

        /// <summary>
        /// Returns zero when Doc.AgeHalfYear(calculationOn) is below 3; from 3 onward the base
        /// class's factor applies unchanged.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Doc.AgeHalfYear(calculationOn) < 3)
                return decimal.Zero;

            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        public override bool IsMaturityInstallmentsAvailable
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Each AddValidation call registers a named rule pairing a predicate with a message and the
    /// field the message is shown against; the rules follow the plan's own limits.
    /// </summary>
    public class LicPlan933Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan933Validator()
        {
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                    "Empty Doc", "Doc"));

            // Compares against the start of the financial year holding the plan's StartDate, so a
            // Doc earlier than StartDate but within that financial year still passes.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()),
                    "Doc must be greater than Plan Applicable Date", "Plan"));

            // Checks AgeLastBirthday against a literal 18, while the next rule checks Age against
            // the plan's MinEntryAge and MaxEntryAge.
            AddValidation("AgeMoreThan12LB",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18)
                    , "Minimum Age must be >= 18 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge)
                    , "Age must be between 18 years completed and 50 near birthday", "HolederDob"));

            // Example: Age 45 with Term 20 gives 65 and passes; Age 46 with the same term fails.
            AddValidation("MaturityUptoAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 65)
                    , "Max Maturity Age must be 65 years (near birthday)", "Term"));

            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x))
                    , "Term must be between 13 and 25", "Term"));

            // Has to agree with Ppt, which only ever offers term minus three; for a term of 25 the
            // only valid Ppt is 22.
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term - 3),
                    "PPT must be 3 years less than Term", "Ppt"));

            // A policy whose mode is Mode.All passes even though All is not in the plan's mode
            // list.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 ||
                                                    x.Mode == Mode.All)
                    , "Selected Mode not allowed under this plan", "Mode"));

            // The message shows the amount as a literal in the interpolated string, so it does not
            // follow changes to MinSa.
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    $"Sum Assured should be >= {100000}", "Sa"));

            // Example: 1,50,000 divides evenly by 10,000 and passes; 1,55,000 leaves 5,000 and
            // fails.
            AddValidation("SAMultipleOf",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                    $"Sa must be multiple of {10000}", "Sa"));

            AddValidation("MinInstallmentAmount",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)),
                    "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", "Sa"));

        }

        /// <summary>
        /// Defaults to valid and only fails when a multi-installment maturity pays too little per
        /// installment for its installment mode.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var flag = true;

            // With a single installment (Installment of 1 or less) the maturity is paid at once
            // and no minimum applies.
            if (policyDetail.Installment > 1)
            {
                // Works out the per-installment amount at the maturity date using the plan's
                // SurvivalAmountAsPerInstallment.
                var minInstallmentAmount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail,
                    policyDetail.MaturityDate);

                // Example: yearly installments of 40,000 fall below 50,000 and fail; a mode not
                // listed in this chain always passes.
                if (policyDetail.InstallmentMode == Mode.Yly && minInstallmentAmount < 50000)
                    flag = false;

                else if (policyDetail.InstallmentMode == Mode.Hly && minInstallmentAmount < 25000)
                    flag = false;

                else if (policyDetail.InstallmentMode == Mode.Qly && minInstallmentAmount < 15000)
                    flag = false;

                else if (policyDetail.InstallmentMode == Mode.Mly && minInstallmentAmount < 5000)
                    flag = false;
            }

            return flag;
        }
    }
}
