/*
 * Defines one endowment plan on top of LicPlanNew, with entry age 0 to 60, term 15 to 20, a
 * premium paying term of term minus five, maturity by age 75, and a minimum sum assured of 100000
 * in steps of 25000. Most members return constants or pass the PolicyDetail to shared helpers
 * (service tax, rebates, commission, status, back-dating, early death) and to the injected
 * services. The base class drives the calculations and calls back into these overrides. Surrender
 * logic is split across AllowGsv, GsvFactor, GsvBonusFactor and SurrenderValueFactor, which zero
 * out or special-case early and final policy years before falling back to table or base values.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan860 : LicPlanNew, IEndowment
    {
        public LicPlan860(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _surrenderService = surrenderService;
        }
        private readonly ISurrenderService _surrenderService;
        /// <summary>
        /// Created on the first read of Validator and reused on every later read.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        public override int Id
        {
            get
            {
                return 860;
            }
        }

        public override string No
        {
            get
            {
                return "860";
            }
        }

        public override string Name
        {
            get
            {
                return "Bima Jyoti";
            }
        }

        public override DateTime StartDate
        {
            get
            {
                return new DateTime(2021, 2, 22);
            }
        }

        public override int MinEntryAge
        {
            get
            {
                return 0;
            }
        }

        public override int MaxEntryAge
        {
            get
            {
                return 60;
            }
        }

        public override int MinTerm()
        {
            return 15;
        }

        /// <summary>
        /// Fixed at 20 whatever the policy; the validator checks Term against MinTerm and this
        /// value together.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }

        /// <summary>
        /// int.MaxValue sets no practical ceiling, so only MinSa and SaMultipleOf restrict the sum
        /// assured.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType
        {
            get
            {
                return "";
            }
        }

        protected override string FabType
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Reuses the plan Id, so premium rates are looked up under 860.
        /// </summary>
        public override int PremiumRateType
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// Seven times annualised premium, which the highlight text gives as the alternative to
        /// basic sum assured on death.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium
        {
            get
            {
                return 7;
            }
        }

        /// <summary>
        /// The list ignores ppt. The validator accepts a mode only if it is in this list or is
        /// Mode.All, so MlyECS passes while plain Mly does not.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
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
            return SaRebate.BimaJyoti(policyDetail, calculationOn);
        }
        /// <summary>
        /// The validator requires Sa % 25000 == 0: 125000 passes and 110000 fails.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 25000;
        }
        protected override string SurrenderTable
        {
            get
            {
                return "1";
            }
        }
        /// <summary>
        /// Passed as the table key to SurrenderGsvService.Factor in GsvFactor.
        /// </summary>
        protected override int GsvType
        {
            get
            {
                return 914;
            }
        }
        protected override int GsvBonusType
        {
            get
            {
                return 814;
            }
        }
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs at least two full years of premiums paid.
            return policyDetail.PremiumPaidInYears >= 2;
        }
        /// <summary>
        /// Returns 0.90 for in-force or fully paid-up policies and 0.80 for the paid-up and
        /// claim-concession statuses. Any other status, such as lapsed, gives 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal result = 0;
            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
                result = 0.90m;
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
                result = 0.80m;
            return result;
        }

        /// <summary>
        /// Only the rider found by Constants.DabRiderId is auto-added; the other four are optional,
        /// and none is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>() { new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false },
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false}
            };
        }
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                return _validator ?? (_validator = new LicPlan860Validator());
            }
        }
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() { Field= Field.Holder, Required = true},
                new RequiredFieldRecord() { Field= Field.Proposer , Required = true},
                new RequiredFieldRecord() { Field= Field.Term  , Required = true},
                new RequiredFieldRecord() { Field= Field.Mode  , Required = true},
                new RequiredFieldRecord() { Field= Field.Sa , Required = true}
            };
        }
        /// <summary>
        /// Offers one paying term, term minus five, or none. Age 30 with term 20 gives 50 &lt;= 75
        /// and so [15], while age 60 with term 20 gives 80 &gt; 75 and an empty list. A term below
        /// 15 also gives an empty list; MaxTerm is not checked here.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();
            if (MinTerm() <= term)
                if ((age + term) <= MaturityAge())
                    result.Add(term - 5);
            return result;
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Plan860(policyDetail, calculationOn);
        }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }
        protected override IList<String> GetHighlights()
        {
            return new List<String>()
            {
                "Bima Jyoti is an endowment Plan with Guranteed Addition of Rs. 50",
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death' and Guaranteed Addition of Rs. 50 / 1000 per year. 'Sum Assured On Death' is higher of Basic Sum Assured or 7 times of annualised premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death.",
                "Maturity Amount = Sum Assured + Guaranteed Addition.",
                "Loan Available.",
                "5 Additional Riders Available."
            };
        }
        public override string HighlightsImage
        {
            get
            {
                return "familystate.png";
            }
        }
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return PermanentDisability.General(policyDetail, calculationOn);
        }
        /// <summary>
        /// Year threshold read by AllowGsv, both for years of premium paid and for years completed.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }
        /// <summary>
        /// Yearly, half-yearly and quarterly modes get 30 days; every
        /// other mode gets 15 days.
        /// </summary>
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
                return dueDate.AddDays(30);
            return dueDate.AddDays(15);
        }
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common914(policyDetail, calculationOn);
        }
        /// <summary>
        /// A paying term above one needs two years of premiums paid, and a single premium needs two
        /// completed years instead. Because Ppt is term minus five here, at least 10, the first
        /// branch is the one validated policies take.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var result = false;
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                    result = true;
            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                    result = true;
            }
            return result;
        }
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Gives no surrender value while Helper.AgeHalfYear from Doc is below 3; otherwise the
            // base factor applies.
            if (Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < 3)
                return 0;
            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }
        /// <summary>
        /// Doc plus Term whole years, so a 15 year term vests on the fifteenth anniversary of Doc.
        /// </summary>
        public virtual DateTime VestingDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(policyDetail.Term);
        }
        public override bool IsMaturityInstallmentsAvailable
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Risk is deferred for young lives. Age 0 to 6 starts two years after Doc, age 7 starts
        /// one year after (8 minus 7), and age 8 or more starts on Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = policyDetail.Age;
            if (age <= 6)
                return policyDetail.Doc.AddYears(2);
            else if (age < 8)
                return policyDetail.Doc.AddYears(8 - age);
            else
                return policyDetail.Doc;
        }
        /// <summary>
        /// Sums every payment schedule amount dated on or before the earlier of Fup and
        /// calculationOn, cutting each amount to int. With no Plan the result is 0.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var result = 0;
            // Comparing Ticks picks the earlier of the two dates.
            var applicableDate = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            if(policyDetail.Plan != null)
                foreach (var record in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
                {
                    if (record.Date <= applicableDate)
                        result += (int)record.Amount;
                }
            return result;
        }

        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25m;
        }
        /// <summary>
        /// A flat 50, which the highlights describe as 50 per 1000 per year.
        /// </summary>
        public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 50;
        }
        /// <summary>
        /// Helper.Age from Doc plus one is used as the policy year, so the bonus factor is zero in
        /// years one and two.
        /// </summary>
        protected override decimal GsvBonusFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 <= 2)
                return 0;
            return base.GsvBonusFactor(policyDetail, calculationOn);
        }
        /// <summary>
        /// 125% of basic sum assured, so Sa 200000 gives 250000, the same ratio as DeathMultiplier.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return policyDetail.Sa * 1.25m;
        }
        /// <summary>
        /// A lapsed policy gets a cut-off the day before Doc, before commencement; every other
        /// status uses the base cut-off.
        /// </summary>
        protected override DateTime GaUpto(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Status(calculationOn) == PolicyStatus.Lapsed)
                return policyDetail.Doc.AddDays(-1);
            return base.GaUpto(policyDetail, calculationOn);
        }

        /// <summary>
        /// Year 2 gives 0.30 and year 3 gives 0.35, and the last two years (Term and Term minus 1)
        /// give 0.90. Any other year uses the table percentage divided by 100. For term 20, year 19
        /// gives 0.9 and year 10 gives SurrenderGsvService.Factor(914, 20, 10) / 100. With terms of
        /// 15 to 20 the early and final checks never overlap.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (age == 2)
                return 0.3m;
            else if (age == 3)
                return 0.35m;
            else if (age == policyDetail.Term || age == policyDetail.Term - 1)
                return 0.9m;
            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, age) / 100;
        }
    }
}
