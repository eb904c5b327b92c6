/*
 * Describes an endowment plan whose death benefit is three times Sa, with a term of 15 to 30 years
 * and premiums paid for the full term. The class mostly sets fixed limits and plugs in common
 * helpers for rebates, back-dating, commission and disability cash flow. Plan-specific behaviour
 * comes from the DeathMultiplier override, zero high-premium and special rebates, and a Ppt that
 * is always equal to the term. Validator returns a new LicPlan133Validator on each access.
 */
#region

using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

#endregion

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan133 : LicPlan, IEndowment
    {
        public LicPlan133(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 133;
        public override string No => "133";
        public override string Name => "Jeevan Mitra Triple Cover";
        public override DateTime StartDate => new (1999, 11, 1);
        /// <summary>
        /// Entry is allowed from 18 to 50. Age plus term must also stay within MaturityAge, so age
        /// 50 can take at most a 20-year term.
        /// </summary>
        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 50;

        /// <summary>
        /// Terms range from 15 to 30. Ppt further limits the choice so that age plus term does not
        /// pass 70.
        /// </summary>
        public override int MinTerm()
        {
            return 15;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 30;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50_000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 70;
        }
        /// <summary>
        /// Bonus and FAB are looked up under two different keys here.
        /// </summary>
        protected override string BonusType => "JMT";
        protected override string FabType => "ENP";
        public override int PremiumRateType => Id;

        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
                {Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.Mly, Core.Mode.MlyECS, Core.Mode.SSS};
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate,
            DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.ModeRebate.Common(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.Common(policyDetail, calculationOn);
        }

        /// <summary>
        /// No high-premium rebate is given for any premium amount or date.
        /// </summary>
        protected override decimal HighPremiumRebate(decimal premium, PolicyDetail policyDetail,
            DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// No special rebate is given for any policy or date.
        /// </summary>
        protected override decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable => "1";

        /// <summary>
        /// A loan is allowed only after three full policy years have passed by calculationOn.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new()
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false,
                }
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan133Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Premiums run for the whole term, so the single Ppt offered equals the term. For example,
        /// age 30 and term 20 give [20]. Age 45 and term 30 give 75, which is over 70, so the list
        /// is empty.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm,
            SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
                ppts.Add(term);
            return ppts;
        }

        /// <summary>
        /// Term is required because the holder chooses it within the 15–30 range.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new() {Field = Field.Holder, Required = true},
                new() {Field = Field.Term, Required = true},
                new() {Field = Field.Mode, Required = true},
                new() { Field = Field.Sa, Required = true}
            };
        }

        public override DateTime EndDate => new (2013, 12, 28);
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Best suited for people who are insurance oriented and also want to provide a big sum insurance protection to their family in case of their unfortunate death.",
                "On Maturity, Basic Sum Assured + Bonus + Final Additional Bonus is payable.",
                "On death, ( 3 times of Sum Assured ) + Bonus + Final Additional Bonus is payable.",
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
            };
        }

        public override string HighlightsImage => "familystate.png";

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(System.DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Returns a fixed multiple of 3 for every policy and date, in line with the triple-cover
        /// death benefit described in the highlights.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 3;
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
    }
}
