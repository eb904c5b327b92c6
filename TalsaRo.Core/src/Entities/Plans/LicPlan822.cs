/*
 * Defines plan 822, a term cover with fixed constants: entry ages 18 to 55, term 5 to 25, maturity
 * age 65, Sa 600000 to 2400000 in steps of 100000, and yearly or half-yearly modes. The money-back
 * and savings features of LicPlanNew are switched off here: bonus, FAB and surrender-table keys
 * are empty; loans, riders and maturity breakup are absent; and paid-up, guaranteed surrender and
 * special surrender values return 0. Status, service tax, mode rebate, commission and backdating
 * go through helpers chosen for this plan.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using System.Collections.Generic;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan822 : LicPlanNew , ITerm
	{
        public LicPlan822 (IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base (basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
		}
        
        public override int Id {
            get { return 822; }
        }

        public override string No {
            get { return "822"; }
        }

        public override string Name {
            get { return "Anmol Jeevan-II"; }
        }

		public override DateTime StartDate
		{
			get
			{
				return new DateTime(2014, 2, 3);
			}
		}

        public override int MinEntryAge {
            get { return 18; }
        }

        public override int MaxEntryAge {
            get { return 55; }
        }

        public override int MinTerm ()
        {
            return 5;
        }

        public override int MaxTerm (PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa (PolicyDetail policyDetail)
        {
            return 600000;
        }

        public override int MaxSa (PolicyDetail policyDetail)
        {
            return 2400000;
        }

        public override int MaturityAge ()
        {
            return 65;
        }

        protected override string BonusType
        {
            get { return ""; }
        }

        protected override string FabType
        {
            get { return ""; }
        }

        override protected int RiskCoverTimesOfAnnualPremium {
            get { return 10; }
        }

        /// <summary>
        /// Premium rates are looked up by Id, 822.
        /// </summary>
        public override int PremiumRateType
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// Only yearly and half-yearly modes are offered, for any ppt.
        /// </summary>
        public override IList<Mode> Mode (int ppt)
        {
            return new List<Mode>
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly
            };
        }


        protected override decimal ServiceTaxRate (PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.AnmolJeevan2(policyDetail, calculationOn);
        }

        /// <summary>
        /// The SA, high-premium and special rebates are all fixed at 0 for this plan.
        /// </summary>
        protected override decimal SARebate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        protected override decimal HighPremiumRebate(decimal premium, PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        protected override decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// With MinSa 600000, MaxSa 2400000 and steps of 100000, the valid Sa values are 600000,
        /// 700000 and so on up to 2400000, nineteen in all.
        /// </summary>
        public override int SaMultipleOf (PolicyDetail policyDetail)
        {
            return 100000;
        }

        protected override string SurrenderTable {

            get { return ""; }
            
        }

        /// <summary>
        /// No loan is allowed for any policy or date.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        /// <summary>
        /// No riders are offered.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return new LicPlan822Validator(); }
        }

        /// <summary>
        /// The breakup is empty, in line with the highlight that nothing is paid on maturity.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return new List<MaturityBreakupRecord>();
        }

        /// <summary>
        /// Term is among the required fields, as the plan offers terms from 5 to 25.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields ()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord () { Field = Field.Holder, Required = true },
                new RequiredFieldRecord () { Field = Field.Term, Required = true },
                new RequiredFieldRecord () { Field = Field.Mode, Required = true },
                new RequiredFieldRecord () { Field = Field.Sa, Required = true }
            };
        }


        /// <summary>
        /// Status uses the OnlyOneMonth rule instead of the base-class status logic.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Status.OnlyOneMonth(policyDetail, calculationOn);
        }

        /// <summary>
        /// Paid-up, guaranteed surrender and special surrender values are all 0, and AllowGsv below
        /// returns false.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0L;
        }

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0L;
        }

        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0L;
        }


        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        /// <summary>
        /// Premiums run for the whole term: the only PPT offered equals term, if term is at least 5
        /// and age plus term is at most 65. For example, age 40 with term 25 gives 65 and yields
        /// [25]; age 41 with term 25 yields an empty list.
        /// </summary>
        protected override IList<int> Ppt (int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();

            if (MinTerm () <= term && (age + term) <= MaturityAge ()) {
                ppts.Add (term);
            }

            return ppts;
        }

        public override decimal CommissionRate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.AnmolJeevan(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        protected override int GsvType
        {
            get { return 0; }
        }

        protected override int GsvBonusType
        {
            get { return 0; }
        }

        /// <summary>
        /// No backdate is suggested; the current Doc is returned unchanged.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        /// <summary>
        /// Back-dating months use the immediate rule, not the lean-period rule that plan 821 uses.
        /// </summary>
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return TalsaRo.Core.Helpers.BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "This policy is useful for those who want to be insured at a very low cost.",
                "If death occurs during the term of the policy, full sum assured is paid.",
                "On Maturity no amount is paid to the policy holder.",
            };
        }

        override public string HighlightsImage
        {
            get
            {
                return "terminsurancestate.png";
            }
        }

        /// <summary>
        /// The early-death cash flow uses the same general helper as plan 821.
        /// </summary>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2020, 1, 31);
            }
        }
    }
}
