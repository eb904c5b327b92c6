/*
 * Defines the rule set for plan 815 by overriding hooks of LicPlanNew: most members return fixed
 * limits or hand off to shared helpers, while loan factor, survival payouts, special surrender
 * value and policy expiry are worked out here from PolicyDetail. Special surrender value combines
 * the base calculation with a paid-up adjustment priced from surrender table "2A", read through a
 * surrender service the constructor builds itself. LicPlan815Validator registers named rules that
 * check a PolicyDetail against the limits this plan exposes through x.Plan.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan815 : LicPlanNew, IWholelife, IPlan, IEndowment
    {
        /// <summary>
        /// Built in the constructor from a container-resolved repository, separate from the
        /// surrenderService handed to the base; WholeLifeSurrenderFactor is its only reader.
        /// </summary>
        private ISurrenderService _surrenderService;

        public LicPlan815(IBasicPremiumService basicPremiumService, IBonusService bonusService,
            IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            // ISurrenderRepository must be registered with the MvvmCross container before any
            // instance is constructed, because the resolve runs at construction time.
            var surrenderRepo = Mvx.Resolve<ISurrenderRepository>();
            _surrenderService = new SurrenderService(surrenderRepo);
        }

        public override int Id => 815;

        public override string No => "815";

        public override string Name => "New Jeevan Anand";

        public override DateTime StartDate => new DateTime(2014, 1, 8);

        public override int MinEntryAge => 18;

        public override int MaxEntryAge => 50;

        public override int MinTerm()
        {
            return 15;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 35;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Ppt uses this as the ceiling on age plus term, and the validator applies the same 75 as
        /// a literal.
        /// </summary>
        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType => "815";

        protected override string FabType => "ENP";

        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// Premium rates are looked up under the plan's own Id, 815.
        /// </summary>
        public override int PremiumRateType => Id;

        /// <summary>
        /// The ppt argument is ignored, so every PPT offers the same five modes; a new list is
        /// built on each call.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Core.Mode>(new[] {Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS});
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
            return TalsaRo.Core.Helpers.SaRebate.NewJeevanAnand(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable => "1";

        /// <summary>
        /// Both GSV lookups use the 814 tables rather than tables keyed by this plan's Id.
        /// </summary>
        protected override int GsvType => 814;

        protected override int GsvBonusType => 814;

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs three full years of premium and a calculation date strictly before
            // MaxFupPossible; a date equal to it refuses the loan.
            return policyDetail.PremiumPaidInYears >= 3 &&
                   calculationOn < policyDetail.MaxFupPossible;
        }

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Premium years and policy years completed must each reach three, so a policy with
            // three years paid but under three years elapsed gets no GSV.
            return policyDetail.PremiumPaidInYears >= 3 &&
                            policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal result = 0;
            // Statuses not listed in either group, such as Lapsed, fall through and return 0.
            switch (policyDetail.Status(calculationOn))
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.Matured:

                    // Term bands are contiguous, so every term gets a factor: for example an
                    // in-force policy with Term 25 gets 0.8, and one with Term 33 gets 0.6.
                    if (policyDetail.Term <= 23) result = 9/10m;
                    else if (policyDetail.Term >= 24 && policyDetail.Term <= 27) result = 8/10m;
                    else if (policyDetail.Term >= 28 && policyDetail.Term <= 31) result = 7/10m;
                    else if (policyDetail.Term >= 32) result = 6/10m;

                    break;
                case PolicyStatus.MaturedPaidup:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:

                    // Paid-up factors sit one tenth below the in-force factor for the same band:
                    // 0.8, 0.7, 0.6 and 0.5; Term 25 paid-up gives 1 - 0.3 = 0.7.
                    if (policyDetail.Term <= 23) result = 1-(2/10m);
                    else if (policyDetail.Term >= 24 && policyDetail.Term <= 27) result = 1-(3/10m);
                    else if (policyDetail.Term >= 28 && policyDetail.Term <= 31) result = 1-(4/10m);
                    else if (policyDetail.Term >= 32) result = 1-(5/10m);

                    break;
            }
            return result;
        }

        protected override IList<NavigationEntities.RiderApplicable> GetRiders()
        {
            // Only the first rider is added automatically; the other two are optional. Each call
            // looks the riders up again through RiderService.
            return new List<NavigationEntities.RiderApplicable>
            {
                new NavigationEntities.RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false
                },
                new NavigationEntities.RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt = false
                },
                new NavigationEntities.RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.CinRiderId),
                    AutoAdd = false,
                    Inbuilt = false
                }
            };
        }

        /// <summary>
        /// A fresh validator is created on every read.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan815Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Anand(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{Field = Field.Holder, Required = true},
                new RequiredFieldRecord{Field = Field.Term, Required = true},
                new RequiredFieldRecord{Field = Field.Mode, Required = true},
                new RequiredFieldRecord{Field = Field.Sa, Required = true},
            };
        }

        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Pays only when calculationOn exactly equals one of two dates and returns 0 on every
            // other date. Example: Sa 200000, Age 30, Ppt 20 gives Sa plus vested bonus plus FAB
            // at Doc + 20 years, and 200000 at Doc + 70 years.
            var status = policyDetail.Status(calculationOn);
            long survivalAmount = 0;

            // The comparison is exact DateTime equality, so a time-of-day component on
            // calculationOn makes the match fail.
            if (calculationOn == Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
            {
                switch (status)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        // Lapsed, paid-up and extended-concession policies get nothing at the end
                        // of the PPT; every other status falls to the default branch and receives
                        // the full amount.
                        survivalAmount = 0;
                        break;
                    default:
                        survivalAmount = policyDetail.Sa + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
                        break;
                }
            }
            else if (calculationOn == Helper.AddYears(policyDetail.Doc, 100-policyDetail.Age))
            {
                // This branch is reached only when the date is not also the end of the PPT. It
                // pays only Sa, with no bonus and no status check.
                survivalAmount = policyDetail.Sa;
            }
            return survivalAmount;
        }

        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var data = new List<int>();
            // Returns either a single entry equal to term or an empty list. Age 45 with term 30
            // reaches 75 and gives [30]; age 46 with term 30 gives an empty list. accumulationTerm
            // and survivalBenefitOption are ignored.
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                data.Add(term);
            }
            return data;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) {
            return Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            // Sum under consideration is 125% of Sa, for example 250000 for Sa 200000, matching
            // the 1.25 death multiplier below.
            return policyDetail.Sa * 1.25m;
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        public override long RiskCoverAfterMaturity(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Returns Sa for any calculation date.
            return policyDetail.Sa;
        }

        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25m;
        }

        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            int age = policyDetail.HolderAge;
            // Cover runs to holder age 100. A holder aged 35 gets an expiry date 65 years after
            // Doc.
            int term = 100 - age;
            return Helper.AddYears(policyDetail.Doc, term);
        }

        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long result = 0;
            // Zero is returned unless calculationOn is on or after Doc and both years completed
            // and premium years reach SsvApplicableFromYear.
            if (calculationOn >= policyDetail.Doc && policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail) && policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
            {
                // Despite its name, vestedBonus holds the paid-up value; it drives the adjustment
                // and, after the PPT, the whole result.
                var vestedBonus = PaidupValue(policyDetail, calculationOn, includeFractionYear);
                // Before the end of the PPT the result is the base special surrender value plus an
                // adjustment; on or after that date the base value is not used.
                if (calculationOn < policyDetail.Doc.AddYears(policyDetail.Ppt))
                {
                    double adjustmentFactor = 0;
                    if (vestedBonus > 0)
                    {
                        decimal h = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
                        // ageAtEntry holds the age Age returns for the date Ppt years after Doc,
                        // not the age at Doc. It selects the row of the whole-life factor table.
                        int ageAtEntry = Age(policyDetail, Helper.AddYears(policyDetail.Doc, policyDetail.Ppt));
                        var wholelifeFactor = WholeLifeSurrenderFactor(policyDetail.Doc, policyDetail.Fup, calculationOn, policyDetail.Term, ageAtEntry);
                        // The exponent is negative, which discounts back to the present. With Ppt
                        // 20 and h 12.5 it is -7.5, and 1.08^-7.5 is about 0.56.
                        decimal powTerm = (-1) * (policyDetail.Ppt - h);
                        adjustmentFactor = vestedBonus * Math.Pow(1.08, (double)powTerm) * wholelifeFactor / 100;
                    }

                    // The double overload of Math.Round rounds midpoints to even, and the cast to
                    // long drops nothing further after rounding to 0 places.
                    result = (long)Math.Round(base.SpecialSurrenderValue(policyDetail, calculationOn, includeFractionYear) + adjustmentFactor, 0);
                }
                else
                {
                    if (vestedBonus > 0)
                    {
                        // After the PPT the factor row uses the current age instead of the age at
                        // the end of the PPT.
                        int age = Age(policyDetail, calculationOn);
                        var factor = WholeLifeSurrenderFactor(policyDetail.Doc, policyDetail.Fup, calculationOn, policyDetail.Term, age);
                        result = (long)Math.Round(vestedBonus * factor / 100, 0);
                    }
                }
            }
            return result;
        }

        public double WholeLifeSurrenderFactor(DateTime doc, DateTime fup, DateTime calculationOn, int term, int age)
        {
            // The half-year duration is clamped to 6 through 10, so 3.5 is looked up as 6 and 12
            // as 10; fup and term are not used.
            decimal h = Helper.AgeHalfYear(doc, calculationOn);
            if (h > 10)
                h = 10;
            else if (h < 6)
                h = 6;

            // Surrender table "2A" is fixed here, independent of SurrenderTable, and goes through
            // the privately built service.
            return (double) _surrenderService.SurrenderFactor("2A", age, h);
        }

        protected override IList<string> GetHighlights() {
            // Static display text, rebuilt on each call.
            return new List<string>{
                "Plan is a unique combination of whole life & Endowment Assurance Plan.",
                "At the end of the premium paying term, Sum Assured plus Bonus is payable with Final Additional Bonus if any.",
                "Higher of 125% of the Basic Sum Assured or 10 times of Annualised Premium along with accumulated bonus and final additional bonus (if any), is paid if death occurs during the policy term.",
                "If death occurs after policy term, Basic Sum Assured is paid.",
                "Even after Premium Paying Term is ove, risk cover continues till death of the policy holder.",
                "Accident Death & Disability benefit rider is available"
            };
        }

        public override string HighlightsImage {
            get {
                return "familystate.png";
            }
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn) {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime EndDate => new DateTime(2020, 1, 31);

        /// <summary>
        /// Explicit interface implementation that forwards to the inherited GaAmountCashValue, so
        /// callers holding an IPlan reach the same calculation.
        /// </summary>
        decimal IPlan.GaAmountCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear) {
            return GaAmountCashValue(policyDetail, calculationOn, includeFractionYear);
        }
    }

    public class LicPlan815Validator: EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Each rule is stored under a string key; message texts hard-code 18, 50, 75, 15 to 35,
        /// 100000 and 5000 instead of reading them from the plan.
        /// </summary>
        public LicPlan815Validator()
            : base()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                    "Empty Doc",
                    "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date",
                "Plan"));

            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18),
                    "Minimum Age must be >= 18 years last birthday",
                    "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                    "Age must be between 18 years completed and 50 near birthday",
                    "HolederDob"));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term+x.Age <= 75),
                    "Max Maturity Age must be 75 years (near birthday)",
                    "Term"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >=0),
                    "Term must be between 15 and 35",
                    "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt)>=0),
                    "PPT must be between 15 and 35",
                    "Ppt"));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode==Mode.All),
                    "Selected Mode not allowed under this plan",
                    "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    $"Sum Assured should be >= {100000}",
                    "Sa"));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                    $"Sa must be multiple of {5000}",
                    "Sa"));
        }
    }
}
