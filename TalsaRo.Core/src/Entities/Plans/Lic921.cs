/*
 * Defines the 25-year money-back plan 921 on top of LicPlanNew. It fixes the product limits: entry
 * age 13 to 45, term 25, Ppt 20, maturity age 70, and Sa from 100000 in steps of 5000. It also
 * overrides the survival, loan, surrender and paid-up calculations. SurvivalAmount is central: it
 * pays 15% of Sa at years 5, 10, 15 and 20, and 40% plus bonus and Fab amounts at maturity.
 * ReturnSchedule and SurvivalBenefitPaid build on it, and PaidupValue, GsvCalculation and
 * SsvCalculation use SurvivalBenefitPaid, so their results are net of installments already
 * reached. LicPlan921Validator checks a PolicyDetail against these limits through the plan members
 * and adds minimums for maturity installments.
 */
using TalsaRo.Core.Entities.Plans.Common;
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
    public class LicPlan921 : LicPlanNew, IMoneyback
    {
        /// <summary>
        /// Holds no state of its own; every service is passed unchanged to the base class.
        /// </summary>
        public LicPlan921(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id { get { return 921; } }
        public override string No { get { return "921"; } }
        public override string Name { get { return "New Money Back - 25 Years"; } }
        public override DateTime StartDate { get { return new DateTime(2020, 2, 1); } }
        /// <summary>
        /// The validator's age-range rule reads these two values through x.Plan, so changing them
        /// also changes validation.
        /// </summary>
        public override int MinEntryAge { get { return 13; } }
        public override int MaxEntryAge { get { return 45;} }

        public override int MinTerm()
        { return 25; }

        public override int MaxTerm(PolicyDetail policyDetail)
        { return 25; }

        public override int MinSa(PolicyDetail policyDetail)
        { return 100000; }

        /// <summary>
        /// With int.MaxValue as the ceiling, the SAWithinRange rule in practice enforces only the
        /// 100000 floor.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        { return int.MaxValue; }

        public override int MaturityAge()
        { return 70; }

        protected override string BonusType { get { return "920"; } }

        protected override string FabType { get { return "MBP"; } }

        protected override int RiskCoverTimesOfAnnualPremium { get { return 7; } }

        public override int PremiumRateType { get { return 821; } }

        /// <summary>
        /// Offers Ppt 20 only when the term is at least MinTerm and entry age plus term stays
        /// within MaturityAge. For example, age 45 with term 25 reaches 70 and gets [20], while age
        /// 46 gets an empty list. The accumulation term and survival benefit option are not used.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> lst = new List<int>();
            if(MinTerm() <= term && age+term <= MaturityAge())
            {
                lst.Add(20);
            }
            return lst;
        }

        /// <summary>
        /// Returns the same five modes whatever ppt is passed; the mode validation rule checks the
        /// policy's mode against this list.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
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
        /// Used by the SAMultipleOf rule: 105000 passes, while 102500 leaves a remainder of 2500
        /// and fails.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        { return 5000; }

        protected override string SurrenderTable { get { return "1"; } }

        protected override int GsvType { get { return 814; } }

        protected override int GsvBonusType { get { return 814; } }

        /// <summary>
        /// Loans need at least two years of premiums paid, whatever the status or date.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 2;
        }

        /// <summary>
        /// Inforce and FullyPaidup policies get 0.90, the three paid-up-type statuses get 0.80, and
        /// any other status, such as Lapsed, falls through to 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            PolicyStatus status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                factor = 0.90m;
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                factor = 0.80m;
            }

            return factor;
        }

        /// <summary>
        /// Builds a new list on each call; only the Dab rider is added automatically, the other
        /// three are optional, and none is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false },
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false },
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false },
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false },

            };
        }
        /// <summary>
        /// Each access creates a fresh validator instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                return new LicPlan921Validator();
            }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Only holder, mode and Sa are flagged as required inputs for this plan.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>() {
                new RequiredFieldRecord(){ Field = Field.Holder, Required = true},
                new RequiredFieldRecord(){ Field = Field.Mode, Required = true },
                new RequiredFieldRecord(){ Field = Field.Sa, Required = true }};
        }

        /// <summary>
        /// Dates are compared for exact equality, so a payout appears only on the exact anniversary
        /// or maturity date, and every other date yields 0. With Sa 100000, each of years 5, 10, 15
        /// and 20 gives Math.Round(15000.0) = 15000 unless the status on that date is Lapsed,
        /// Paidup or ExtendedClaimConcession. Maturity gives 40000 plus vested bonus plus the Fab
        /// amount, with no status check. Math.Round here rounds midpoint values to even.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            PolicyStatus status = policyDetail.Status(calculationOn);

            long totalSurvivalAmount = 0;
            if (calculationOn == Helper.AddYears(policyDetail.Doc, 5) || calculationOn == Helper.AddYears(policyDetail.Doc, 10) || calculationOn == Helper.AddYears(policyDetail.Doc, 15) || calculationOn == Helper.AddYears(policyDetail.Doc, 20))
            {
                switch (status)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        totalSurvivalAmount = 0;
                        break;
                    default:
                        totalSurvivalAmount = (long)Math.Round(policyDetail.Sa * 0.15);
                        break;
                }
                
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                totalSurvivalAmount = (long)Math.Round(policyDetail.Sa * 0.40 + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn));
            }

            return totalSurvivalAmount;
        }

        /// <summary>
        /// Fup is temporarily moved to MaxFupPossible so that status is worked out as if every
        /// premium had been paid. The real value is restored in finally, even when a calculation
        /// throws, because the PolicyDetail object is shared with the caller. The loop runs i = 1
        /// to 4 for years 5, 10, 15 and 20, and the maturity entry is added last, giving five
        /// records.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            List<PaymentRecord> lst = new List<PaymentRecord>();
            DateTime fup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                for (int i = 1; i < 5; i++)
                {
                    DateTime date = Helper.AddYears(policyDetail.Doc, i * 5);
                    lst.Add(new PaymentRecord() { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                }
                lst.Add(new PaymentRecord() { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });
            }
            finally
            {
                policyDetail.Fup = fup;
            }
            return lst;
        }

        public override int VestingAge
        {
            get
            {
                return 18;
            }
        }
        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Entities.Plans.Common.VestingDate.Common(policyDetail);
        }

        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.PaidupValue(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Adds up the installment for each 5-year anniversary on or before calculationOn. Each one
        /// is valued through SurvivalAmount at its own date, so it uses the status on that date.
        /// For example, at year 12 with Sa 100000 and an allowed status, the years 5 and 10
        /// installments give 30000. Maturity is never included.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long total = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 5))
                total += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 5));

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
                total += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 15))
                total += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 15));

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20))
                total += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20));

            return total;
        }

        /// <summary>
        /// The base guaranteed value is reduced by every survival installment already reached, so
        /// money paid out earlier is not counted again.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long gsvAmount = base.GsvCalculation(policyDetail, calculationOn, includeFractionYear);

            return gsvAmount - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2075(policyDetail, calculationOn);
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
        /// A fixed multiplier for every policy and date.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25m;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>() {
                    "An excellent plan with good return on reinvestment.",
                    "Short term financial needs can be fulfilled.",
                    "Premium to be paid till 20 yrs or death of the policy holder, whichever is earlier.",
                    "A portion of Sum Assured is paid as a percentage once in every 5 years.",
                    "Life risk cover for the entire sum assured even afer payment of survival benefit.",
                    "Bonus is given for the full sum assured amount.",
                    "Survival Benefit already paid, if any, is not deducted in case of death claim."
                };
        }

        public override string HighlightsImage
        {
            get
            {
                return "moneybackstate.png";
            }
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Both AllowGsv and, through it, surrender eligibility treat year 2 as the first year in
        /// which a value can arise.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }

        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            // Yearly, half-yearly and quarterly modes get 30 days. Every
            // other mode gets 15 days.
            if (mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly)
                return dueDate.AddDays(30);
            return dueDate.AddDays(15);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common914(policyDetail, calculationOn);
        }

        /// <summary>
        /// When Ppt is greater than 1, the policy needs two years of premiums paid and two policy
        /// years completed. A single-premium policy needs only the years completed.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool flag = false;
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail) && policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                    flag = true;
            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                    flag = true;
            }
            return flag;
        }

        /// <summary>
        /// When Doc.AgeHalfYear at calculationOn is below 3, the factor is 0 and the base factor is
        /// not consulted at all.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Doc.AgeHalfYear(calculationOn) < 3)
                return 0;
            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        /// <summary>
        /// Adding one to the Helper.Age result gives the current policy year. Years 2 and 3 are
        /// checked first and get 30% and 35%. With the term fixed at 25, years 24 and 25 then get
        /// 90%. Any other year comes from the service table for GsvType, with a percentage such as
        /// 50 becoming 0.50.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (age == 2)
                return .30m;
            if (age == 3)
                return .35m;
            if (age == policyDetail.Term || age == policyDetail.Term - 1)
                return .90m;
            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, age) / 100m;
        }

        public override bool IsMaturityInstallmentsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Calls base.PaidupValue instead of this class's override, so survival installments are
        /// not removed before scaling and then removed again at the end. For example, a paid-up
        /// value of 60000, vested bonus 20000, GA 0 and factor 50 give 40000, which becomes 25000
        /// after subtracting a 15000 installment already reached.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long paidupVal = base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
            decimal ssvFactor = SurrenderValueFactor(policyDetail, calculationOn);

            long vestedBonusAmount = VestedBonus(policyDetail, calculationOn);
            long gaAmount = GaAmount(policyDetail, calculationOn, includeFractionYear);//GuaranteedAdditionsAmount
            decimal totalAccrued = paidupVal + vestedBonusAmount + gaAmount;

            // Interim bonus is added only when the fraction of the current year is included.
            long interimBonus = 0;
            if (includeFractionYear)
            {
                interimBonus = InterimBonusAmount(policyDetail, calculationOn);
            }

            // The factor is a percentage, hence the division by 100 before survival benefits are
            // subtracted.
            return (long)Math.Round((totalAccrued + interimBonus) * ssvFactor / 100 - SurvivalBenefitPaid(policyDetail, calculationOn));
        }
    }
    /// <summary>
    /// Registers named rules, each pairing a predicate with a message and the field it is reported
    /// against. Several rules read limits through x.Plan instead of repeating the numbers.
    /// </summary>
    public class LicPlan921Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan921Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"
                ));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date",  "Plan"
                ));

            AddValidation("AgeMoreThan13LB", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 13), "Minimum Age must be >= 13 years last birthday", "HolederDob"
                ));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 13 years completed and 45 near birthday", "HolederDob"
                ));

            // Uses the same 70-year ceiling that Ppt applies through MaturityAge, so a term and
            // age pair that gets no Ppt option also fails here.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term + x.Age <= 70), "Max Maturity Age must be 70 years (near birthday)", "Term"
                ));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term == 25), "Term must be 25", "Term"
                ));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Ppt == 20), "PPT must be 20", "Ppt"
                ));

            // Besides any mode in the plan's list, the Mode.All value is also accepted.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Core.Mode.All), "Selected Mode not allowed under this plan", "Mode"
                ));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {100000}", "Sa"
                ));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000}", "Sa"
                ));


            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)), $"Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", "Sa"
                ));
        }
        /// <summary>
        /// Applies only when the maturity amount is split into more than one installment. The first
        /// maturity installment is compared with a minimum for its installment mode. Any
        /// installment mode other than the four named here passes without a check.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            bool valid = true;
            if (policyDetail.Installment > 1)
            {
                long firstMaturityInstallment = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly && firstMaturityInstallment < 50000)
                    valid = false;
                else if (policyDetail.InstallmentMode == Mode.Hly && firstMaturityInstallment < 25000)
                    valid = false;
                else if (policyDetail.InstallmentMode == Mode.Qly && firstMaturityInstallment < 15000)
                    valid = false;
                else if (policyDetail.InstallmentMode == Mode.Mly && firstMaturityInstallment < 5000)
                    valid = false;
            }

            return valid;
        }
    }
}
