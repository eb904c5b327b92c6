/*
 * Describes one endowment plan to the shared LicPlan machinery: its fixed identity, entry ages,
 * term and sum-assured limits, and the keys for the bonus, FAB, surrender and premium-rate tables.
 * Mode and sum-assured rebates, commission, back-dating, maturity breakup and disability cash flow
 * are handed to shared helper methods. Service tax, high-premium rebate and special rebate are
 * fixed at zero. The base class calls the protected overrides such as Ppt, GetRiders and
 * GetRequiredFields, and Validator supplies the rule set for this plan.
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
    public class LicPlan14 : LicPlan, IEndowment
    {
        public LicPlan14(
            IBasicPremiumService basicPremiumService, 
            IBonusService bonusService, 
            IFabService fabService, 
            ISurrenderService surrenderService, 
            IRiderService riderService, 
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 14;
        public override string No => "14";
        public override string Name => "Endowment With Profit";
        public override DateTime StartDate => new DateTime(1956, 9, 1);
        public override int MinEntryAge => 12;
        public override int MaxEntryAge => 65;

        public override int MinTerm() => 5;
        public override int MaxTerm(PolicyDetail policyDetail) => 55;
        public override int MinSa(PolicyDetail policyDetail) => 50000;
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;

        /// <summary>
        /// Caps age plus term in Ppt below, so entry at 65 allows at most a 10-year term.
        /// </summary>
        public override int MaturityAge() => 75;

        protected override string BonusType => "ENP";
        protected override string FabType => "ENP";
        /// <summary>
        /// Premium rates are looked up by the plan's own Id, 14.
        /// </summary>
        public override int PremiumRateType => Id;

        public override IList<Mode> Mode(int ppt) => new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.Mly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => decimal.Zero;

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.ModeRebate.Common(policyDetail, calculationOn);

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Uses the common sum-assured rebate helper, whereas LicPlan149 uses its Anand
            // variant.
            return Helpers.SaRebate.Common(policyDetail, calculationOn);
        }

        /// <summary>
        /// High-premium and special rebates are both zero here, so they never reduce this plan's
        /// premium.
        /// </summary>
        protected override decimal HighPremiumRebate(decimal premium, PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        protected override decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;
        
        /// <summary>
        /// This is the sum-assured step: with MinSa at 50000, a value of 55000 fits the step and
        /// 52500 does not.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail) => 5000;

        protected override string SurrenderTable => "1";
        /// <summary>
        /// Loans open only once YearsCompleted at calculationOn reaches three full policy years.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) => policyDetail.YearsCompleted(calculationOn) >= 3;

        /// <summary>
        /// Only the Dab rider is flagged AutoAdd; the Term, Ci and CiPwb riders are offered but not
        /// added, and none of the four is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders() => new List<RiderApplicable>
        {
            new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt=false},
            new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.TermRiderId), AutoAdd = false, Inbuilt=false},
            new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.CiRiderId), AutoAdd = false, Inbuilt=false},
            new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.CiPwbRiderId), AutoAdd = false, Inbuilt=false},
        };

        /// <summary>
        /// A new validator instance is created on every read of this property.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan14Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => Helpers.MaturityBreakup.Endowment(this, policyDetail);

        /// <summary>
        /// Term is the required input rather than PPT, because Ppt below allows only a PPT equal to
        /// the term.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields() => new List<RequiredFieldRecord>
        {
            new RequiredFieldRecord(){Field = Field.Holder, Required=true},
            new RequiredFieldRecord(){Field = Field.Term, Required=true},
            new RequiredFieldRecord(){Field = Field.Mode, Required=true},
            new RequiredFieldRecord(){Field = Field.Sa, Required=true},
        };

        public override DateTime EndDate => new DateTime(2013, 12, 31);

        /// <summary>
        /// The only PPT offered is the term itself. Age 40 with term 35 gives [35] because 40 + 35
        /// = 75 is within MaturityAge, while term 36 or term 4 gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> list = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                list.Add(term);
            }
            return list;
        }

        /// <summary>
        /// Commission and bonus commission both come from the shared Commission helpers named for
        /// their rates.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Rate2575(policyDetail, calculationOn);

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Bonus40(policyDetail, calculationOn);

        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);

        protected override IList<string> GetHighlights() => new List<string>
        {
            "Most popular plan which helps in fulfillig many long term and short term financial needs.",
            "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
            "In case of death, Sum Assured + Bonus + Final Additional Bonus is paid to the nominee.",
            "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus."
        };

        public override string HighlightsImage => "familystate.png";

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) =>
            Helpers.PermanentDisability.General(policyDetail, calculationOn);
    }
}
