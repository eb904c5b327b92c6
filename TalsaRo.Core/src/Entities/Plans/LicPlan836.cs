/*
 * Defines one endowment plan by overriding members of LicPlanNew, with the injected services
 * passed straight to the base class. Most overrides return fixed limits or keys, or hand off to
 * shared helpers for service tax, rebates, commission, back-dating, maturity breakup, early death
 * and disability cash flows. Entry age and term are tied together. Term lists the terms open to
 * the holder's age, and Ppt maps each term to a single premium paying term. The validator, created
 * on first use and then reused, checks the same pairings. Loan and GSV eligibility both need at
 * least three years of premium paid.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan836 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Holds the validator once it is built. It stays null until Validator is first read.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        /// <summary>
        /// Keeps no state of its own. Every service goes to the base constructor unchanged.
        /// </summary>
        public LicPlan836(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        #region Overridden Properties
        public override int Id => 836;

        public override string No => "836";

        public override string Name => "Jeevan Labh";

        public override DateTime StartDate => new DateTime(2016, 1, 4);

        /// <summary>
        /// Entry-age bounds that Term uses to decide whether any term is offered.
        /// </summary>
        public override int MinEntryAge => 8;

        public override int MaxEntryAge => 59;
        #endregion

        #region Overridden Methods
        public override int MinTerm()
        {
            return 16;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 200000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            // Int32.MaxValue leaves the sum assured with no upper limit inside the int range, so
            // only MinSa can reject a value.
            return Int32.MaxValue;
        }

        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType => "836";

        protected override string FabType => "ENP";

        /// <summary>
        /// Premium rate lookups are keyed by the plan Id itself.
        /// </summary>
        public override int PremiumRateType => Id;

        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// Returns the same five modes whatever the ppt. A new list is built on every call, and the
        /// validator searches it with IndexOf.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> {Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS};
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.Plan836(policyDetail, calculationOn);
        }

        /// <summary>
        /// The sum assured must be a whole multiple of 10000; the validator checks Sa modulo this
        /// value.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }

        protected override string SurrenderTable => "1";
        protected override int GsvType => 836;

        protected override int GsvBonusType => 814;

        /// <summary>
        /// A loan needs at least three full years of premium paid.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// Returns the lendable fraction for the policy's status at calculationOn: 0.9 when in
        /// force or fully paid up, 0.8 for matured paid-up, paid-up or extended claim concession.
        /// Any other status returns zero.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal lendable = decimal.Zero;
            // Status is read once so both comparisons use the same value.
            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                lendable = 0.9m;
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                lendable = 0.8m;
            }

            return lendable;
        }

        /// <summary>
        /// Looks up three riders by id on every call. Only the first is added automatically, and
        /// none is inbuilt.
        /// </summary>
        protected override IList<NavigationEntities.RiderApplicable> GetRiders()
        {
            return new List<NavigationEntities.RiderApplicable>()
            {
                new NavigationEntities.RiderApplicable()
                {
                    Rider =  RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false
                },
                new NavigationEntities.RiderApplicable()
                {
                    Rider =  RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt = false
                },
                new NavigationEntities.RiderApplicable()
                {
                    Rider =  RiderService.FindRiderById(Constants.CinRiderId),
                    AutoAdd = false,
                    Inbuilt = false
                }
            };
        }

        /// <summary>
        /// Built on first access through the null-coalescing assignment, then the cached instance
        /// is returned.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan836Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Holder, term, mode and sum assured are each marked required.
        /// </summary>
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

        /// <summary>
        /// Returns the terms open to the holder's Age. The list is empty outside the entry-age
        /// range. The limits nest: age 57 gets [16], age 52 gets [16, 21], and age 50 or below gets
        /// [16, 21, 25].
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                if(policyDetail.Age <= 59)
                    terms.Add(16);
                if (policyDetail.Age <= 54)
                    terms.Add(21);
                if (policyDetail.Age <= 50)
                    terms.Add(25);
            }

            return terms;
        }

        /// <summary>
        /// Chooses the premium paying term from the term alone, ignoring age, accumulation term and
        /// survival option. Term 25 gives 16, 21 gives 15 and 16 gives 10, and any other term gives
        /// an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();

            if (term == 25)
            {
                ppts.Add(16);
            }
            else if (term == 21)
            {
                ppts.Add(15);
            }
            else if (term == 16)
            {
                ppts.Add(10);
            }

            return ppts;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.AmulyaJeevan(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        /// <summary>
        /// Death benefit is not scaled; the factor is one.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.One;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "A flexible plan for the policyholder to select Premium Paying Term of his choice.",
                "Premium to be paid for a fixed term. However, the life risk coverage continues till the end of the policy term.",
                "The death benefits are sum of 'Sum Assured on Death', Vested Bonus and Final Additional Bonus (if any). 'Sum Assured On Death' is higher of Basic Sum Assured or 10 times of annualised premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death.",
                "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus, if any.",
                "Loan Available."
            };
        }

        public override string HighlightsImage => "familystate.png";

        /// <summary>
        /// GSV uses the same three-years-paid condition as loan eligibility.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// Special surrender value applies from policy year 3.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 3;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime EndDate => new DateTime(2020, 1, 31);

        #endregion Overridden Methods
    }
}
