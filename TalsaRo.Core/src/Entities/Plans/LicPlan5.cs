/*
 * Sets the fixed limits and choices of a whole-life plan with limited premium payment on top of
 * the LicPlan base. Allowed terms come from Helpers.Term.WholeLife5, and allowed paying terms
 * depend on entry age. Every Ppt gets the same six periodic modes. LicPlan5Validator checks a
 * PolicyDetail against these values through its Plan. Rebates, status, commission, maturity
 * breakup, disability cash flow and backdating are handed to shared helpers.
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
    public class LicPlan5 : LicPlan, IWholelife
    {
        public LicPlan5(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 5;
        public override string No => "5";
        public override string Name => "Wholelife Ltd Payment With Profit";
        //The Date on which this insurance plan is valid.
        public override DateTime StartDate => new DateTime(1956, 09, 01);

        public override int MinEntryAge
        {
            get { return 12; }
        }

        public override int MaxEntryAge
        {
            get { return 60; }
        }

        protected override string BonusType => "WLP";

        protected override string FabType => "ENP";

        public override int PremiumRateType => Id;

        /// <summary>
        /// The same six periodic modes are returned whatever the ppt, and Single is not among them.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.Mly, Core.Mode.MlyECS, Core.Mode.SSS };
        }
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return 0;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.ModeRebate.Common(policyDetail, calculationOn);

        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.SaRebate.Common(policyDetail, calculationOn);
        }

        public override int MinTerm()
        {
            return 20;
        }

        /// <summary>
        /// 88 matches MaturityAge 100 minus the minimum entry age of 12, which is the longest term
        /// the youngest entrant can reach.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 88;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 100;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }
        /// <summary>
        /// Terms are not built here but taken from WholeLife5 with the holder's age and the
        /// entry-age limits. The validator's TermWithinValidRange rule accepts only terms in the
        /// returned list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            return Core.Helpers.Term.WholeLife5(policyDetail.Age, MinEntryAge, MaxEntryAge);
        }
        /// <summary>
        /// Tries paying terms 5 to 55 and keeps those where age plus term is at most 70. Example:
        /// age 30 gives 5 to 40, age 60 gives 5 to 10, age 15 gives all of 5 to 55, and age 66 or
        /// above gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            IList<int> ppts = new List<int>();
            for (int i = 5; i <= 55; i++)
            {
                if ((i + age) <= 70)
                    ppts.Add(i);
            }
            return ppts;
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Status.Common(policyDetail, calculationOn);
        }
           

        protected override string SurrenderTable
        {
            get { return "2"; }
        }

        /// <summary>
        /// A loan needs three completed policy years at calculationOn, whatever the paying term.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// Only the rider found by DabRiderId is offered; it is added automatically and is not
        /// inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable> { new RiderApplicable { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false } };
        }
        
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan5Validator();

      

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
                   {
                       new RequiredFieldRecord(){Field = Field.Holder, Required = true },
                       new RequiredFieldRecord(){Field = Field.Term, Required = true },
                       new RequiredFieldRecord(){Field = Field.Ppt, Required = true},
                       new RequiredFieldRecord(){Field = Field.Mode, Required = true},
                       new RequiredFieldRecord(){Field = Field.Sa, Required = true},
                   };
        }

        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2013, 12, 31);
            }
        }

        public override string HighlightsImage
        {
            get { return "familystate.png"; }
        }


        /// <summary>
        /// A new list of fixed display strings is built on each call, so editing the wording has no
        /// effect on any calculation in this class.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
                   {
                       "Low Premium, but provides high risk cover & financial security to the family.",
                       "Bonus declared is substantially high.",
                       "Risk is covered throughout the life of the policy holder.",
                       "Maturity Amount is payable on completion of 80 yrs or completion of 40 yrs from the Date of commencement, whichever is later.",
                       "Limited payment option helps a person to restrict premium to his productive years and earning.",
                       "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus."
                   };
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return Core.Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return Core.Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
    }

    /// <summary>
    /// Registers named rules that read limits back through x.Plan, so Plan must be set. Unlike plan
    /// 48's validator, it has no separate age-last-birthday rule.
    /// </summary>
    public class LicPlan5Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan5Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Doc"));
            // Age must be within MinEntryAge and MaxEntryAge, which are 12 and 60 for this plan.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), string.Format("Age must be between {0} and {1}", 12, 60), "HolederDob"));
          
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be between (80 - AgeAtEntry) and (100 - AgeAtEntry)", "Term"));

            // Two Ppt rules apply: a flat range of 5 to 55 here, then membership in the age-bound
            // list. Example: Ppt 45 at age 30 passes this rule but fails the next, since 30 + 45
            // exceeds 70.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt >= 5 && x.Ppt <= 55), "PPT must be between 5 and 55", "Ppt"));
            AddValidation("PptUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt ) >= 0), "PPT must be <= (70 - Age at entry)", "Ppt"));
            
            // Mode.All passes, and any other mode must be one of the six periodic modes.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Core.Mode.All), "Selected Mode not allowed under this plan", "Mode"));


            // The comparison is inclusive, so Sa of exactly 50000 passes. The upper bound is
            // int.MaxValue.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be more than {0}", 50000), "Sa"));
            // Example: 55000 passes, while 57500 fails because 57500 % 5000 = 2500.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}",5000), "Sa"));
        }
    }
}
