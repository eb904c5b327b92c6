/*
 * Describes plan 830 as overrides of LicPlanNew: entry ages, terms, sum assured limits, modes,
 * rebates, loan and surrender rules, riders, commission and back-dating. Term and Ppt build the
 * choices allowed for a given age. Their age caps match the rules in LicPlan830Validator, so the
 * two must change together. The eight services are only passed to the base class, which runs the
 * premium, bonus and surrender calculations using the values overridden here. Validator creates
 * its validator on first read and reuses it afterwards.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Services;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan830 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Each service is passed unchanged to LicPlanNew. RiderService, used in GetRiders, comes
        /// from there.
        /// </summary>
        public LicPlan830(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 830;
        public override string No => "830";
        public override string Name => "Limited Premium Endowment Plan";
        /// <summary>
        /// LicPlan830Validator checks Doc against the financial-year start returned for this date,
        /// not against the date itself.
        /// </summary>
        public override DateTime StartDate => new DateTime(2014, 12, 9);
        public override int MinEntryAge => 18;
        /// <summary>
        /// 62 is the highest age that Term still offers a term for (term 12).
        /// </summary>
        public override int MaxEntryAge => 62;
        /// <summary>
        /// MinTerm and MaxTerm only bracket the allowed terms. The actual choices are 12, 16 and
        /// 21, given by Term. MaxTerm ignores the policy.
        /// </summary>
        public override int MinTerm()
        {

            return 12;
        }
        public override int MaxTerm(PolicyDetail policyDetail)
        {

            return 21;
        }
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 300000;
        }
        /// <summary>
        /// int.MaxValue leaves no real upper limit, so the upper half of the validator's
        /// SAWithinRange check always passes.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }
        /// <summary>
        /// 75 is the latest maturity the age caps allow: entry at 54 with term 21, or at 59 with
        /// term 16, both end at 75.
        /// </summary>
        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType => "830";
        protected override string FabType => "ENP";
        protected override int RiskCoverTimesOfAnnualPremium => 10;
        /// <summary>
        /// Premium rates are looked up under the plan Id, 830.
        /// </summary>
        public override int PremiumRateType => Id;

        /// <summary>
        /// The ppt argument is ignored, so PPT 8 and PPT 9 offer the same five modes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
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
            return TalsaRo.Core.Helpers.SaRebate.Plan830(policyDetail, calculationOn);
        }
        /// <summary>
        /// Used by the validator's SAMultipleOf rule: 310000 passes, 305000 fails.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }
        protected override string SurrenderTable => "1";
        protected override int GsvType => 814;
        protected override int GsvBonusType => 814;
        /// <summary>
        /// A loan needs at least two full years of premium paid. The same threshold applies to
        /// guaranteed surrender value in AllowGsv.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) =>
        policyDetail.PremiumPaidInYears >= 2;

        /// <summary>
        /// The factor depends on the status at calculationOn: 0.9 for in-force or fully paid-up,
        /// 0.8 for matured paid-up, paid-up or extended claim concession, and 0 for any other
        /// status.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor = 0;
            PolicyStatus policyStatus = policyDetail.Status(calculationOn);
            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup)
            {
                loanFactor = 0.9m;
            }
            else if (policyStatus == PolicyStatus.MaturedPaidup || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
            {
                loanFactor = 0.8m;
            }
            return loanFactor;
        }

        /// <summary>
        /// Builds a new list on each call. The rider with Constants.DabRiderId is added
        /// automatically. The other two are offered but not added, and none is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable{ Rider=RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt=false },
                new RiderApplicable{ Rider=RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt=false },
                new RiderApplicable{ Rider=RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt=false}
            };
        }

        /// <summary>
        /// _validator stays null until Validator is first read.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan830Validator());
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        /// <summary>
        /// Only holder, term, mode and sum assured are required inputs. PPT is not listed.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{ Field = Field.Holder, Required = true },
                new RequiredFieldRecord{ Field = Field.Term, Required = true },
                new RequiredFieldRecord{ Field = Field.Mode, Required = true },
                new RequiredFieldRecord{ Field = Field.Sa, Required = true }
            };
        }
        /// <summary>
        /// Uses Age, not AgeLastBirthday, and the offered terms accumulate as age drops. Age 60
        /// gives [12], age 55 gives [12, 16], age 50 gives [12, 16, 21]. An age outside 18–62 gives
        /// an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> list = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                if (policyDetail.Age <= 62)
                    list.Add(12);
                if (policyDetail.Age <= 59)
                    list.Add(16);
                if (policyDetail.Age <= 54)
                    list.Add(21);
            }
            return list;
        }
        /// <summary>
        /// Only term and age decide the result; accumulationTerm and survivalBenefitOption are
        /// unused. Term 12 at age 58 gives [9], at age 50 [8, 9]. Term 16 at age 60 gives an empty
        /// list, as does any term other than 12, 16 or 21.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> list = new List<int>();

            if (term == 12)
            {
                if (age <= 57)
                    list.Add(8);
                if (age <= 62)
                    list.Add(9);
            }
            else if (term == 16)
            {
                if (age <= 59)
                {
                    list.Add(8);
                    list.Add(9);
                }
            }
            else if (term == 21)
            {
                if (age <= 54)
                {
                    list.Add(8);
                    list.Add(9);
                }
            }
            return list;
        }
        // Commission
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Rate1055(policyDetail, calculationOn);

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Bonus40(policyDetail, calculationOn);
        // BackDate
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        /// <summary>
        /// Death cover and the amount returned by SucAmount both use 125% of the basic sum assured.
        /// For example, Sa 300000 gives 375000.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn) => 1.25m;
        protected override decimal SucAmount(PolicyDetail policyDetail) => policyDetail.Sa * 1.25m;
        /// <summary>
        /// Display text only, built fresh on each call. The figures are stated in words and are not
        /// computed here.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "A flexible plan for the policyholder to select Premium Paying Term of his choice.",
                "Premium to be paid for a fixed term. However, the life risk coverage continues till the end of the policy term.",
                "The death benefits are sum of 'Sum Assured on Death', Vested Bonus and Final Additional Bonus (if any). 'Sum Assured On Death' is higher of 125% of Basic Sum Assured or 10 times of annualised premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death.",
                "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus, if any.",
                "Loan Available.",
            };
        }

        public override string HighlightsImage => "familystate.png";

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn) =>
        policyDetail.PremiumPaidInYears >= 2;

        /// <summary>
        /// Special surrender value counts from policy year 2, in line with the two-year threshold
        /// in AllowGsv.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) =>
        2;

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn) =>
        Helpers.EarlyDeath.General(policyDetail, calculationOn);

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) =>
        Helpers.PermanentDisability.General(policyDetail, calculationOn);

        /// <summary>
        /// Together with StartDate, this bounds the period in which the plan is offered.
        /// </summary>
        public override DateTime EndDate => new DateTime(2020, 1, 31);
    }
}
