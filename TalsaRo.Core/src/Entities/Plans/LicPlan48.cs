/*
 * Sets this plan's fixed limits and choices on top of the LicPlan base, with most rules splitting
 * on premium paying term: a Ppt of 1 means single premium and any other value means regular
 * premium. Term lists the allowed terms from entry age and maturity age. Ppt lists the allowed
 * paying terms for a given term, and Mode lists the allowed modes for a given Ppt, so each choice
 * narrows the next. LicPlan48Validator checks a PolicyDetail against these same lists through its
 * Plan, so changing a limit here also changes validation. Rebates, commission, maturity breakup,
 * disability cash flow and backdating are handed to shared helpers.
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
    public class LicPlan48 : LicPlan, IEndowment
    {
        public LicPlan48(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 48;
        public override string No => "48";
        public override string Name => "Limited Payment Endowment";
        //The Date on which this insurance plan is valid.
        public override DateTime StartDate => new DateTime(1956, 09, 01);

        public override int MinEntryAge
        {
            get { return 12; }
        }

        public override int MaxEntryAge
        {
            get { return 65; }
        }

        public override int MinTerm() { return 5; }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 50;
        }

        /// <summary>
        /// This is the floor the validator's SAWithinRange rule compares Sa against: 30000 when Ppt
        /// is 1, otherwise 50000.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            //1 : single, other values not considered
            return policyDetail.Ppt == 1 ? 30000 : 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType => "048";

        protected override string FabType => "ENP";

        public override int PremiumRateType => Id;

        /// <summary>
        /// Single premium allows only the Single mode, and every other Ppt gets the six periodic
        /// modes. The validator additionally accepts Mode.All whatever this list holds.
        /// </summary>
        public override IList<Core.Mode> Mode(int ppt)
        {
            //1 : single, other values not considered
            if (ppt == 1)
                return new List<Core.Mode> { Core.Mode.Single };
            return new List<Core.Mode> { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.Mly, Core.Mode.MlyECS, Core.Mode.SSS };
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


        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable
        {
            get { return "1"; }
        }

        /// <summary>
        /// A loan needs at least one completed policy year for single premium and three for regular
        /// premium, counted by YearsCompleted at calculationOn.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.Ppt == 1 ? policyDetail.YearsCompleted(calculationOn) >= 1
                                         : policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// A new list is built on each call. Only the rider found by DabRiderId is flagged to be
        /// added automatically, the other three are optional, and none is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
                   {
                       new RiderApplicable {Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                       new RiderApplicable {Rider = RiderService.FindRiderById(Constants.TermRiderId), AutoAdd = false, Inbuilt = false},
                       new RiderApplicable {Rider = RiderService.FindRiderById(Constants.CiRiderId), AutoAdd = false, Inbuilt = false},
                       new RiderApplicable {Rider = RiderService.FindRiderById(Constants.CiPwbRiderId), AutoAdd = false, Inbuilt = false}
                   };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan48Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// The value from Helper.Age over Doc and calculationOn picks the path. Below 3, only
        /// single premium gets a value from SssvCalculation, and regular premium stays at 0. From 3
        /// on, the base calculation applies. The decimal is rounded with Math.Round's default
        /// to-even rule, so 2.5 becomes 2, then cast to int before being returned as long.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var age = Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn);
            decimal ssv = 0;
            policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);

            if (age < 3)
            {
                if (policyDetail.Ppt == 1)//1 : single
                    ssv = SssvCalculation.SinglePremiumBefore3years(policyDetail, calculationOn, includeFractionYear);
            }
            else
            {
                ssv = base.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
            }
            return (int)Math.Round(ssv);
        }

        /// <summary>
        /// The surrender value applies from year 0 for single premium and from year 3 for regular
        /// premium, in line with the three-year loan wait in LoanAllowed.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            //1 : single, other values not considered
            return (policyDetail.Ppt == 1 ? 0 : 3);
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

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2013, 12, 31);
            }
        }


        /// <summary>
        /// Returns an empty list when entry age is outside 12 to 65. Otherwise it counts up from
        /// MinTerm while age plus term stays within MaturityAge, keeping multiples of 5 that do not
        /// exceed MaxTerm. Example: age 30 gives 5, 10 and so on up to 45, since 30 + 45 = 75. Age
        /// 20 gives 5 to 50, because 55 is cut by MaxTerm.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                for (int i = MinTerm(); policyDetail.Age + i <= MaturityAge(); i++)
                {
                    if (i <= MaxTerm(policyDetail) && i % 5 == 0)
                        terms.Add(i);
                }
            }

            return terms;
        }

        /// <summary>
        /// Single premium is offered for any term from 5 to 50. Regular paying terms exist only for
        /// terms 10, 15, 20 and 25, each allowing the multiples of 5 below the term. Example: term
        /// 20 gives 1, 5, 10 and 15; term 30 gives only 1; term 3 gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            IList<int> ppts = new List<int>();
            if (term >= 5 && term <= 50)
            {
                ppts.Add(1);   //1 : single
            }

            if (term == 10)
            {
                ppts.Add(5);
            }
            else if (term == 15)
            {
                ppts.Add(5);
                ppts.Add(10);
            }
            else if (term == 20)
            {
                ppts.Add(5);
                ppts.Add(10);
                ppts.Add(15);
            }
            else if (term == 25)
            {
                ppts.Add(5);
                ppts.Add(10);
                ppts.Add(15);
                ppts.Add(20);
            }

            return ppts;
        }
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);

        protected override IList<string> GetHighlights() => new List<string>();

        public override string HighlightsImage => "familystate.png";
    }

    /// <summary>
    /// Registers named rules, each pairing a PolicyDetail predicate with a message and the field it
    /// points at. Several predicates call back into x.Plan, so they depend on Plan being set.
    /// </summary>
    public class LicPlan48Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan48Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Doc must be on or after the date Helper.FinancialYearStartDate derives from the
            // plan's StartDate.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Doc"));
            // AgeLastBirthday and Age are separate properties, so an applicant must pass both this
            // check and the entry-age range check that follows.
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 12), "Minimum Age must be >= 12 years last birthday", "HolderDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), string.Format("Age must be between {0} and {1} nearbirthday", 12, 65), "HolederDob"));

            // Term is valid only if it appears in the plan's Term list. An entry age outside 12 to
            // 65 therefore fails here too, because that list is then empty.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be 10, 15, 20, 25 for regular premium and 5 to 50 (multiple of 5) for single premium", "Term"));

            // Repeats the maturity cap with a literal 75 instead of MaturityAge(), so the two must
            // change together.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 75), "Max Maturity Age must be 75 years (near birthday)", "Term"));

            // The allowed list comes from the plan's Ppt overload for the whole PolicyDetail, so
            // it depends on the chosen term: term 20 accepts 1, 5, 10 and 15.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be between 5,10,15,20 for Regular premium & 1 for single premium", "Ppt"));

            // Mode.All passes whatever the Ppt, and any other mode must be in the list Mode
            // returns for this Ppt.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Core.Mode.All), "Selected Mode not allowed under this plan", "Mode"));

            // The message formats literal 30000 and 50000 rather than reading MinSa, so changing
            // the limits means editing this text as well.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be >= {0} for single premium and >= {1} for regular premium", 30000, 50000), "Sa"));
            // Example: Sa 52000 fails because 52000 % 5000 = 2000, while 55000 passes.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }

    }
}
