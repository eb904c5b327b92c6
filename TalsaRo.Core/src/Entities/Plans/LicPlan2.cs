/*
 * Sets up a whole-life with-profit plan on the shared plan base. It takes regular premium modes
 * with no service tax and applies the common mode and Sa rebates. Bonus and final additional bonus
 * are looked up under the WLP and ENP types, and surrender uses table "2". Terms come from entry
 * age and the plan's age limits, and there is a single premium-paying term for each age. The plan
 * also adds a rider automatically, allows loans after three years and builds a fresh validator
 * each time one is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan2 : LicPlan, IWholelife
    {
        public LicPlan2(IBasicPremiumService basicPremiumService, IBonusService bonusService,
                    IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService
            , ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService,
                  loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 2;
        public override string No => "2";
        public override string Name => "Wholelife With Profit";

        public override DateTime StartDate => new DateTime(1956, 9, 1);
        
        public override int MinEntryAge => 15;
        public override int MaxEntryAge => 60;

        protected override string BonusType => "WLP";
        protected override string FabType => "ENP";
        public override int PremiumRateType => Id;
        
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>()
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly,
                TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.MlyECS,
                TalsaRo.Core.Mode.SSS,
                TalsaRo.Core.Mode.Mly
            };
        }

        /// <summary>
        /// A zero service tax rate means the tax-inclusive premium equals the premium.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
            => 0m;

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.ModeRebate.Common(policyDetail, calculationOn);
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.SaRebate.Common(policyDetail, calculationOn);
        /// <summary>
        /// Bounds on the term; the terms actually offered come from Term, which works from entry
        /// age and the entry-age limits.
        /// </summary>
        public override int MinTerm() => 40;

        public override int MaxTerm(PolicyDetail policyDetail) => 85;

        public override int MinSa(PolicyDetail policyDetail) => 50000;

        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;

        public override int MaturityAge() => 100;

        /// <summary>
        /// Sa has to be a multiple of 5000, on top of the 50000 minimum.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail) =>5000;
        public override IList<int> Term(PolicyDetail policyDetail) => Helpers.Term.WholeLife(policyDetail.Age,MinEntryAge,MaxEntryAge);
        
        /// <summary>
        /// Returns one premium-paying term: premiums run to age 80, but for at least 35 years.
        /// Example: age 30 gives max(35, 50) = 50; age 50 gives max(35, 30) = 35. term,
        /// accumulationTerm and survivalBenefitOption are not used.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            ppts.Add(Math.Max(35, 80 - age));
            return ppts;
        }

        protected override string SurrenderTable => "2";

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan is allowed from three completed policy years onward, as counted by
            // YearsCompleted at calculationOn.
            return policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable()
                {
                    // The rider is looked up by its constant id on every call, added automatically
                    // and not treated as inbuilt.
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false
                },
            };
        }


        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // Unlike the cached validator in the single-premium plan, each read creates a new
            // validator instance.
            get { return new LICPlan2Validator(); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
            => Helpers.MaturityBreakup.Endowment(this, policyDetail);

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() {Field = Field.Holder, Required = true},
                new RequiredFieldRecord() {Field = Field.Term, Required = true},
                new RequiredFieldRecord() {Field = Field.Mode, Required = true},
                new RequiredFieldRecord() {Field = Field.Sa, Required = true}
            };
        }

        public override DateTime EndDate => new DateTime(2013,11,23);

        public override string HighlightsImage => "familystate.png";
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.Commission.Rate2575(policyDetail, calculationOn);

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.Commission.Bonus40(policyDetail, calculationOn);

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Low Premium, but provides high risk cover & financial security to the family.",
                "Bonus declared is substantially high.",
                "Risk is covered throughout the life of the policy holder.",
                "Maturity Amount is payable on completion of 80 yrs or completion of 40 yrs from the Date of commencement, whichever is later.",
                "Premiums are payable upto age 80 or 35 yrs term, whichever is later.",
                "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus."
            };            
        }

        /// <summary>
        /// Back-dating uses the lean-month helpers, both for the suggested date and for counting
        /// back-dated months.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
            => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail,
            DateTime calculationOn)
            => Helpers.PermanentDisability.General(policyDetail, calculationOn);
    }
}
