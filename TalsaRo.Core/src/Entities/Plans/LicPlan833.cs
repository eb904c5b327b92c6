/*
 * Defines plan 833, an endowment for entry ages 18 to 50 that matures by age 65, as a set of
 * overrides on LicPlanNew. Premiums stop three years before the term ends, which Ppt() expresses
 * as term - 3. The validator is created once per instance and kept in _validator. RiskCover
 * returns zero outside the span from Doc to PolicyExpiryDate, and zero when the status is Lapsed
 * or Paidup. Otherwise it adds up the cover of each attached rider that is still within its own
 * term.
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
    public class LicPlan833 : LicPlanNew, IEndowment
    {        
        /// <summary>
        /// Set on the first read of Validator and reused after that.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator = null;
        private IList<string> _highlights = null;
        public LicPlan833(IBasicPremiumService basicPremiumService, 
            IBonusService bonusService, 
            IFabService fabService, 
            ISurrenderService surrenderService, 
            IRiderService riderService, 
            ILoyaltyService loyaltyService, 
            ISurrenderGsvService surrenderGsvService, 
            ISurrenderGsvBonusService surrenderGsvBonusService) 
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, 
                  surrenderGsvService, surrenderGsvBonusService)
        {
        }
        public override int Id
        {
            get { return 833; }
        }
        public override string No
        {
            get { return "833"; }
        }
        public override string Name
        {
            get { return "Jeevan Lakshya"; }
        }
        public override DateTime StartDate
        {
            get { return new DateTime(2015, 3, 12); }
        }

        public override int MinEntryAge
        {
            get { return 18; }
        }
        public override int MaxEntryAge
        {
            get { return 50; }
        }
        /// <summary>
        /// With MaturityAge 65, only entrants aged 40 or below can take the full 25-year term. Age
        /// 50 can take at most 15 years.
        /// </summary>
        public override int MinTerm()
        {
            return 13;
        }
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }
        public override int MaturityAge()
        {
            return 65;
        }

        /// <summary>
        /// These strings and numbers are lookup keys. FabType, SurrenderTable and the GSV types
        /// match plan 832, so both plans read the same tables for them.
        /// </summary>
        protected override string BonusType
        {
            get { return "833"; }
        }
        protected override string FabType
        {
            get { return "ENP"; }
        }
        public override int PremiumRateType
        {
            get { return Id; }
        }
        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 10; }
        }
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>()
            {
                TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS
            };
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
            return TalsaRo.Core.Helpers.SaRebate.NewEndowment(policyDetail, calculationOn);
        }
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }
        protected override string SurrenderTable
        {
            get { return "1"; }
        }
        protected override int GsvType
        {
            get { return 814; }
        }
        protected override int GsvBonusType
        {
            get { return 814; }
        }
        /// <summary>
        /// A loan needs PremiumPaidInYears of at least 3.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }
        /// <summary>
        /// Returns 0.9 for Inforce or FullyPaidup, 0.8 for MaturedPaidup, Paidup or
        /// ExtendedClaimConcession, and 0 for any other status.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loanFactor = 0.0M;
            var status = policyDetail.Status(calculationOn);
            if (status == TalsaRo.Core.PolicyStatus.Inforce || status == TalsaRo.Core.PolicyStatus.FullyPaidup)
            {
                loanFactor = 0.9M;
            }
            else if (status == TalsaRo.Core.PolicyStatus.MaturedPaidup || status == TalsaRo.Core.PolicyStatus.Paidup ||
                status == TalsaRo.Core.PolicyStatus.ExtendedClaimConcession)
            {
                loanFactor = 0.8M;
            }
            return loanFactor;
        }
        /// <summary>
        /// Offers two riders, looked up by id through RiderService. The rider with
        /// Constants.DabRiderId is added automatically, and the rider with TermRiderNewId is
        /// offered but not added.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false },
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false }
            };
        }
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                // Creates the validator on the first read and returns that same instance
                // afterwards.
                return _validator ?? (_validator = new LicPlan833Validator());
            }
        }
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }
        /// <summary>
        /// Term is required input here, unlike plan 832. Proposer is not among the required fields.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() { Field = Field.Holder, Required = true },
                new RequiredFieldRecord() { Field = Field.Term, Required = true },
                new RequiredFieldRecord() { Field = Field.Mode, Required = true },
                new RequiredFieldRecord() { Field = Field.Sa, Required = true }
            };
        }
        /// <summary>
        /// Returns a single Ppt three years shorter than the term, and only when term &gt;= MinTerm
        /// and age + term &lt;= MaturityAge. For example, term 13 gives [10], age 45 with term 20
        /// gives [17], and age 45 with term 21 gives an empty list because 66 is over 65.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
            {
                ppts.Add(term - 3);
            }
            return ppts;
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2575(policyDetail, calculationOn);
        }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Limited Payment Endowment Plan which helps in fulfilling many long term and short term financial needs.",
                "Premium to be paid for the 3 years less than policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death', Vested Bonus and Final Additional Bonus (if any). 'Sum Assured On Death' includes, 10% of the Basic Sum Assured payable every year till the policy anniversary prior to maturity + 110% of Basic Sum Assured payable on due date of maturity.",
                "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus, if any.",
                "Loan Available after premium payment of 3 full years.",
                "Surrender Available after premium payment of 3 full years.",
                "Term Rider Benefit (Optional) Available.",
                "Accidental Death and Disability Benefit Rider (Optional) Available."
            };
        }
        public override string HighlightsImage
        {
            get { return "familystate.png"; }
        }
        /// <summary>
        /// Only rider covers are added up in this override; nothing from the base plan is added.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            //Additional sa for TERM rider will be calculated as per new Term Rider sum assured and only for the term of Term Rider.
            //Not till end of term if TERM rider ended.
            long riskCover = 0;
            // Both boundaries are firm: cover is 0 before Doc, and 0 on or after PolicyExpiryDate
            // itself.
            if(calculationOn < policyDetail.Doc || calculationOn >= PolicyExpiryDate(policyDetail))
            {
                return 0;
            }
            var status = Status(policyDetail, calculationOn);
            // Lapsed and Paidup policies carry no cover here, whatever riders are attached.
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                riskCover = 0;
            }
            else
            {
                riskCover = 0;
                // A rider counts only while calculationOn is before Doc + item.Term years. For
                // example, with riders of terms 10 and 20, a date in year 15 takes cover from the
                // second rider only. item.Member is passed to each rider's own RiskCover.
                foreach (var item in policyDetail.Riders)
                {
                    if(calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, item.Term))
                    {
                        riskCover += item.Rider.RiskCover(policyDetail, item.Member, calculationOn);
                    }
                }
            }
            return riskCover;
        }
        /// <summary>
        /// Uses the JeevanLakshya variant of the EarlyDeath helper, where plan 832 uses General.
        /// </summary>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.JeevanLakshya(policyDetail, calculationOn);
        }
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime EndDate
        {
            get { return new DateTime(2020, 1, 31); }
        }
    }
}
