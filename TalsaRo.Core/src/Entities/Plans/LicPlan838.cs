/*
 * Describes one endowment plan as a subclass of the shared plan base, and checks policies against
 * that plan's limits. The plan class supplies fixed limits: entry age 12 to 45, term 12 to 20,
 * maturity age at most 65, and a sum assured of at least 150000 in steps of 10000. Tax, rebates,
 * commission, back-dating, maturity breakup, early death and disability cash flows are handed to
 * shared helper classes. The validator reads most limits through the policy's Plan property, so
 * those checks follow the overrides here. The validator is built on first use and kept for later
 * calls.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    //Jeevan Pragati 
    public class LicPlan838 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Passes all eight services to the base unchanged. The plan's only state of its own is the
        /// cached validator and the highlights field.
        /// </summary>
        public LicPlan838(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService,
                  bonusService,
                  fabService,
                  surrenderService,
                  riderService,
                  loyaltyService,
                  surrenderGsvService,
                  surrenderGsvBonusService)
        {
        }

        #region Identity & Metas
        public override int Id { get { return 838; } }
        public override string No { get { return "838"; } }
        public override string Name { get { return "Jeevan Pragati"; } }
        /// <summary>
        /// The validator does not compare Doc with this date directly. It compares Doc with
        /// StartDate.FinancialYearStartDate().
        /// </summary>
        public override DateTime StartDate { get { return new DateTime(2016, 2, 3); } }
        public override int MinEntryAge { get { return 12; } }
        public override int MaxEntryAge { get { return 45; } }
        public override int MinTerm() { return 12; }
        /// <summary>
        /// MaxTerm, MinSa and MaxSa ignore the policy argument, so every policy gets the same
        /// limits.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail) { return 20; }
        public override int MinSa(PolicyDetail policyDetail) { return 150000; }
        public override int MaxSa(PolicyDetail policyDetail) { return int.MaxValue; }
        public override int MaturityAge() { return 65; }
        protected override string BonusType { get { return "838"; } }
        protected override string FabType { get { return "ENP"; } }
        public override int PremiumRateType { get { return Id; } }
        protected override int RiskCoverTimesOfAnnualPremium { get { return 10; } }
        public override IList<Mode> Mode(int ppt)
        {
            // Returns the same modes whatever ppt is passed. The list is built anew on each call,
            // so callers may change it without affecting later results.
            return new List<Core.Mode>() {
                Core.Mode.Yly,
                Core.Mode.Hly,
                Core.Mode.Qly,
                Core.Mode.MlyECS,
                Core.Mode.SSS
            };
        }
        #endregion

        #region Service Tax
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }
        #endregion

        #region Modal Rebate
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }
        #endregion

        #region SA Rebate
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.Plan838(policyDetail, calculationOn);
        }
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }
        #endregion

        #region Loan
        protected override string SurrenderTable { get { return "1"; } }
        protected override int GsvType { get { return 814; } }
        protected override int GsvBonusType { get { return 814; } }
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs three or more full premium years. For example, two years paid gives
            // false, so LoanFactor is not reached for that policy.
            return policyDetail.PremiumPaidInYears >= 3;
        }
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Any status not named below keeps the factor at 0. This yields no loan value even
            // when LoanAllowed is true.
            decimal factor = 0;
            var status = policyDetail.Status(calculationOn);

            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                factor = 0.9m;
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                factor = 0.5m;
            }

            return factor;
        }
        #endregion

        #region Rider
        protected override IList<RiderApplicable> GetRiders()
        {
            // The DAB rider is marked to be added automatically, while the CIN rider is offered
            // without being added. Both are looked up through RiderService on every call.
            return new List<RiderApplicable>
                {
                    new RiderApplicable{Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                    new RiderApplicable{Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false}
                };
        }
        #endregion

        #region Validation
        EntityValidatorBase<PolicyDetail> _validator;
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                // The first read creates the validator and stores it, so later reads reuse that
                // one instance.
                return _validator ?? (_validator = new LicPlan838Validator());
            }
        }
        #endregion 

        #region Maturity Breakup
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }
        #endregion 

        #region Required Fields
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{Field = Field.Holder, Required = true},
                new RequiredFieldRecord{Field = Field.Term, Required = true},
                new RequiredFieldRecord{Field = Field.Mode, Required = true},
                new RequiredFieldRecord{Field = Field.Sa, Required = true}
            };
        }
        #endregion 

        #region Ppt
        /// <summary>
        /// The only premium term offered equals the policy term, and it is offered only when the
        /// term is at least MinTerm and age plus term stays within MaturityAge. For example, age 40
        /// with term 20 gives 60, which is 65 or less, so the result is [20]. Age 50 with term 20
        /// gives 70, so the list is empty. The accumulation term and the survival benefit option do
        /// not affect the result.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();

            if (MinTerm() <= term && age + term <= MaturityAge()) ppts.Add(term);

            return ppts;
        }
        #endregion 

        #region Commission
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2575(policyDetail, calculationOn);
        }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }
        #endregion 

        #region Back Date
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }
        #endregion 

        #region Highlights
        IList<string> _highlights;
        protected override IList<string> GetHighlights()
        {
            // Returns a new empty list each call.
            return new List<string>();
        }
        public override string HighlightsImage
        {
            get
            {
                return "familystate.png";
            }
        }
        #endregion 

        #region Early Death
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Adds one to the result of Helper.Age, measured from Doc to calculationOn, so the
            // result counts the current year rather than completed years. For example, a result of
            // 7 becomes 8, which falls in the 6 to 10 band and gives 1.25. Any value outside 1 to
            // 15, including values below 1, falls through to 2.00.
            var age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;

            if (age >= 1 && age <= 5) return 1m;
            else if (age >= 6 && age <= 10) return 1.25m;
            else if (age >= 11 && age <= 15) return 1.50m;
            else return 2.00m;
        }
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            // For example, a sum assured of 200000 gives 250000.
            return policyDetail.Sa * 1.25m;
        }
        #endregion 

        #region Permanent Disability
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
        #endregion
		
		#region End Date
        public override DateTime EndDate { get { return new DateTime(2020, 1, 15); } }
        #endregion 
    }

    /// <summary>
    /// Holds a named rule for each plan limit. Each rule pairs a predicate on the policy with a
    /// message and the field the message belongs to.
    /// </summary>
    public class LicPlan838Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Most limits are read through x.Plan, so they track the plan overrides. The maturity rule
        /// instead uses 65 directly rather than MaturityAge(). The PPT rule requires Ppt to equal
        /// Term, which matches the single option built by Ppt. The mode rule also accepts Mode.All
        /// even though that value is not in the plan's mode list. The SA range message names only
        /// the minimum, because the maximum is int.MaxValue. For the multiple rule, a sum assured
        /// of 155000 leaves 5000 when divided by 10000, so it fails, while 160000 passes.
        /// </summary>
        public LicPlan838Validator()
        {
            //Not Null and Empty Doc
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            //Doc must be greater than start date of the plan
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate())), "Doc must be greater than Plan Applicable Date", "Plan"));
            //Age must be >= 12 years last birthday
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 12)), "Minimum Age must be >= 12 years last birthday", "HolederDob"));
            //Age must be between 12 years completed and 45 near birthday
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge)), "Age must be between 12 years completed and 45 near birthday", "HolederDob"));
            //Max Maturity age must be 65
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Term + x.Age <= 65)), "Max Maturity Age must be 65 years (near birthday)", "Term"));
            //Term must be in between 12 and 20
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x))), "Term must be between 12 and 20", "Term"));
            //PPT must be within valid range
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Ppt == x.Term)), "PPT and Term must be same", "Ppt"));
            //Mode must be within valid range
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Core.Mode.All)), "Selected Mode not allowed under this plan", "Mode"));
            //SA must be within valid range
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x))), string.Format("Sum Assured should be >= {0}", 150000), "Sa"));
            //SA must be multiple of 10,000
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>((new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0)), string.Format("Sa must be multiple of {0}", 10000), "Sa"));
        }
    }
}
