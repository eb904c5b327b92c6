/*
 * Defines one children's savings plan by overriding the base plan's fixed limits and benefit
 * rules, plus a validator that checks a PolicyDetail against those limits. Entry ages run from 0
 * to 12, and the term is whatever brings the holder to age 25, so it falls between 13 and 25.
 * SurvivalAmount pays 20% of Sa on the dates the holder reaches 18, 20 and 22, and 40% plus
 * bonuses at maturity. ReturnSchedule lists those four payouts, and SurvivalBenefitPaid sums the
 * ones already reached. PaidupValue, GsvCalculation and SsvCalculation subtract that sum, so
 * surrender and paid-up values net out money already returned.
 */
namespace TalsaRo.Core.Entities.Plans
{
    using TalsaRo.Core.Entities.Rules;
    using TalsaRo.Core.Entities.Specifications;
    using TalsaRo.Core.Helpers;
    using TalsaRo.Core.NavigationEntities;
    using TalsaRo.Core.Services;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Every constructor service goes straight to the base class, and the plan keeps no fields of
    /// its own, so each member works only from the PolicyDetail it receives.
    /// </summary>
    public class LicPlan932 : LicPlanNew, IMoneyback, IChild
    {
        public LicPlan932(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService,
            IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id
        {
            get
            {
                return 932;
            }
        }

        public override string No
        {
            get
            {
                return "932";
            }
        }

        public override string Name
        {
            get
            {
                return "New Children Money Back";
            }
        }

        public override DateTime StartDate
        {
            get
            {
                return new DateTime(2020, 2, 1);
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
                return 12;
            }
        }

        /// <summary>
        /// 13 is MaturityAge 25 minus MaxEntryAge 12, which is the shortest term Term can return.
        /// </summary>
        public override int MinTerm()
        {
            return 13;
        }

        /// <summary>
        /// 25 is MaturityAge 25 minus MinEntryAge 0, which is the longest term Term can return.
        /// </summary>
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
            // int.MaxValue leaves no practical upper limit, so the SAWithinRange rule in effect
            // checks only the minimum.
            return int.MaxValue;
        }

        /// <summary>
        /// This age bounds Term, Ppt and the MaturityUptoAge validation rule together.
        /// </summary>
        public override int MaturityAge()
        {
            return 25;
        }

        protected override string BonusType
        {
            get
            {
                return "932";
            }
        }

        protected override string FabType
        {
            get
            {
                return "ENP";
            }
        }

        /// <summary>
        /// This number differs from Id, so premium rate lookups are keyed separately from this
        /// plan's own number.
        /// </summary>
        public override int PremiumRateType
        {
            get
            {
                return 832;
            }
        }

        /// <summary>
        /// 7 is the same multiple of annualised premium that the highlights text states for Sum
        /// Assured on Death.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium
        {
            get
            {
                return 7;
            }
        }

        /// <summary>
        /// The premium paying term always equals the term. The list holds the term when it is at
        /// least MinTerm and age plus term does not pass MaturityAge; otherwise it is empty.
        /// Example: age 5 and term 20 give [20], while age 5 and term 21 give an empty list because
        /// 26 exceeds 25. accumulationTerm and survivalBenefitOption are not used.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var results = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
                results.Add(term);
            return results;
        }

        /// <summary>
        /// The same five modes are offered for any ppt. The validator's mode rule checks the
        /// policy's Mode against this list.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
        }

        /// <summary>
        /// Tax, mode rebate and Sa rebate all come from shared helpers rather than plan-specific
        /// formulas.
        /// </summary>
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
        /// The SAMultipleOf validation rule reads this value, so Sa 150000 passes and 155000 fails.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }

        protected override string SurrenderTable
        {
            get
            {
                return "1";
            }
        }

        protected override int GsvType
        {
            get
            {
                return 814;
            }
        }

        protected override int GsvBonusType
        {
            get
            {
                return 814;
            }
        }

        /// <summary>
        /// The loan is allowed only after two full years of premium, which matches the last
        /// highlight line.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 2;
        }

        /// <summary>
        /// factor starts at 0, so any status not named here, such as Lapsed, gives no loan.
        /// In-force and fully paid-up policies get 0.9, and the paid-up group gets 0.8.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                factor = 0.9M;
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
                factor = 0.8M;

            return factor;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // The plan offers a single rider, which is neither added automatically nor built in.
            return new List<RiderApplicable>()
            {
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false }
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                // Each read builds a new validator instance.
                return new LicPlan932Validator();
            }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            // Four fields are marked required. The list is rebuilt on every call.
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() { Field = Field.Holder, Required = true },
                new RequiredFieldRecord() { Field = Field.Proposer, Required = true },
                new RequiredFieldRecord() { Field = Field.Mode, Required = true },
                new RequiredFieldRecord() { Field = Field.Sa, Required = true }
            };
        }

        /// <summary>
        /// Pays only on exact dates: the anniversaries of Doc when HolderAge reaches 18, 20 and 22,
        /// and the maturity date. Any other date gives 0. Example: with HolderAge 8, the survival
        /// dates are Doc plus 10, 12 and 14 years.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            long result = 0;
            if (calculationOn == Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge) ||
                            calculationOn == Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge) ||
                            calculationOn == Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge))
            {
                // Lapsed, paid-up and extended-concession policies get nothing on a survival date,
                // and every other status gets 20% of Sa. Example: Sa 500000 gives 100000, rounded
                // to a whole number.
                switch (status)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        result = 0;
                        break;
                    default:
                        result = (long)Math.Round(policyDetail.Sa * 0.2D);
                        break;
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // Status is not checked at maturity. The payout is 40% of Sa plus vested bonus and
                // FAB, so Sa 500000 gives 200000 plus those bonus amounts.
                result = (long)Math.Round(policyDetail.Sa * 0.4D + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn));
            }

            return result;
        }

        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var schedule = new List<PaymentRecord>();
            // The real Fup is saved first. Every amount below is computed with Fup set to
            // MaxFupPossible, and the finally block puts the saved value back even if a
            // calculation throws. The caller's PolicyDetail therefore ends with the Fup it came in
            // with.
            var actualFup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // There are always four records, in date order: the three survival dates and then
                // maturity.
                var date = Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge);
                schedule.Add(new PaymentRecord() { Date = date, Amount = SurvivalAmount(policyDetail, date) });

                date = Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge);
                schedule.Add(new PaymentRecord() { Date = date, Amount = SurvivalAmount(policyDetail, date) });

                date = Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge);
                schedule.Add(new PaymentRecord() { Date = date, Amount = SurvivalAmount(policyDetail, date) });

                schedule.Add(new PaymentRecord() { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });
            }
            finally
            {
                policyDetail.Fup = actualFup;
            }
            return schedule;
        }

        public override int VestingAge
        {
            get
            {
                return 18;
            }
        }

        /// <summary>
        /// The vesting date comes from a shared rule, while VestingAge above stays 18.
        /// </summary>
        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Entities.Plans.Common.VestingDate.Vesting832(policyDetail);
        }

        /// <summary>
        /// Survival benefits already paid are taken off the base paid-up value. Example: a base
        /// value of 300000 after two payouts of 100000 gives 100000.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.PaidupValue(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Adds SurvivalAmount at each of the three survival dates that calculationOn has reached,
        /// using the status on that date to set each amount. The maturity payout is never part of
        /// this sum.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long result = 0;

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge))
                result += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge));

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge))
                result += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge));

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge))
                result += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge));

            return result;
        }

        /// <summary>
        /// As with PaidupValue, survival benefits already paid are taken off the base guaranteed
        /// surrender value.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Commission and bonus commission rates come from shared helpers.
            return Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            // Back-date suggestion and month counting both use the lean-period rules from
            // BackDating.
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        /// <summary>
        /// Plain display strings. Nothing in the code reads their content.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Regular Premium, Non Unit Linked, Children Plan",
                "20% of Sum Assured is paid as Survival Benefit at the end of Age 18, 20 and 22 years. 40% is paid at the end of Age 25.",
                "If the child dies after commencement of the Risk, but before maturity, 'Sum Assured on Death'  along with Bonuses and Final Additional Bonus, if any, shall be payable.",
                "'Sum Assured on Death' is defined as higher of 7 times of annualized premium or Basic Sum assured. This death benefit shall not be less than 105% of the total premiums paid as on date of death.",
                "Premium Waiver Benefit is available on payment of extra premium.",
                "Survival Benefit already paid, if any, is not deducted in case of death claim.",
                "Loan Available After payment of 2 years premium."
            };
        }

        public override string HighlightsImage
        {
            get
            {
                return "childstate.png";
            }
        }

        public override bool NearBirthday
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns one term, MaturityAge minus Age, when Age is within the entry limits; otherwise
        /// the list is empty. Example: Age 4 gives [21], and Age 13 gives an empty list. The
        /// MaxTerm check always holds here, since Age is at least 0.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var result = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                var term = MaturityAge() - policyDetail.Age;
                if (term <= MaxTerm(policyDetail))
                    result.Add(term);
            }
            return result;
        }

        /// <summary>
        /// Risk starts later for young children. Age 6 or below starts one day before the second
        /// anniversary of Doc, age 7 starts one day before Doc plus 8 minus 7 years, and age 8 or
        /// above starts on Doc. Example: age 3 gives Doc plus 2 years minus 1 day, and age 7 gives
        /// Doc plus 1 year minus 1 day. Age 6 gives the same date under either rule.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var ageAtRiskStartDate = policyDetail.Age;

            if (ageAtRiskStartDate <= 6)
            {
                return policyDetail.Doc.AddYears(2).AddDays(-1);
            }
            if (ageAtRiskStartDate < 8)
            {
                return policyDetail.Doc.AddYears(8 - ageAtRiskStartDate).AddDays(-1);
            }

            return policyDetail.Doc;
        }

        /// <summary>
        /// Before risk starts, death cover is the sum of payment schedule amounts dated on or
        /// before the cut-off. A policy with no Plan returns 0.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var deathCover = 0;
            // Using the earlier of Fup and calculationOn leaves out payments after either date.
            var dateToCheck = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));

            if (policyDetail.Plan != null)
            {
                foreach (var item in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
                {
                    if (item.Date <= dateToCheck)
                        deathCover += (int)item.Amount;
                }
            }

            return deathCover;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Both AllowGsv and the surrender checks use year 2 as their threshold.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }

        /// <summary>
        /// Yearly, half-yearly and quarterly modes get a grace period of 30 days. Other modes get
        /// 15 days.
        /// </summary>
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            if (mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly)
            {
                return dueDate.AddDays(30);
            }
            return dueDate.AddDays(15);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common914(policyDetail, calculationOn);
        }

        /// <summary>
        /// When Ppt is above 1, both premiums paid in years and completed years must reach 2. A Ppt
        /// of 1 or less needs only 2 completed years. Validation ties Ppt to a Term of at least 13,
        /// so valid policies take the first branch.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allow = false;
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail) && policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                    allow = true;
            }
            else if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                allow = true;
            return allow;
        }

        /// <summary>
        /// Below 3 on the AgeHalfYear count from Doc, the factor is 0, which zeroes the scaled part
        /// of SsvCalculation. Otherwise the base factor applies.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < 3)
                return 0;
            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        public override bool IsMaturityInstallmentsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// completedYears is the Helper.Age count from Doc plus one. The fixed factors are 0.3 for
        /// year 2, 0.35 for year 3, and 0.9 for the last two years of the term; any other year
        /// comes from the table, divided by 100 to turn a percentage into a fraction. Example: with
        /// Term 20, years 19 and 20 give 0.9. Years 2 and 3 are checked first.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var completedYears = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (completedYears == 2)
                return 0.3M;
            if (completedYears == 3)
                return 0.35M;
            if (completedYears == policyDetail.Term || completedYears == policyDetail.Term - 1)
                return 0.9M;
            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, completedYears) / 100;
        }

        /// <summary>
        /// Starts from the base class paid-up value, not this class's override, so survival
        /// benefits are subtracted only once, at the end. Example: paid-up value 200000, bonus
        /// 50000, GA 0 and factor 60 give 150000, and taking off 100000 already paid leaves 50000.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var paidupValue = (decimal)base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
            var fssvFactor = SurrenderValueFactor(policyDetail, calculationOn);
            var vestedBonus = VestedBonus(policyDetail, calculationOn);
            var gaAmount = GaAmount(policyDetail, calculationOn, includeFractionYear);
            var baseSv = paidupValue + vestedBonus + gaAmount;

            // Interim bonus is added only when includeFractionYear is set.
            long ibAmount = 0;
            if (includeFractionYear)
            {
                ibAmount = InterimBonusAmount(policyDetail, calculationOn);
            }

            return (long)Math.Round(((baseSv + ibAmount) * fssvFactor) / 100 - SurvivalBenefitPaid(policyDetail, calculationOn));
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
    }

    /// <summary>
    /// Each rule pairs a key with a predicate, a message and the field it reports on. Rules that
    /// read x.Plan expect Plan to be set on the PolicyDetail.
    /// </summary>
    public class LicPlan932Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan932Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc", nameof(PolicyDetail.Doc)));
            // Doc may fall anywhere in the financial year that contains the plan's StartDate, not
            // only on or after StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date", nameof(PolicyDetail.Plan)));
            AddValidation("AgeMoreThan13LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 0),
                $"Minimum Age must be >= 0 years last birthday", nameof(PolicyDetail.HolederDob)));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.AgeLastBirthday <= x.Plan.MaxEntryAge),
                $"Age must be between 0 years completed and 12 completed", nameof(PolicyDetail.HolederDob)));
            // This is the same age-plus-term limit that Term and Ppt apply through MaturityAge.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 25),
                $"Max Maturity Age must be 25 years (last birthday)", nameof(PolicyDetail.Term)));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term >= 13 && x.Term <= 25),
                $"Term must be between 13 and 25 years", nameof(PolicyDetail.Term)));
            // This matches Ppt, which only ever offers the term itself.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                $"PPT and Term must be same", nameof(PolicyDetail.Ppt)));
            // Mode.All is accepted even though the plan's Mode list does not contain it.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Core.Mode.All),
                $"Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));
            // The message names only the minimum because MaxSa imposes no practical ceiling.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                $"Sum Assured should be >= {100000}", nameof(PolicyDetail.Sa)));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                $"Sa must be multiple of {10000}", nameof(PolicyDetail.Sa)));
            AddValidation("MinInstallmentAmount",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)),
                    "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)",
                    nameof(PolicyDetail.Sa)));
        }

        /// <summary>
        /// Checked only when maturity is paid in more than one installment. The per-installment
        /// amount from the plan must meet the minimum for its installment mode: 50000 yearly, 25000
        /// half-yearly, 15000 quarterly and 5000 for Mly. Any other mode passes. Example: a yearly
        /// installment of 40000 fails.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var valid = true;
            if (policyDetail.Installment > 1)
            {
                var installmentAmount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Core.Mode.Yly && installmentAmount < 50000)
                    valid = false;
                else if (policyDetail.InstallmentMode == Core.Mode.Hly && installmentAmount < 25000)
                    valid = false;
                else if (policyDetail.InstallmentMode == Core.Mode.Qly && installmentAmount < 15000)
                    valid = false;
                else if (policyDetail.InstallmentMode == Core.Mode.Mly && installmentAmount < 5000)
                    valid = false;
            }
            return valid;
        }
    }
}
