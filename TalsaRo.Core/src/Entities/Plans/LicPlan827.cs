/*
 * Describes one endowment-style plan. It overrides the base plan's hooks with fixed limits: entry
 * age 8 to 55, term 10 to 20, sum assured 75,000 to 200,000 in steps of 5,000, and maturity by age
 * 70. Premium, rebate, tax, commission, maturity, back-dating and cash-flow figures are delegated
 * to shared helper classes. Loyalty addition is switched on after five completed years, and its
 * rate comes from an age that LaRate picks according to policy status. The companion validator
 * repeats these limits as named rules with user-facing messages; the only state the plan keeps is
 * that lazily created validator.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan827 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Cached validator, created on the first read of Validator and reused by that plan
        /// instance afterwards.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        public LicPlan827(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
              ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService,
            surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id
        {
            // The same number is returned as PremiumRateType below, so premium-rate lookups are
            // keyed by the plan number.
            get { return 827; }
        }

        public override string No
        {
            get
            {
                return "827";
            }
        }

        public override string Name
        {
            get { return "Jeevan Rakshak"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2014, 8, 19); }
        }

        public override int MinEntryAge
        {
            get { return 8; }
        }

        public override int MaxEntryAge
        {
            get { return 55; }
        }

        /// <summary>
        /// Read by Ppt and by the validator's term rule, so changing it moves both checks together.
        /// </summary>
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
            return 200000;
        }

        /// <summary>
        /// Caps entry age plus term: an entrant aged 55 can take at most a 15-year term, since 55 +
        /// 20 = 75 would exceed 70.
        /// </summary>
        public override int MaturityAge() { return 70; }

        protected override string BonusType { get { return ""; } }
        protected override string FabType { get { return ""; } }
        /// <summary>
        /// Multiplier of annualised premium used by the base class's risk-cover logic for the death
        /// cover floor.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium { get { return 10; } }
        public override int PremiumRateType
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// The ppt argument is ignored, so every term offers the same five premium modes; the
        /// validator also accepts Mode.All besides these.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.SaRebate.JeevanRakshak(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable
        {
            get { return "1"; }
        }

        protected override int GsvType { get { return 814; } }
        protected override int GsvBonusType { get { return 0; } }
        /// <summary>
        /// Loans open only once at least three full years of premium have been paid.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// Status is evaluated at calculationOn: in-force or fully paid-up policies lend 70% of the
        /// base amount, and every other status lends 60%.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loanFactor = 0.0m;
            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                loanFactor = 0.7m;
            }
            else
            {
                loanFactor = 0.6m;
            }
            return loanFactor;
        }

        /// <summary>
        /// The single rider, looked up by Constants.DabRiderId, is attached automatically but is
        /// not built into the base premium.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false }
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return _validator ?? (_validator = new LicPlan827Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        /// <summary>
        /// Holder, term, sum assured and loyalty basis must be given; premium paying term is not
        /// listed because Ppt derives it from the term.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{ Field=Field.Holder, Required=true},
                new RequiredFieldRecord{ Field=Field.Term, Required=true},
                new RequiredFieldRecord{ Field=Field.Sa, Required=true},
                new RequiredFieldRecord{ Field=Field.Loyalty, Required=true},
            };
        }

        /// <summary>
        /// Premium paying term always equals the term. The result is a one-element list when the
        /// term is at least MinTerm and age plus term stays within MaturityAge, otherwise it is
        /// empty; for example, age 52 with term 20 gives 72 &gt; 70, so the list is empty. MaxTerm
        /// is not checked here.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(term);
            }
            return ppts;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.JeevanRakshak(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Back-dating suggestions and month counts both use the lean-month variants of the shared
        /// helpers.
        /// </summary>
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
            return new List<string> {
                "One of the most popular plan which helps in fulfilling many long term and short term financial needs.",
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death', Loyalty Addition (if any). 'Sum Assured on Death' is higher of Basic Sum Assured or 10 times of annualized premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death. ",
                "Maturity Amount = Sum Assured + Loyalty Addition, if any.",
                "Loan Available.",
                "Accidental Death and Disability Benefit Rider Available.",
            };
        }

        public override string HighlightsImage
        {
            get { return "familystate.png"; }
        }

        /// <summary>
        /// Depends only on completed years at calculationOn: five or more allows loyalty addition,
        /// and the death flag makes no difference.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two loyalty bases are offered, yearly on sum assured and one-time on sum assured.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                return new List<LoyaltyBasedOnRecord>
                {
                    new LoyaltyBasedOnRecord{ Id =LoyaltyBasedOn.SaYly, Name="SA (Yly)" },
                    new LoyaltyBasedOnRecord{ Id =LoyaltyBasedOn.Sa, Name="SA (One Time)" } 
                };
            }
        }

        /// <summary>
        /// Loyalty addition starts five years after the date of commencement, matching
        /// LoyaltyAllowed and LaApplicableAfterYears.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(5);
        }

        /// <summary>
        /// Returns zero for every policy.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime EndDate
        {
            get { return new DateTime(2019, 10, 31); }
        }

        /// <summary>
        /// Picks the age passed to the loyalty-rate table. For in-force, fully paid-up,
        /// extended-claim-concession or matured policies, age is measured from risk start to
        /// calculationOn; on death it is raised by one when risk start plus that many years is not
        /// after calculationOn. Any other status measures age only up to policyDetail.Fup, so the
        /// rate stops at that date. The rate itself comes from LaRateHelper.RateCommon with
        /// LoyaltyService.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            int age;
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    {
                        var _age = Helper.Age(false, RiskStartDate(policyDetail), calculationOn);
                        if (death)
                        {
                            if (calculationOn >= RiskStartDate(policyDetail).AddYears(_age))
                            {
                                _age = _age + 1;
                            }
                        }
                        age = _age;
                        break;
                    }
                default:
                    {
                        age = Helper.Age(false, RiskStartDate(policyDetail), policyDetail.Fup);
                        break;
                    }
            }
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, age);
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
    }

    /// <summary>
    /// Rules are registered under string keys, and each carries a message and the field it reports
    /// against.
    /// </summary>
    public class LicPlan827Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan827Validator()
        {
            // Rejects a missing date of commencement or one left at DateTime.MinValue.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Compares against the start of the financial year that contains the plan start date,
            // so a date earlier in that year still passes.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
            // Fixed minimum of 8 on age last birthday, separate from the next rule, which reads
            // the plan's entry-age limits on x.Age.
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8), "Minimum Age must be >= 8 years last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 8 years completed and 55 near birthday", "HolederDob"));
            // Uses a literal 70 that matches MaturityAge; both must change together.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Term + x.Age <= 70), "Max Maturity Age must be 70 years (near birthday)", "Term"));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)), "Term must be between 10 and 20", "Term"));
            // Mirrors Ppt, which always sets the premium paying term equal to the term.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Ppt == x.Term), "PPT and Term must be same", "Ppt"));
            // The mode must be in the plan's list for the chosen premium paying term, or be
            // Mode.All.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == TalsaRo.Core.Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            // The bounds come from the plan overrides, but the numbers in the message are literals
            // and must be kept in step with MinSa and MaxSa by hand.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be between {0} and {1}", 75000, 200000), "Sa"));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new TalsaRo.Core.Entities.Specifications.Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }
    }
}
