/*
 * Defines one moneyback plan by overriding a base plan, which receives premium, bonus, FAB,
 * surrender, rider, loyalty and GSV services through the constructor. The fixed answers given here
 * (a term of 15, a premium paying term of 12, entry ages 14 to 55, a maturity age of 70, and a sum
 * assured of at least 50000 in steps of 5000) feed the base class calculations. The validator at
 * the end checks a PolicyDetail against the same limits, partly by asking the plan and partly
 * through its own constants. SurvivalAmount pays on the 4th, 8th and 12th anniversaries and at
 * maturity, and ReturnSchedule lists those payments. PaidupValue and GsvCalculation step their
 * results at the 4, 8 and 12 year marks.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Plan 106 as a moneyback plan. The class keeps no state of its own, and every value comes
    /// from the fixed overrides or from the PolicyDetail passed in.
    /// </summary>
    public class LicPlan106: LicPlan, IMoneyback
    {
        /// <summary>
        /// All services are handed to the base class unchanged, and the base class uses them for
        /// the shared calculations.
        /// </summary>
        public LicPlan106(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 106;

        public override string No => "106";

        public override string Name => "Jeevan Surabhi (15 Yrs)";

        public override DateTime StartDate => new DateTime(1992, 11, 7);

        public override int MinEntryAge => 14;
        public override int MaxEntryAge => 55;

        /// <summary>
        /// MinTerm and MaxTerm both return 15, so the term is fixed. Ppt reads MinTerm, so changing
        /// it changes which terms yield a premium paying term.
        /// </summary>
        public override int MinTerm()
        {
            return 15;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 15;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        /// <summary>
        /// int.MaxValue leaves no practical upper limit, so the validator's range rule in effect
        /// enforces only the minimum.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Ppt reads this value. The validator's maturity rule hard-codes 70 separately, so the two
        /// must be changed together.
        /// </summary>
        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType => "JSP";

        protected override string FabType => "JSP";

        /// <summary>
        /// The premium rate table is keyed by the plan Id, 106.
        /// </summary>
        public override int PremiumRateType => this.Id;

        /// <summary>
        /// Returns only 12, and only when the term is at least 15 and entry age plus term does not
        /// pass 70. For age 55 and term 15 the sum is 70, which gives [12]. Age 56 gives an empty
        /// list, so no premium paying term is valid.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();
            if(this.MinTerm()<=term && age+term<=this.MaturityAge())
                result.Add(12);
            return result;
        }

        /// <summary>
        /// The same six modes are allowed whatever the ppt is.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> {TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.Mly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
        }

        /// <summary>
        /// No service tax is applied for this plan, whatever the due or calculation date.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {

            return Helpers.ModeRebate.Common(policyDetail, calculationOn);

        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.Common(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable
        {
            get
            {
                return "1";
            }
        }

        /// <summary>
        /// A loan becomes available once three full policy years have passed at calculationOn.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return  policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // Exactly one rider, looked up by its constant id, flagged AutoAdd and not Inbuilt.
            return new List<RiderApplicable> { new RiderApplicable { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false },  };
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // Each access builds a new validator instance.
            get { return new LicPlan106Validator();}
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Picks a percentage by exact date match: 30% on the 4th and 8th anniversaries, 40% on the
        /// 12th, and 0 on every other date. With Sa 100000, the 8th anniversary yields 30000. The
        /// maturity date matches none of these, so at maturity the payout is only vested bonus plus
        /// FAB.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            PolicyStatus status = policyDetail.Status(calculationOn);
            decimal baseAmount = 0;
            decimal percentage = 0;
            // These are exact DateTime equality tests, so calculationOn must equal the
            // anniversary, time of day included, or the percentage stays 0.
            if (calculationOn == Helper.AddYears(policyDetail.Doc, 4) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 8))
                percentage = 0.3M;
            else if(calculationOn == Helper.AddYears(policyDetail.Doc, 12))
                percentage= 0.4M;

            // Lapsed, paid-up and extended-claim-concession policies get nothing, even on a payout
            // date.
            switch (status)
            {
                case PolicyStatus.Lapsed:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    baseAmount = 0;
                    break;
                default:
                    baseAmount = policyDetail.Sa * percentage;
                    if (calculationOn == policyDetail.MaturityDate)
                        baseAmount += VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
                    break;
            }
            return (int)Math.Round(baseAmount);
        }

        /// <summary>
        /// Builds four records: the 4th, 8th and 12th anniversaries and the maturity date, each
        /// priced by SurvivalAmount.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var result = new List<PaymentRecord>();
            // The caller's Fup is saved because the loop mutates the shared PolicyDetail.
            var oldFup = policyDetail.Fup;
            try
            {
                // The schedule is computed with FUP at its maximum, so the status seen by
                // SurvivalAmount reflects every possible premium being paid.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // k runs 1 to 3, giving offsets of 4, 8 and 12 years from Doc.
                for (int k = 1; k < 4; k++)
                {
                    var dt = Helper.AddYears(policyDetail.Doc, k * 4);
                    result.Add(new PaymentRecord
                    {
                        Date = dt,
                        Amount = SurvivalAmount(policyDetail, dt)
                    });
                }
                result.Add(new PaymentRecord
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                // Restoring in finally leaves the caller's Fup unchanged even if SurvivalAmount
                // throws.
                policyDetail.Fup = oldFup;
            }
            return result;
        }

        public override int VestingAge => 18;

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Common(policyDetail);
        }

        /// <summary>
        /// completedYear counts years from Doc to Fup. The percentage climbs 13%, 26%, 39% in each
        /// four-year cycle and resets after each survival payout year. Years 4, 8 and 12 or more
        /// keep 39% only while calculationOn is before Fup, and fall to 0 otherwise. With Sa 100000
        /// and completedYear 6 the result is 26000. Years 0 and 1 also fall to the default branch.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {            
            int completedYear = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            decimal result = 0;
            switch (completedYear)
            {
                case 2:
                    result = policyDetail.Sa*0.26M;
                    break;
                case 3:
                    result = policyDetail.Sa * 0.39M;
                    break;
                case 4:
                    if(calculationOn<policyDetail.Fup)
                        result = policyDetail.Sa * 0.39M;
                    else
                        result = 0;
                    break;
                case 5:
                    result = policyDetail.Sa * 0.13M;
                    break;
                case 6:
                    result = policyDetail.Sa * 0.26M;
                    break;
                case 7:
                    result = policyDetail.Sa * 0.39M;
                    break;
                case 8:
                    if (calculationOn<policyDetail.Fup)
                        result = policyDetail.Sa * 0.39M;
                    else
                        result = 0;
                    break;
                case 9:
                    result = policyDetail.Sa * 0.13M;
                    break;
                case 10:
                    result = policyDetail.Sa * 0.26M;
                    break;
                case 11:
                    result = policyDetail.Sa * 0.39M;
                    break;
                default:
                    if (calculationOn<policyDetail.Fup)
                        result = policyDetail.Sa * 0.39M;
                    else
                        result = 0;
                    break;
            }
            // Adds a share for the months paid past the last completed anniversary. With 3 months
            // and Sa 100000 that is 10.8333 × 3 × 100 rounded, or 3250.
            if(includeFractionYear)
            {
                DateTime nearAnnivDate = policyDetail.Doc.AddYears(completedYear);
                int monthGone = Helpers.Helper.AgeInMonths(false, nearAnnivDate, policyDetail.Fup);
                result += Math.Round(10.833333333333333333333333333M*monthGone*policyDetail.Sa/1000);
            }
            // The amount is truncated to int before MinPaidupValue applies the base class's floor,
            // using Sa, Doc and the years completed at calculationOn.
            return MinPaidupValue((int)result, policyDetail.Sa, policyDetail.Doc, policyDetail.YearsCompleted(calculationOn));
        }

        /// <summary>
        /// The premium excluding riders is taken at Doc, and firstPremium is its annualised form
        /// for the policy's mode. completedYear is measured up to Fup.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            bool premiumPaymentTermGone = true;
            decimal premWithoutRider =  PremiumWithoutRider(policyDetail, policyDetail.Doc, decimal.Zero, true);
            decimal firstPremium = Helpers.Helper.AnnualPremium(premWithoutRider, policyDetail.Mode);
            int completedYear = policyDetail.YearsCompleted(policyDetail.Fup);
            int noOfPremiumPaid = policyDetail.NoOfPremiumPaid;
            decimal surrenderValue = 0;
            
            // Once a payout mark is passed, the installments of the years up to that mark (12, 8
            // or 4 years' worth for the mode) are removed from the count. Only the latest mark
            // reached applies. If 9 years are completed and 40 quarterly installments are paid,
            // with 4 per year, 32 are removed and 8 remain.
            if (completedYear >= 12)
            {
                noOfPremiumPaid -= Helper.InstallmentInMode((policyDetail.Mode)) * 12;
                premiumPaymentTermGone = false;
            }
            else if (completedYear >= 8)
            {
                noOfPremiumPaid -= Helper.InstallmentInMode((policyDetail.Mode)) * 8;
                premiumPaymentTermGone = false;
            }
            else if (completedYear >= 4)
            {
                noOfPremiumPaid -= Helper.InstallmentInMode((policyDetail.Mode)) * 4;
                premiumPaymentTermGone = false;
            }

            // premiumPaymentTermGone stays true only below 4 completed years. In that case the
            // first year's annual premium is deducted instead of installments.
            if (premiumPaymentTermGone)
            {
                surrenderValue = (premWithoutRider*noOfPremiumPaid) - firstPremium;
            }
            else
            {
                surrenderValue = (premWithoutRider * noOfPremiumPaid);
            }
            
            // 30% of the premium total, plus the vested bonus cash value, rounded and cast to int.
            return (int)Math.Round(surrenderValue * 0.3M + VestedBonusCashValue(policyDetail, calculationOn, includeFractionYear));
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            // Holder, Mode and Sa are each marked required for this plan.
            return new List<RequiredFieldRecord> { new RequiredFieldRecord { Field = Field.Holder, Required = true },
                                                   new RequiredFieldRecord { Field = Field.Mode, Required = true },
                                                   new RequiredFieldRecord {Field = Field.Sa, Required = true } };
        }

        public override DateTime EndDate => new DateTime(2013, 12, 31);

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "An excellent plan with good return on reinvestment.",
                "Short term financial needs can be fulfilled.",
                "Premium to be paid till 15 yrs or death of the policy holder, whichever is earlier.",
                "A portion of Sum Assured is paid as a percentage once in every 5 years.",
                "Life risk cover for the entire sum assured even afer payment of survival benefit.",
                "Bonus is given for the full sum assured amount.",
                "Survival Benefit already paid, if any, is not deducted in case of death claim."
            };
        }

        public override string HighlightsImage => "moneybackstate.png";

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Rate15106(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Adds to the base risk cover only for in-force, fully paid-up or
        /// extended-claim-concession status. Years 6 to 10 add half of Sa, and years 11 to 15 add
        /// the full Sa. With Sa 100000 at year 12 the result is the base plus 100000. Other
        /// statuses and other years return the base unchanged.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = base.RiskCoverCalculation(policyDetail, calculationOn);
            int completedYear = policyDetail.YearsCompleted(calculationOn);
            PolicyStatus status = policyDetail.Status(calculationOn);
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                    // completedYear is measured at calculationOn, not at Fup, and the half-Sa cast
                    // truncates toward zero.
                    if (completedYear >= 6 && completedYear <= 10)
                        riskCover += (long) (policyDetail.Sa*0.5);
                    else if (completedYear >= 11 && completedYear <= 15)
                        riskCover += policyDetail.Sa;
                    break;
            }
            return riskCover;
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
    }

    /// <summary>
    /// Registers keyed rules, each pairing a PolicyDetail predicate with a message and the field it
    /// reports against. Some rules read limits from the plan, while others hard-code 14, 55, 70,
    /// 15, 50000 or 5000, so those constants must follow any change to the plan's overrides.
    /// </summary>
    public class LicPlan106Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan106Validator()
        {
            // Doc must be set beyond DateTime.MinValue.
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc",
                    "Doc"));

            // Doc may fall on or after the start of the financial year containing the plan's
            // StartDate, not just on or after StartDate.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                    "Doc must be greater than Plan Applicable Date", "Plan"));

            // Checks the minimum age of 14 against a constant, apart from the plan's MinEntryAge.
            AddValidation("AgeMoreThan17LB",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 14),
                    "Age must be 14 years last birthday", "HolederDob"));

            // The minimum is tested on age last birthday and the maximum on Age, which the message
            // calls near birthday.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.AgeLastBirthday >= x.Plan.MinEntryAge &&
                             x.Age <= x.Plan.MaxEntryAge),
                    String.Format("Age must be between {0} last birthday and {1} near birthday", 14, 55), "HolederDob"));

            // Entry age plus term may not exceed 70, which with a term of 15 caps entry age at 55.
            AddValidation("MaturityUptoAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x =>
                            x.Term + x.Age <= 70),
                    "Max Maturity Age must be 70 years (near birthday)", "HolderDob"));

            AddValidation("TermWithinValidRange",
            new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(
                    x => x.Term == 15),
                "Term must be 15", "Term"));

            // Passes only if the policy's Ppt appears in the plan's list, so a term or age that
            // produces an empty list always fails.
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                    "PPT must be 12", "Ppt"));

            // Mode.All is accepted even though it is not in the plan's mode list.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x =>
                               x.Sa >= x.Plan.MinSa(x) &&
                            x.Sa <= x.Plan.MaxSa(x)),
                    String.Format("Sum Assured should be more than {0}", 50000), "Sa"));

            // The modulus divides by SaMultipleOf, which is 5000 here, so 55000 passes and 52000
            // fails.
            AddValidation("SAMultipleOf",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x =>
                            x.Sa % x.Plan.SaMultipleOf(x) == 0),
                    String.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }
    }
}
