/*
 * Defines plan 8, a whole-life single-premium with-profit plan, by overriding LicPlan hooks and
 * delegating to shared helpers. The constructor passes every calculation service unchanged to the
 * base class, and most overrides return fixed limits, tables or rates. Premium has one mode,
 * Single, with no tax or rebates, and the only premium paying term offered is 1. Surrender value
 * uses a single-premium formula while fewer than three years have passed since Doc, and the
 * LicPlan calculation after that. Validation comes from LicPlan8Validator, and a new instance is
 * built on each read.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan8 : LicPlan, IWholelife
    {
        /// <summary>
        /// All services go unchanged to LicPlan, and this class keeps no state of its own.
        /// </summary>
        public LicPlan8(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        #region "Properties"

        public override int Id => 8;

        public override string No => "8";

        public override string Name => "Wholelife Single Premium With Profit";

        public override DateTime StartDate => new DateTime(1956, 9, 1);

        public override int MinEntryAge => 12;

        public override int MaxEntryAge => 60;

        protected override string BonusType => "WLP";

        protected override string FabType => "ENP";

        /// <summary>
        /// Ties the premium rate type to Id, so both read 8.
        /// </summary>
        public override int PremiumRateType => Id;

        #endregion "Properties"

        #region "Methods"

        #region "Basic Premium"

        /// <summary>
        /// The ppt argument is ignored, so every premium paying term offers Single as its one mode.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { TalsaRo.Core.Mode.Single };
        }

        /// <summary>
        /// Tax, mode rebate and sum-assured rebate all return zero whatever the policy or dates, so
        /// this plan has no tax or rebate.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return 0m;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.0m;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.0m;
        }

        #endregion "Basic Premium"

        #region "Benefit"

        public override int MinTerm()
        {
            return 20;
        }

        /// <summary>
        /// 88 is the gap between MaturityAge (100) and MinEntryAge (12), and the policy argument is
        /// ignored.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 88;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        /// <summary>
        /// Sum assured has no upper bound below the int range.
        /// </summary>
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

        public override IList<int> Term(PolicyDetail policyDetail)
        {
            // Term choices come from the shared whole-life helper, using the holder's age and this
            // plan's entry band of 12 to 60.
            return Helpers.Term.WholeLife5(policyDetail.Age, MinEntryAge, MaxEntryAge);
        }

        /// <summary>
        /// Returns [1] when the term is at least MinTerm (20) and age plus term stays within
        /// MaturityAge (100), and an empty list otherwise. accumulationTerm and
        /// survivalBenefitOption are not used. Example: age 40 with term 60 gives 100 and yields
        /// [1], while term 61 gives 101 and yields none.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppt = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppt.Add(1);
            }
            return ppt;
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common(policyDetail, calculationOn);
        }

        #endregion "Benefit"

        #region "Surrender"

        protected override string SurrenderTable => "2";

        /// <summary>
        /// Any completed-year count of zero or more passes, so a loan is allowed from commencement
        /// onward.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 0;
        }

        #endregion "Surrender"

        #region "Rider"

        /// <summary>
        /// No riders can be attached to this plan.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        #endregion "Rider"

        #region "Validation"

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan8Validator();

        #endregion "Validation"

        #region "Surender Value"

        /// <summary>
        /// Picks the formula by years since commencement: below 3 it uses the single-premium
        /// early-years helper, and otherwise the LicPlan calculation. Math.Round then rounds the
        /// decimal result to a whole amount, sending midpoint values to the even number by default.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // Measured from Doc to calculationOn, so this is the policy's duration, not the
            // holder's age.
            int age = Helper.Age(false, policyDetail.Doc, calculationOn);
            decimal result;
            result = 0;
            policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);

            if (age < 3)
            {
                result = SssvCalculation.SinglePremiumBefore3years(policyDetail, calculationOn, includeFractionYear);
            }
            else
            {
                result = base.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
            }

            return (long)Math.Round(result);
        }

        /// <summary>
        /// Returns 0 as the first year from which a surrender value applies.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        #endregion "Surender Value"

        #region "Maturity and its Breakup"

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            // Reuses the endowment breakup helper for this whole-life plan.
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        #endregion "Maturity and its Breakup"

        /// <summary>
        /// Only holder and sum assured are listed as required inputs.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>() {
                    new RequiredFieldRecord(){ Field = Field.Holder, Required = true },
                    new RequiredFieldRecord(){ Field = Field.Sa, Required = true },
                };
        }

        #endregion "Methods"

        public override DateTime EndDate => new DateTime(2013, 11, 15);

        public override string HighlightsImage => "familystate.png";

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Single Premium, but provides high risk cover & financial security to the family.",
                "Bonus declared is substantially high.",
                "Risk is covered throughout the life of the policy holder.",
                "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus."
            };
        }

        /// <summary>
        /// Back-dating uses the lean-month helpers, both for the suggested date here and for the
        /// month count below.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        /// <summary>
        /// Commission follows the shared single-premium rule.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.SinglePremium(policyDetail, calculationOn);
        }

        /// <summary>
        /// No commission is paid on bonus for this plan.
        /// </summary>
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

    }
}
