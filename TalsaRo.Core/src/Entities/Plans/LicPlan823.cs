/*
 * Configures one plan for the shared LicPlanNew calculations: entry ages 18 to 60, terms 5 to 35,
 * maturity age 70, yearly or half-yearly modes, and a minimum sum assured of 2500000 in steps of
 * 100000. Premium tax, mode rebate, commission, status, early-death cash flows and back-dating are
 * handed to static helpers, together with the PolicyDetail and the calculation date. Bonus,
 * surrender, paid-up, loan, GSV, riders and maturity breakup are switched off by returning zero,
 * false, empty strings or empty lists. The services given to the constructor go straight to the
 * base class and are not used here.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan823 : LicPlanNew, ITerm
    {
        public LicPlan823(IBasicPremiumService basicPremiumService, IBonusService bonusService,
            IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService,
                surrenderGsvService, surrenderGsvBonusService)
        {
        }

        /// <summary>
        /// PremiumRateType returns this value, so changing the id also changes the premium rate
        /// type.
        /// </summary>
        public override int Id
        {
            get { return 823; }
        }

        public override string No
        {
            get { return "823"; }
        }

        public override string Name
        {
            get { return "Amulya Jeevan-II"; }
        }


        public override DateTime StartDate
        {
            get { return new DateTime(2014, 2, 3); }
        }

        public override int MinEntryAge
        {
            get { return 18; }
        }

        public override int MaxEntryAge
        {
            get { return 60; }
        }

        /// <summary>
        /// Read by Ppt below and by the validator's TermWithinValidRange rule.
        /// </summary>
        public override int MinTerm()
        {
            return 5;
        }

        /// <summary>
        /// Ignores the policy and allows up to 35 years for every policy.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 35;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 2500000;
        }

        /// <summary>
        /// int.MaxValue leaves no practical upper bound, and the validator checks only the lower
        /// limit.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Used by Ppt to cap age plus term; the validator's MaturityUptoAge repeats 70 as a
        /// literal, so both must change together.
        /// </summary>
        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType
        {
            get { return ""; }
        }

        protected override string FabType
        {
            get { return ""; }
        }

        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 10; }
        }

        public override int PremiumRateType
        {
            get { return Id; }
        }

        /// <summary>
        /// Ignores ppt and builds a new list on each call; the validator searches this list with
        /// IndexOf, so any other mode fails unless it is Mode.All.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> {Core.Mode.Yly, Core.Mode.Hly};
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate,
            DateTime calculationOn)
        {
            return Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.AnmolJeevan2(policyDetail, calculationOn);
        }

        /// <summary>
        /// This rebate and the next two are zero for every policy.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal HighPremiumRebate(decimal premium, PolicyDetail policyDetail,
            DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Divisor for the validator's SAMultipleOf rule; returning 0 would make that modulo throw.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 100000;
        }

        protected override string SurrenderTable
        {
            get { return ""; }
        }

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        /// <summary>
        /// Creates a fresh LicPlan823Validator on every read, so no rule set is shared between
        /// callers.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return new LicPlan823Validator(); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return new List<MaturityBreakupRecord>();
        }

        /// <summary>
        /// Lists Holder, Term, Mode and Sa as required; Ppt is not listed, and the validator
        /// requires it to equal Term.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord
                {
                    Field = Field.Holder,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Term,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Mode,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Sa,
                    Required = true
                }
            };
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Status.OnlyOneMonth(policyDetail, calculationOn);
        }

        /// <summary>
        /// The paid-up, guaranteed and special surrender values are all 0 for any input, alongside
        /// AllowGsv returning false.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0;
        }

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            return 0;
        }

        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            return 0;
        }

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        /// <summary>
        /// Offers exactly one premium paying term equal to the term, or none. Age 40 with term 30
        /// reaches 70 and gives [30]; age 45 with term 30 reaches 75 and gives an empty list; a
        /// term under 5 also gives an empty list. MaxTerm, accumulationTerm and
        /// survivalBenefitOption are not consulted, so the 35-year ceiling comes only from the
        /// validator.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm,
            SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                result.Add(term);
            }

            return result;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Commission.AmulyaJeevan(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Both GSV types are zero, which goes with AllowGsv returning false above.
        /// </summary>
        protected override int GsvType
        {
            get { return 0; }
        }

        protected override int GsvBonusType
        {
            get { return 0; }
        }

        /// <summary>
        /// Suggests no earlier date: the current Doc is returned unchanged.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// Display text; the maturity line matches MaturityBreakup returning an empty list.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "This policy is useful for those who want to be insured at a very low cost.",
                "If death occurs during the term of the policy, full sum assured is paid.",
                "On Maturity no amount is paid to the policy holder."
            };
        }

        public override string HighlightsImage
        {
            get { return "terminsurancestate.png"; }
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override DateTime EndDate
        {
            get { return new DateTime(2019, 8, 4); }
        }
    }
}
