/*
 * Defines a female-only endowment plan by overriding the base plan's hooks with fixed limits:
 * entry age 8 to 55, term 10 to 20, sum assured 75,000 to 300,000 and maturity by age 70. Premium
 * tax, rebates, commission, back-dating, early death, disability and status are delegated to
 * shared helpers. The services passed to the constructor go to the base class, which calls these
 * overrides, and some overrides feed each other: surrender value combines paid-up value, the
 * surrender factor and the loyalty addition. A companion validator checks a PolicyDetail against
 * the same limits, and the plan creates it lazily on first access.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan944 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Cached validator instance, created on the first read of Validator and reused after that.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        public LicPlan944(IBasicPremiumService basicPremiumService, IBonusService bonusService,
            IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService,
                surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 944;
        public override string No => "944";
        public override string Name => "Aadhaar Shila";
        public override DateTime StartDate => new DateTime(2020, 2, 1);
        public override bool MaleAllowed => false;
        public override int MinEntryAge => 8;
        public override int MaxEntryAge => 55;
        public override int MinTerm() => 10;
        public override int MaxTerm(PolicyDetail policyDetail) => 20;
        public override int MinSa(PolicyDetail policyDetail) => 75000;
        public override int MaxSa(PolicyDetail policyDetail) => 300000;
        public override int MaturityAge() => 70;
        protected override string BonusType => "";
        protected override string FabType => "";
        public override int PremiumRateType => 844;
        protected override int RiskCoverTimesOfAnnualPremium => 7;

        /// <summary>
        /// The ppt argument is ignored, so every term gets the same five modes. A new list is built
        /// on each call, and the validator looks up the policy's mode in it with IndexOf.
        /// </summary>
        public override IList<TalsaRo.Core.Mode> Mode(int ppt)
        {
            return new List<TalsaRo.Core.Mode>
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly,
                TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.MlyECS,
                TalsaRo.Core.Mode.SSS
            };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => 
            Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) =>
            TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) =>
            SaRebate.Plan843(policyDetail, calculationOn);

        /// <summary>
        /// A sum assured from 75,000 to 150,000 must step by 5,000, and anything else by 10,000.
        /// For example, 100,000 gives 5,000 and 160,000 gives 10,000. Values below 75,000 also get
        /// 10,000, but MinSa rejects them anyway.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Sa >= 75000 && policyDetail.Sa <= 150000) return 5000;
            return 10000;
        }

        protected override string SurrenderTable => "1";
        protected override int GsvType => 814;
        protected override int GsvBonusType => 0;

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan is offered only once at least two years of premiums have been paid.
            return policyDetail.PremiumPaidInYears >= 2;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal value = default(decimal);
            var status = policyDetail.Status(calculationOn);
            // A policy that is in force or fully paid-up lends 90% of the loan base, and every
            // other status returned for calculationOn lends 80%.
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
                value = 0.9m;
            else
                value = 0.8m;
            return value;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // Offers the accident rider alone, looked up by its constant id, added automatically
            // and not built in.
            return new List<RiderApplicable>
            {
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = true, Inbuilt=false}
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan944Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) =>
            TalsaRo.Core.Helpers.MaturityBreakup.GaPlan(this, policyDetail);

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.Term, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true},
                new RequiredFieldRecord {Field = Field.Loyalty, Required = true}
            };
        }

        /// <summary>
        /// Premiums are paid for the whole term, so the list holds either the term itself or
        /// nothing. For example, age 50 with term 20 reaches 70 and yields [20], while age 51 with
        /// term 20 yields an empty list. MaxTerm is not checked here.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var list = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge()) // 70
                list.Add(term);
            return list;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => 
            TalsaRo.Core.Helpers.Commission.Rate2575(policyDetail, calculationOn);
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) =>
            TalsaRo.Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);

        public override DateTime SuggestBackDate(PolicyDetail policyDetail) =>
            TalsaRo.Core.Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) =>
            TalsaRo.Core.Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Auto Risk Cover - Risk Cover Continues even if premium is not paid for 6 months or 2 years depending on No of Premium Installments paid.",
                "10% Extra Risk Cover",
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death', Loyalty Addition (if any). " +
                    "'Sum Assured on Death' is higher of 110% of Basic Sum Assured or 7 times of annualized premium. " +
                    "The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death. ",
                "Maturity Amount = Sum Assured + Loyalty Addition, if any.",
                "Loan Available.",
                "Accidental Death Benefit Rider Available.",
            };
        }

        public override string HighlightsImage => "familystate.png";
        /// <summary>
        /// The loyalty addition is granted only after five completed policy years, whether or not
        /// the claim is a death claim.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
                return true;
            return false;
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
        {
            new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)"},
            new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)"},
        };

        /// <summary>
        /// Starts the loyalty addition five years after Doc, matching LaApplicableAfterYears.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail) => policyDetail.Doc.AddYears(5);

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn) =>
            TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        /// <summary>
        /// Death cover is 110% of the basic sum assured, as stated in the highlights.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn) => 1.1m;

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) =>
            TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);

        public override MedicalType MedicalType => MedicalType.Shila;

        protected override decimal SucAmount(PolicyDetail policyDetail) => decimal.Zero;

        /// <summary>
        /// Yearly, half-yearly and quarterly modes extend by 30 days. Every
        /// other allowed mode, such as monthly ECS and SSS, gets 15 days.
        /// </summary>
        public override DateTime DueDateAfterGrace(DateTime dueDate, TalsaRo.Core.Mode mode)
        {
            // For example, a quarterly premium due on 1 March gets until 31 March, while a monthly
            // ECS premium due on the same day gets until 16 March.
            if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
                return dueDate.AddDays(30);
            else
                return dueDate.AddDays(15);
        }

        /// <summary>
        /// LaRate below depends on this status to choose which date its age is measured to.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn) =>
            TalsaRo.Core.Helpers.Status.BimaDiamond(policyDetail, calculationOn);
        /// <summary>
        /// Used by AllowGsv as the minimum for both premium years paid and completed years.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => 2;

        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Adds one to the value Helper.Age gives from Doc to calculationOn, and uses the
            // result as the policy year for the checks below.
            var age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            // The fixed factors take priority over the table. Years 2 and 3 cannot clash with the
            // last two years, because the validator keeps the term at 10 or more.
            if (age == 2)
            {
                return 0.3m;
            }
            else if (age == 3)
            {
                return 0.35m;
            }
            else if (age == policyDetail.Term || age == policyDetail.Term - 1)
            {
                // For example, with term 20, years 19 and 20 both return 0.90.
                return 0.90m;
            }

            // The table holds percentages for GsvType, term and year, so the result is divided by
            // 100 to give a fraction.
            return (SurrenderGsvService.Factor(GsvType, policyDetail.Term, age) / 100m);
        }

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allow = false;
            // Regular-premium policies need two premium years paid and two completed years. The
            // single-premium branch below checks completed years only.
            if (policyDetail.Ppt > 1)
            {
                if (
                    (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail)) &&
                    policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail)
                    )
                    allow = true;

            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                    allow = true;
            }
            return allow;
        }

        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Before Helper.AgeHalfYear reaches 3, the factor is zero, which leaves SsvCalculation
            // with the loyalty addition alone.
            if (Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < 3)
                return decimal.Zero;
            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        public override bool IsMaturityInstallmentsAvailable => true;

        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            int age = 0;
            // For these statuses the rate is read at the age measured to calculationOn. Any other
            // status freezes it at the age measured to Fup.
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup ||
                status == PolicyStatus.ExtendedClaimConcession || status == PolicyStatus.Matured)
            {
                var ageTd = Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                {
                    // For death claims, the age moves up by one once calculationOn falls on or
                    // after the Doc anniversary for that age.
                    if (calculationOn >= policyDetail.Doc.AddYears(ageTd))
                        ageTd++;
                }
                age = ageTd;
            }
            else
            {
                age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            }
            // The age is capped at the term. For example, term 15 with an age of 17 looks up the
            // rate for 15.
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail) => 5;
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // Loyalty is taken with death set to false, so any death-only adjustment in LaRate
            // does not apply to surrender.
            var paidup = PaidupValue(policyDetail, calculationOn, includeFractionYear);
            var svFactor = SurrenderValueFactor(policyDetail, calculationOn);
            var loyalty = LaAmount(policyDetail, calculationOn, false);

            // The factor is a percentage, hence the division by 100. For example, a paid-up value
            // of 100,000 at factor 40 plus 5,000 loyalty gives 45,000. Math.Round on decimal
            // rounds midpoints to even before the cast to long.
            return (long)Math.Round(paidup * svFactor / 100m + loyalty);
        }
    }

    public class LicPlan944Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Each rule pairs a key with a predicate on PolicyDetail, an error message and the field
        /// the message belongs to.
        /// </summary>
        public LicPlan944Validator()
        {
            // Rejects a Doc equal to DateTime.MinValue.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                            "Empty Doc", "Doc"));

            // The earliest allowed Doc is the date Helper.FinancialYearStartDate returns for the
            // plan's StartDate.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                            "Doc must be greater than Plan Applicable Date", "Plan"));

            // Only holders whose gender is Female pass, which matches MaleAllowed being false.
            AddValidation("GemderMustBeMale", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Holder.Gender == Gender.Female),
                            $"Plan Allowed to Female Only", "HolederDob"));
            // This checks AgeLastBirthday, while the next rule checks Age against the entry
            // limits, so both age measures are tested.
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8),
                            "Minimum Age must be >= 8 years last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge
                                    && x.Age <= x.Plan.MaxEntryAge),
                            "Age must be between 8 years completed and 55 near birthday", "HolederDob"));
            // The same bound of 70 as MaturityAge, written as a literal. For example, age 55
            // allows a term of at most 15.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                            "Max Maturity Age must be 70 years (near birthday)", "Term"));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm()
                                    && x.Term <= x.Plan.MaxTerm(x)),
                            $"Term must be between 10 and 20", "Term"));
            // Premiums must run for the full term, which is consistent with the single-value list
            // from Ppt.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                            $"PPT and Term must be same", "Ppt"));
            // Mode.All passes even though it is not in the plan's mode list.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                            "Selected Mode not allowed under this plan", "Mode"));
            // The message gives the limits as literals, while the check reads MinSa and MaxSa from
            // the plan.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                            $"Sum Assured should be between {75000} and {300000}", "Sa"));
            // For example, 95,000 % 5,000 is 0 and passes, while 155,000 % 10,000 leaves 5,000 and
            // fails.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                            "Sa must be multiple of 5,000 between 75,000 and 1,50,00 & multiple of 10,000 above 1,50,000", "Sa"));

            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)),
                            "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", "Sa"));
        }

        /// <summary>
        /// Checked only when maturity is paid in more than one installment. The per-installment
        /// amount at the maturity date must meet the minimum for InstallmentMode, and any mode
        /// other than these four passes.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var valid = true;
            if (policyDetail.Installment > 1)
            {
                // The amount comes from the plan's SurvivalAmountAsPerInstallment at MaturityDate.
                // For example, a half-yearly installment of 20,000 fails against the 25,000
                // minimum.
                var amount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly)
                {
                    if (amount < 50000)
                        valid = false;
                }
                if(policyDetail.InstallmentMode == Mode.Hly)
                {
                    if (amount < 25000)
                        valid = false;
                }
                if (policyDetail.InstallmentMode == Mode.Qly)
                {
                    if (amount < 15000)
                        valid = false;
                }
                if (policyDetail.InstallmentMode == Mode.Mly)
                {
                    if (amount < 5000)
                        valid = false;
                }
            }
            return valid;
        }
    }
}
