/*
 * Defines plan 834, a child plan with entry ages 0 to 12, where the term runs the child to age 25
 * and premiums stop five years before maturity. Premium rates come from four age-indexed tables,
 * one for each survival benefit option. Each option sets the share of sum assured paid at ages 20
 * to 24 and the share held back for maturity. SurvivalAmount is the core benefit calculation.
 * ReturnSchedule and SurvivalBenefitPaid both call it, and SurvivalBenefitPaid in turn reduces the
 * paid-up value and GSV taken from the base class. Loan, GSV and SSV eligibility all use the same
 * split: two years' premiums when Ppt is below 10, otherwise three.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    // Regular Premium child already covered under Old LIC Plan.
    public class LicPlan834 : LicPlanNew, IMoneyback, IChild, ISurvivalBenefitOption
    {
        /// <summary>
        /// Every service is handed to LicPlanNew unchanged; this class adds no state of its own.
        /// </summary>
        public LicPlan834(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(
                basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService,
                surrenderGsvService, surrenderGsvBonusService)
        {
        }

        /// <summary>
        /// The same number also serves as PremiumRateType below.
        /// </summary>
        public override int Id => 834;
        public override string No => "834";
        public override string Name => "Jeevan Tarun";

        public override DateTime StartDate => new DateTime(2015, 5, 18);
        /// <summary>
        /// Entry ages 0 to 12 inclusive; Term returns nothing for an age outside this range.
        /// </summary>
        public override int MinEntryAge => 0;
        public override int MaxEntryAge => 12;

        public override int MinTerm()
        {
            return 13;
        }

        /// <summary>
        /// Ignores the policy and always returns 25, the term an entry age of 0 produces.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 75000;
        }

        /// <summary>
        /// int.MaxValue leaves the sum assured with no practical upper limit.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// The age at which the policy matures; Term and Ppt both subtract from it, so changing it
        /// shifts both.
        /// </summary>
        public override int MaturityAge()
        {
            return 25;
        }

        protected override string BonusType => "834";
        protected override string FabType => "ENP";

        public override int PremiumRateType => Id;
        /// <summary>
        /// Ten, matching the "10 times of annualized premium" death cover in the highlights list.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// Yields at most one value, term minus 5, and only when the term is at least MinTerm and
        /// age plus term stays within MaturityAge. For example, age 5 with term 20 gives Ppt 15,
        /// while term 21 at that age gives an empty list. The accumulationTerm and option arguments
        /// do not affect the result.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm,
            SurvivalBenefitOption survivalBenefitOption)
        {
            var ppt = new List<int>();
            if (MinTerm() <= term)
                if (age + term <= MaturityAge())
                    ppt.Add(term - 5);
            return ppt;
        }

        /// <summary>
        /// The ppt argument is ignored, so every Ppt offers the same five modes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                Core.Mode.Yly,
                Core.Mode.Hly,
                Core.Mode.Qly,
                Core.Mode.MlyECS,
                Core.Mode.SSS
            };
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
            return Helpers.SaRebate.NewEndowment(policyDetail, calculationOn);
        }

        /// <summary>
        /// The step depends on the sum assured itself: up to 100000 it is 5000 (75000 passes), and
        /// above that it is 10000 (105000 fails, 110000 passes).
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Sa <= 100000) return 5000;
            return 10000;
        }

        /// <summary>
        /// The surrender table and the GSV keys reuse 814 rather than this plan's own number.
        /// </summary>
        protected override string SurrenderTable => "1";

        protected override int GsvType => 814;

        protected override int GsvBonusType => 814;

        /// <summary>
        /// Term 13 gives Ppt 8, so a loan needs two full years paid; term 25 gives Ppt 20, so it
        /// needs three.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.Ppt < 10
                ? policyDetail.PremiumPaidInYears >= 2
                : policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// Returns 0.9 for in-force and fully paid-up policies and 0.8 for the three paid-up and
        /// concession statuses. Any other status, such as Lapsed, falls through to 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loanFactor = 0M;

            var status = policyDetail.Status(calculationOn);
            if (status == Core.PolicyStatus.Inforce || status == Core.PolicyStatus.FullyPaidup)
                loanFactor = 0.9M;
            else if (status == Core.PolicyStatus.MaturedPaidup || status == Core.PolicyStatus.Paidup ||
                     status == Core.PolicyStatus.ExtendedClaimConcession)
                loanFactor = 0.8M;
            return loanFactor;
        }

        /// <summary>
        /// Offers only the premium waiver rider, as optional: it is neither added automatically nor
        /// built in.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false},
            };
        }

        /// <summary>
        /// Each read constructs a new validator instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan834Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// The survival benefit option is required because the premium rate and every benefit
        /// amount depend on it.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.Proposer, Required = true},
                new RequiredFieldRecord {Field = Field.Mode, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true},
                new RequiredFieldRecord {Field = Field.SurvivalBenefitOption, Required = true}
            };
        }

        /// <summary>
        /// Instalment dates fall at Doc plus (20 − HolderAge) through (24 − HolderAge) years, that
        /// is, when the child reaches ages 20 to 24. For example, HolderAge 5 gives Doc + 15
        /// through Doc + 19 years. Matching uses DateTime equality, so any other date, including a
        /// time-of-day difference, returns 0. With Sa 100000 under Option4 (15%), each instalment
        /// is 15000. Maturity then pays 100000 × (1 − 0.75) = 25000 plus vested bonus and FAB.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            long survivalBenefit = 0;
            var survivalBenefitPercentage = SurvivalBenefitPercentage(policyDetail);
            if (
                calculationOn == Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 21 - policyDetail.HolderAge) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 23 - policyDetail.HolderAge) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 24 - policyDetail.HolderAge)
            )
            {
                // At an instalment date, a lapsed, paid-up or extended-concession status pays
                // nothing.
                if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup ||
                    status == PolicyStatus.ExtendedClaimConcession)
                    survivalBenefit = 0;
                else
                    survivalBenefit =
                        (long) decimal.Round(policyDetail.Sa * survivalBenefitPercentage);
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // Maturity pays the sum assured left after the five instalments, plus bonuses. It
                // does not check status, unlike the instalment branch.
                survivalBenefit =
                    (long) decimal.Round(
                        policyDetail.Sa * (decimal.One - survivalBenefitPercentage * 5) +
                        VestedBonus(policyDetail, calculationOn) +
                        FabAmount(policyDetail, calculationOn));
            }

            return survivalBenefit;
        }

        /// <summary>
        /// Produces six records: one for each of ages 20 to 24, then maturity. Fup is temporarily
        /// raised to MaxFupPossible so each SurvivalAmount is evaluated as if premiums were paid as
        /// far as possible.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var paymentRecord = new List<PaymentRecord>();
            DateTime originalFup = policyDetail.Fup;
            // The finally block puts the caller's Fup back even if a benefit calculation throws,
            // because the PolicyDetail is shared with the caller.
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                SurvivalBenefitPercentage(policyDetail);
                var x = 20;
                while (x <= 24)
                {
                    // Same date formula SurvivalAmount tests against, so each computed date hits
                    // its equality check exactly.
                    DateTime yyyy = Helper.AddYears(policyDetail.Doc, x - policyDetail.HolderAge);
                    paymentRecord.Add(
                        new PaymentRecord
                        {
                            Date = yyyy,
                            Amount = SurvivalAmount(policyDetail, yyyy)
                        });
                    ++x;
                }

                paymentRecord.Add(
                    new PaymentRecord
                    {
                        Date = policyDetail.MaturityDate,
                        Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                    });
            }
            finally
            {
                policyDetail.Fup = originalFup;
            }

            return paymentRecord;
        }

        /// <summary>
        /// A vesting age of 18; the date itself comes from the shared Vesting834 helper.
        /// </summary>
        public override int VestingAge => 18;

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Vesting834(policyDetail);
        }

        /// <summary>
        /// Deducts the survival instalments already due by calculationOn from the inherited paid-up
        /// value.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.PaidupValue(policyDetail, calculationOn, includeFractionYear) -
                   SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Sums SurvivalAmount for each instalment date on or before calculationOn. Each amount is
        /// evaluated at its own date, so status at that date decides whether it counts. For
        /// example, a date between the second and third instalments adds two instalments.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long survivalBenefitPaid = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge))
                survivalBenefitPaid +=
                    SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 21 - policyDetail.HolderAge))
                survivalBenefitPaid +=
                    SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 21 - policyDetail.HolderAge));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge))
                survivalBenefitPaid +=
                    SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 23 - policyDetail.HolderAge))
                survivalBenefitPaid +=
                    SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 23 - policyDetail.HolderAge));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 24 - policyDetail.HolderAge))
                survivalBenefitPaid +=
                    SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 24 - policyDetail.HolderAge));

            return survivalBenefitPaid;
        }

        /// <summary>
        /// Deducts instalments already paid and clamps the result at zero, so a large payout never
        /// yields a negative GSV.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            var gsv = base.GsvCalculation(policyDetail, calculationOn, includeFractionYear);
            gsv -= SurvivalBenefitPaid(policyDetail, calculationOn);
            return Math.Max(0, gsv);
        }


        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.AmulyaJeevan(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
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
        /// Static descriptive text; the loan and death-cover lines mirror LoanAllowed and
        /// DeathMultiplier.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Regular Premium, Non Unit Linked, Children Plan.",
                "Besides offering risk cover, also offers payment of Sum Assured in installments.",
                "Depending upon the option selected certain amount of Sum Assured is paid as Survival Benefit during age 20 to 24 years.  Maturity is paid at the end of age 25.",
                "If the child dies after commencement of the Risk, but before maturity, 'Sum Assured on Death' and vested Simple Reversionary Bonuses and Final Additional Bonus, if any, shall be payable.",
                "'Sum Assured on Death' is defined as higher of 10 times of annualized premium or Absolute amount assured to be paid on death i.e. 125% of Basic Sum assured. This death benefit shall not be less than 105% of the total premiums paid as on date of death.",
                "Premium Waiver Benefit is available on payment of extra premium.",
                "Survival Benefit already paid, if any, is not deducted in case of death claim.",
                "Loan Available After payment of 2 years premium where Premium Paying Term is less than 10 years & 3 years in other cases."
            };
        }

        public override string HighlightsImage => "childstate.png";
        public override bool NearBirthday => false;

        /// <summary>
        /// Returns one term, MaturityAge minus Age, when the age is within entry limits: age 0
        /// gives 25 and age 12 gives 13. The MaxTerm check cannot reject an in-range age because 25
        /// − 0 is the largest possible term. An out-of-range age returns an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                var term = MaturityAge() - policyDetail.Age;
                if (term <= MaxTerm(policyDetail))
                    terms.Add(term);
            }

            return terms;
        }


        /// <summary>
        /// Ages up to 6 start risk two years after Doc, minus a day. Age 7 starts one year after
        /// Doc, minus a day, since 8 − 7 = 1. Age 8 and above start on Doc. Both early branches end
        /// the day before an anniversary.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = policyDetail.Age;
            if (age <= 6)
                return policyDetail.Doc.AddYears(2).AddDays(-1);
            if (age < 8)
                return policyDetail.Doc.AddYears(8 - age).AddDays(-1);
            return policyDetail.Doc;
        }

        /// <summary>
        /// Before risk starts, cover equals the premiums scheduled on or before the earlier of Fup
        /// and calculationOn. Each amount is truncated to int as it is added, and a null Plan gives
        /// 0.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int totalPrem = 0;
            DateTime accountedFup =
                new DateTime(
                    (policyDetail.Fup.Ticks < calculationOn.Ticks ? policyDetail.Fup : calculationOn).Ticks);
            if (policyDetail.Plan != null)
                foreach (var yyyy in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
                    if (yyyy.Date <= accountedFup)
                        totalPrem += (int) yyyy.Amount;

            return totalPrem;
        }

        #region ISurvivalBenefitOption implementation

        /// <summary>
        /// Options 2, 3 and 4 map to 5%, 10% and 15% of sum assured per instalment; Option1 and any
        /// other value give 0.
        /// </summary>
        decimal SurvivalBenefitPercentage(PolicyDetail policyDetail)
        {
            var percentage = 0M;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                percentage = 0.0M;
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
                percentage = 0.05M;
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
                percentage = 0.10M;
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
                percentage = 0.15M;

            return percentage;
        }

        /// <summary>
        /// Sum assured on death is 125% of the basic sum assured, per the highlights.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25M;
        }

        /// <summary>
        /// Returns 0 once the policy year, computed as completed years from Doc plus one, exceeds
        /// Ppt. For example, with Ppt 15 the sixteenth year charges nothing. Otherwise the rate
        /// comes from the chosen option's table, and a null policy or an unknown option gives 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var premiumRate = 0M;
            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                    return 0M;
                if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                    premiumRate = PremiumRateForOption1(policyDetail, calculationOn);
                else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
                    premiumRate = PremiumRateForOption2(policyDetail, calculationOn);
                else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
                    premiumRate = PremiumRateForOption3(policyDetail, calculationOn);
                else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
                    premiumRate = PremiumRateForOption4(policyDetail, calculationOn);
            }

            return premiumRate;
        }

        /// <summary>
        /// Rates are indexed by entry age 0 to 12; any other age leaves the rate at 0.
        /// </summary>
        decimal PremiumRateForOption1(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = policyDetail.Age;
            var premiumRate = 0M;
            switch (age)
            {
                case 0:
                    premiumRate = 44.8M;
                    break;
                case 1:
                    premiumRate = 47.0M;
                    break;
                case 2:
                    premiumRate = 49.6M;
                    break;
                case 3:
                    premiumRate = 52.55M;
                    break;
                case 4:
                    premiumRate = 55.95M;
                    break;
                case 5:
                    premiumRate = 59.9M;
                    break;
                case 6:
                    premiumRate = 63.65M;
                    break;
                case 7:
                    premiumRate = 69.15M;
                    break;
                case 8:
                    premiumRate = 75.65M;
                    break;
                case 9:
                    premiumRate = 83.2M;
                    break;
                case 10:
                    premiumRate = 92.35M;
                    break;
                case 11:
                    premiumRate = 99.5M;
                    break;
                case 12:
                    premiumRate = 112.7M;
                    break;
            }

            return premiumRate;
        }

        /// <summary>
        /// Same age range as Option1 with higher rates; for example, age 5 gives 61.6 against 59.9.
        /// </summary>
        decimal PremiumRateForOption2(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = policyDetail.Age;
            var premiumRate = 0M;
            switch (age)
            {
                case 0:
                    premiumRate = 45.8M;
                    break;
                case 1:
                    premiumRate = 48.1M;
                    break;
                case 2:
                    premiumRate = 50.8M;
                    break;
                case 3:
                    premiumRate = 53.9M;
                    break;
                case 4:
                    premiumRate = 57.5M;
                    break;
                case 5:
                    premiumRate = 61.6M;
                    break;
                case 6:
                    premiumRate = 65.5M;
                    break;
                case 7:
                    premiumRate = 71.25M;
                    break;
                case 8:
                    premiumRate = 78.0M;
                    break;
                case 9:
                    premiumRate = 85.9M;
                    break;
                case 10:
                    premiumRate = 95.4M;
                    break;
                case 11:
                    premiumRate = 102.9M;
                    break;
                case 12:
                    premiumRate = 116.65M;
                    break;
            }

            return premiumRate;
        }

        /// <summary>
        /// Same shape again; each age's rate sits between Option2 and Option4.
        /// </summary>
        decimal PremiumRateForOption3(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = policyDetail.Age;
            var premiumRate = 0M;
            switch (age)
            {
                case 0:
                    premiumRate = 46.8M;
                    break;
                case 1:
                    premiumRate = 49.2M;
                    break;
                case 2:
                    premiumRate = 52.05M;
                    break;
                case 3:
                    premiumRate = 55.3M;
                    break;
                case 4:
                    premiumRate = 59.0M;
                    break;
                case 5:
                    premiumRate = 63.35M;
                    break;
                case 6:
                    premiumRate = 67.4M;
                    break;
                case 7:
                    premiumRate = 73.4M;
                    break;
                case 8:
                    premiumRate = 80.4M;
                    break;
                case 9:
                    premiumRate = 88.55M;
                    break;
                case 10:
                    premiumRate = 98.5M;
                    break;
                case 11:
                    premiumRate = 106.3M;
                    break;
                case 12:
                    premiumRate = 120.6M;
                    break;
            }

            return premiumRate;
        }


        /// <summary>
        /// Highest of the four tables; for example, age 12 gives 124.6 against 112.7 under Option1.
        /// </summary>
        decimal PremiumRateForOption4(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = policyDetail.Age;
            var premiumRate = 0M;
            switch (age)
            {
                case 0:
                    premiumRate = 47.8M;
                    break;
                case 1:
                    premiumRate = 50.3M;
                    break;
                case 2:
                    premiumRate = 53.25M;
                    break;
                case 3:
                    premiumRate = 56.65M;
                    break;
                case 4:
                    premiumRate = 60.55M;
                    break;
                case 5:
                    premiumRate = 65.05M;
                    break;
                case 6:
                    premiumRate = 69.3M;
                    break;
                case 7:
                    premiumRate = 75.5M;
                    break;
                case 8:
                    premiumRate = 82.75M;
                    break;
                case 9:
                    premiumRate = 91.25M;
                    break;
                case 10:
                    premiumRate = 101.55M;
                    break;
                case 11:
                    premiumRate = 109.7M;
                    break;
                case 12:
                    premiumRate = 124.6M;
                    break;
            }

            return premiumRate;
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.PaidUpJeevanTarun(policyDetail, calculationOn);
        }

        /// <summary>
        /// Needs both the premium years paid and the policy years elapsed to reach 2 when Ppt is
        /// below 10, or 3 otherwise.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.Ppt < 10 ? 
                   (policyDetail.PremiumPaidInYears >= 2 && !(policyDetail.YearsCompleted(calculationOn) < 2)) :
                   (policyDetail.PremiumPaidInYears >= 3 && !(policyDetail.YearsCompleted(calculationOn) < 3));
        }

        /// <summary>
        /// Uses the same 2-or-3 split as GSV and loan eligibility.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return policyDetail.Ppt < 10 ? 2 : 3;
        }

        /// <summary>
        /// Lists the four options in order; Id is the value that SurvivalBenefitPercentage and
        /// PremiumRate branch on.
        /// </summary>
        public IList<SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail)
        {
            return new List<SurvivalBenefitOptionRecord>
            {
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option1,
                    Name = "Option 1 - No Survival Benefit"
                },
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option2,
                    Name = "Option 2 - 5% for 5 years"
                },
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option3,
                    Name = "Option 3 - 10% for 5 yeaers"
                },
                new SurvivalBenefitOptionRecord
                {
                    Id = SurvivalBenefitOption.Option4,
                    Name = "Option 4 - 15% for 5 years"
                }
            };
        }

        /// <summary>
        /// Defaults to the largest payout option.
        /// </summary>
        public SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail)
        {
            return SurvivalBenefitOption.Option4;
        }

        /// <summary>
        /// Any id outside the four options returns "Not Applicable".
        /// </summary>
        public string SurvivalBenefitOptionName(SurvivalBenefitOption id)
        {
            if (id == SurvivalBenefitOption.Option1)
                return "Option 1 - No Survival Benefit";
            if (id == SurvivalBenefitOption.Option2)
                return "Option 2 - 5% for 5 years";
            if (id == SurvivalBenefitOption.Option3)
                return "Option 3 - 10% for 5 years";
            if (id == SurvivalBenefitOption.Option4)
                return "Option 4 - 15% for 5 years";
            return "Not Applicable";
        }

        /// <summary>
        /// Builds a temporary policy dated today for a holder born age years ago, then prices each
        /// term and Ppt the plan allows. Since Term and Ppt each return at most one value, the
        /// result has at most one record. Term and Ppt are written onto the shared PolicyDetail
        /// before each PremiumRate call because the rate reads them from there.
        /// </summary>
        public IList<BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender)
        {
            var records = new List<BasicPremium>();
            var policyDetail = new PolicyDetail
            {
                Plan = this,
                Doc = DateTime.Today,
                Holder = new Member
                {
                    Name = "Holder",
                    Dob = DateTime.Today.AddYears(-age),
                    Gender = gender
                },
                SurvivalBenefitOption = option
            };
            foreach (var term in Term(policyDetail))
            {
                foreach (var ppt in Ppt(age, term, 0, option))
                {
                    policyDetail.Term = term;
                    policyDetail.Ppt = ppt;
                    records.Add(new BasicPremium
                    {
                        PlanId = Id,
                        Term = term,
                        Ppt = ppt,
                        Age = age,
                        Rate = PremiumRate(policyDetail, DateTime.Today)
                    });
                }
            }

            return records;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        #endregion

        public override DateTime EndDate => new DateTime(2020, 1, 31);
    }
}
