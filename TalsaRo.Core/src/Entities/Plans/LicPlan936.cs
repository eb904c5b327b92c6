/*
 * Plan 936 is defined through fixed entry, term and sum assured limits, a term list chosen by age
 * and a premium paying term fixed by term. Most premium, tax, rebate, commission, back-dating and
 * cash-flow work is handed to shared Helpers methods. Surrender work goes through the services
 * passed to the base class. Loan and GSV factors are chosen from policy status and policy year.
 * Requests for Validator build LicPlan936Validator once and reuse it. That validator reads
 * MinEntryAge, MaxEntryAge, Mode, MinSa, MaxSa and SaMultipleOf back from this plan.
 */
using TalsaRo.Core;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan936 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// This field stays null until Validator is first read. It then holds the single validator
        /// instance for this plan object.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        /// <summary>
        /// All eight services go unchanged to LicPlanNew, which exposes them, for example
        /// RiderService and SurrenderGsvService, to the overrides below.
        /// </summary>
        public LicPlan936(IBasicPremiumService basicPremiumService,
                        IBonusService bonusService,
                        IFabService fabService,
                        ISurrenderService surrenderService,
                        IRiderService riderService,
                        ILoyaltyService loyaltyService,
                        ISurrenderGsvService surrenderGsvService,
                        ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        #region BASE PROPERTIES
        public override int Id => 936;
        public override string No => "936";
        public override string Name => "Jeevan Labh";
        public override DateTime StartDate => new DateTime(2020, 2, 1);
        public override int MinEntryAge => 8;
        /// <summary>
        /// An entry age of 59 is the highest age Term accepts, and at that age only the 16-year
        /// term is offered.
        /// </summary>
        public override int MaxEntryAge => 59;        
        public override int MinTerm() => 16;
        public override int MaxTerm(PolicyDetail policyDetail) => 25;
        public override int MinSa(PolicyDetail policyDetail) => 200000;
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;
        public override int MaturityAge() => 75;
        protected override string BonusType => "936";
        protected override string FabType => "ENP";
        public override int PremiumRateType => 836;
        #endregion

        #region PUBLIC METHODS
        protected override int RiskCoverTimesOfAnnualPremium => 7;
        /// <summary>
        /// The ppt argument is ignored, so the same five modes are allowed for every premium paying
        /// term.
        /// </summary>
        public override IList<Mode> Mode(int ppt) => new List<Mode> { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => SaRebate.Plan836(policyDetail, calculationOn);
        /// <summary>
        /// The validator's SAMultipleOf rule takes Sa modulo this value. For example, 250000 passes
        /// and 255000 fails.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail) => 10000;
        #endregion

        #region Surrender
        protected override string SurrenderTable => "1";
        protected override int GsvType => 836;
        protected override int GsvBonusType => 814;
        /// <summary>
        /// A loan is allowed only after at least two full years of premium have been paid, whatever
        /// the policy status.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) => policyDetail.PremiumPaidInYears >= 2;
        /// <summary>
        /// The factor is 0.9 for in-force or fully paid-up policies and 0.8 for the paid-up,
        /// matured paid-up and extended claim concession states. Any other status leaves it at 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor = 0;

            var policyStatus = policyDetail.Status(calculationOn);

            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup)
                loanFactor = 0.9M;

            else if (policyStatus == PolicyStatus.MaturedPaidup || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
                loanFactor = 0.8M;

            return loanFactor;
        }
        #endregion

        #region Rider
        /// <summary>
        /// Each call looks the riders up again through RiderService by their constant ids. Only the
        /// first entry is added automatically, and none is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
           {
               new RiderApplicable{Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
               new RiderApplicable{Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false},
               new RiderApplicable{Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false },
               new RiderApplicable{Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false},
               new RiderApplicable{Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false}
           };
        }
        #endregion

        #region Validations
        /// <summary>
        /// The ?? assignment creates the validator on first access only, and later reads return the
        /// cached instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan936Validator());
        #endregion

        #region Illustration
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => Helpers.MaturityBreakup.Endowment(this, policyDetail);
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
               {
                   new RequiredFieldRecord{ Field = Field.Holder, Required = true},
                   new RequiredFieldRecord{ Field = Field.Proposer, Required = true},
                   new RequiredFieldRecord{ Field = Field.Term, Required = true},
                   new RequiredFieldRecord{ Field = Field.Mode, Required = true},
                   new RequiredFieldRecord{ Field = Field.Sa, Required = true}
               };
        }
        /// <summary>
        /// An age outside MinEntryAge..MaxEntryAge yields an empty list. Inside it, each term has
        /// its own age cap. Age 52 gives [16, 21], age 50 gives [16, 21, 25], and age 59 gives only
        /// [16].
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                // MaxEntryAge is 59, so this test always holds inside the range check. Term 16 is
                // offered at every valid entry age.
                if (policyDetail.Age <= 59)
                    terms.Add(16);

                if (policyDetail.Age <= 54)
                    terms.Add(21);

                if (policyDetail.Age <= 50)
                    terms.Add(25);
            }

            return terms;
        }

        /// <summary>
        /// The premium paying term depends only on term, with 25 giving 16, 21 giving 15 and 16
        /// giving 10. Age, accumulationTerm and survivalBenefitOption are not used, and any other
        /// term returns an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();

            if (term == 25)
                ppts.Add(16);
            else if (term == 21)
                ppts.Add(15);
            else if (term == 16)
                ppts.Add(10);

            return ppts;
        }
        #endregion

        #region New Business Helpers
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.Commission.AmulyaJeevan(policyDetail, calculationOn);
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.Commission.Bonus40(policyDetail, calculationOn);
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        #endregion

        #region CashFlow

        /// <summary>
        /// The death multiplier is a flat 1 for every policy and date.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn) => 1;

        public override MedicalType MedicalType => MedicalType.Plan849;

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
        /// Year 2 is the threshold that AllowGsv compares against both premium years paid and years
        /// completed.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => 2;

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
        #endregion

        #region GSV
        /// <summary>
        /// Policy year is the Helper.Age result between Doc and calculationOn plus one. Year 2
        /// gives 0.30 and year 3 gives 0.35. The last two years of the term give 0.90, which for a
        /// 16-year term means years 15 and 16. Every other year, including year 1, reads a
        /// percentage from the GSV table by GsvType, term and year and divides it by 100.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyYear = Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (policyYear == 2)
                return 0.3M;
            else if (policyYear == 3)
                return 0.35M;
            else if (policyYear == policyDetail.Term || policyYear == policyDetail.Term - 1)
                return 0.9M;
            else
                return SurrenderGsvService.Factor(GsvType, policyDetail.Term, policyYear) / 100M;
        }
        #endregion

        #region LATEST GUIDELINES
        /// <summary>
        /// Yearly, half-yearly and quarterly modes get a grace period of 30 days;
        /// monthly and the other modes get 15 days.
        /// </summary>
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            if (mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly)
                return dueDate.AddDays(30);
            else
                return dueDate.AddDays(15);
        }

        /// <summary>
        /// Policy status comes from the shared Common914 helper rather than from logic in this
        /// class.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.Status.Common914(policyDetail, calculationOn);

        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Zero is returned while the half-year age helper reports less than 3 between Doc and
            // calculationOn. From 3 onward, the base class computes the factor.
            var age = Helpers.Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            if (age < 3)
                return 0;
            else
                return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        /// <summary>
        /// With more than one premium year, both premiums paid and years completed must reach
        /// SsvApplicableFromYear. Ppt 10 with 1 year paid and 3 completed gives false. A
        /// single-premium policy needs only the years completed.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var ret = false;
            if (policyDetail.Ppt > 1)
            {
                if ((policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                    && (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail)))
                {
                    ret = true;
                }
            }
            else if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// When maturity installments are available, LicPlan936Validator's MinInstallmentAmount
        /// rule checks each installment against a minimum amount.
        /// </summary>
        public override bool IsMaturityInstallmentsAvailable => true;
        #endregion
    }
}
