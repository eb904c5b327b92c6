/*
 * Defines plan 845 as a LicPlanNew with fixed parameters: entry age 0–55, a term equal to 100
 * minus age, an accumulation Ppt of 15–30, a minimum sum assured of 200000, five modes and four
 * riders. It also overrides the money flows. From Doc+Ppt it pays 8% of Sa on each anniversary up
 * to Term-1, and pays Sa plus vested bonus and FAB at maturity. Lapsed and paid-up policies use
 * the paid-up value instead, and only once that value reaches 200000. Bonus accrues at the full
 * rate up to Doc+Ppt and at half rate after that. The FAB table key depends on a GeneralSetting
 * that is loaded at construction and reloaded on every GeneralSettingSavedMessage.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using MvvmCross.Logging;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan845 : LicPlanNew, IWholelife, IPlan, IMoneyback
    {
        /// <summary>
        /// Supplies the surrender factor table lookup in SurrenderValueFactor.
        /// </summary>
        private ISurrenderService _surrenderService;
        private IBonusService _bonusService;
        /// <summary>
        /// Read by FabType. It is replaced each time LoadGeneralSetting runs.
        /// </summary>
        private GeneralSetting _generalSetting;
        /// <summary>
        /// The token is kept in a field because the MvvmCross messenger ends a subscription once
        /// its token is no longer referenced.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenGeneralSettingSaved;
        private IMvxMessenger _messenger;
        private IFabService _fabService;

        /// <summary>
        /// Keeps its own references to three of the services, subscribes to settings changes, then
        /// loads the current settings. FabType reads _generalSetting, so that load must happen
        /// before any FAB calculation.
        /// </summary>
        public LicPlan845(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _surrenderService = surrenderService;
            _bonusService = bonusService;
            _fabService = fabService;
            _messenger = Mvx.Resolve<IMvxMessenger>();
            _mvxMessageTokenGeneralSettingSaved = _messenger.Subscribe<GeneralSettingSavedMessage>((msg) => GeneralSettingSavedMessageReceived(msg));

            LoadGeneralSetting();
        }

        #region IPlan

        public override int Id
        {
            get { return 845; }
        }

        public override string No
        {
            get { return "845"; }
        }

        public override string Name
        {
            get { return "Jeevan Umang"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2017, 5, 16); }
        }

        public override int MinEntryAge
        {
            get { return 0; }
        }

        public override int MaxEntryAge
        {
            get { return 55; }
        }

        /// <summary>
        /// This bound matches Term(): the oldest entrant, aged 55, gets 100-55 = 45.
        /// </summary>
        public override int MinTerm()
        {
            return 45;
        }

        /// <summary>
        /// The youngest entrant, aged 0, gets a term of 100.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 100;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 200000;
        }

        /// <summary>
        /// Int32.MaxValue leaves the sum assured with no practical upper limit.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return Int32.MaxValue;
        }

        public override int MaturityAge()
        {
            return 100;
        }

        protected override string BonusType
        {
            get { return "845"; }
        }

        /// <summary>
        /// With the general setting's flag on, FAB rates are looked up in the "845" table;
        /// otherwise they come from the "ENP" table.
        /// </summary>
        protected override string FabType
        {
            get
            {
                if (_generalSetting.UseIllustrationBonusForJeevanUmang)
                    return "845";

                return "ENP";
            }
        }

        /// <summary>
        /// Premium rates are keyed by the plan id, 845.
        /// </summary>
        public override int PremiumRateType
        {
            get { return Id; }
        }

        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 10; }
        }

        /// <summary>
        /// The list is the same for every ppt.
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
            return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.SaRebate.JeevanUmang(policyDetail, calculationOn);
        }

        /// <summary>
        /// Sa must divide evenly by 25000. For example, 225000 passes and 210000 leaves 10000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 25000;
        }

        protected override string SurrenderTable
        {
            get { return "JU"; }
        }

        protected override int GsvType
        {
            get { return 845; }
        }

        protected override int GsvBonusType
        {
            get { return 845; }
        }

        /// <summary>
        /// A loan needs at least 3 years of premiums paid and a calculation date before maturity.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return (policyDetail.PremiumPaidInYears >= 3 && calculationOn < policyDetail.MaturityDate);
        }

        /// <summary>
        /// The factor is non-zero only before Doc+Ppt. It is 0.9 for in-force, fully paid-up or
        /// matured policies and 0.8 for any other status; from Doc+Ppt onward it stays 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            
            if (calculationOn < policyDetail.Doc.AddYears(policyDetail.Ppt))
            {
                switch (policyDetail.Status(calculationOn))
                {
                    case PolicyStatus.Inforce:
                    case PolicyStatus.FullyPaidup:
                    case PolicyStatus.Matured:
                        factor = 0.9m;
                        break;

                    default:
                        factor = 0.8m;
                        break;
                }
            }

            return factor;
        }

        /// <summary>
        /// Only the DAB rider is added automatically. None of the four riders is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>() { 
                new RiderApplicable { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt=false },
                new RiderApplicable { Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt=false },
                new RiderApplicable { Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt=false },
                new RiderApplicable { Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt=false }
            };
        }

        /// <summary>
        /// Each read returns a new validator instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return new LicPlan845Validator(); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>() { 
                new RequiredFieldRecord() { Field = Field.Holder, Required = true },
                new RequiredFieldRecord() { Field = Field.Mode, Required = true },
                new RequiredFieldRecord() { Field = Field.Sa, Required = true },
                new RequiredFieldRecord() { Field = Field.PayPremiumForYears, Required = true }
            };
        }

        /// <summary>
        /// Returns the payment due exactly on calculationOn, and 0 for any other date. Between
        /// Doc+Ppt and maturity, a payment falls only on an exact anniversary. On the maturity date
        /// the final lump sum is paid. Lapsed, paid-up and extended-claim-concession policies are
        /// paid from the paid-up value instead of Sa.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            long amount = 0;

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, policyDetail.Ppt) && calculationOn < policyDetail.MaturityDate)
            {
                switch (status)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        {
                            // The paid-up value is taken without a fraction year.
                            long paidup = PaidupValue(policyDetail, calculationOn, false);

                            // Below 200000 of paid-up value, no yearly income is paid.
                            if (paidup < 200000)
                            {
                                amount = 0;
                            }
                            else
                            {
                                amount = 0;
                                // For example, with Ppt 15 and Term 60, anniversaries 15 through
                                // 59 pay 8% of the paid-up value: 16000 on a paid-up value of
                                // 200000.
                                for (int i = policyDetail.Ppt; i < policyDetail.Term; i++)
                                {
                                    if (calculationOn == policyDetail.Doc.AddYears(i))
                                    {
                                        amount = Convert.ToInt64(Math.Round(paidup * 0.08));
                                    }
                                }
                            }
                        }
                        break;

                    default:
                        // As in the paid-up branch, the 8% of Sa is due only on policy
                        // anniversaries from Ppt to Term-1.
                        for (int i = policyDetail.Ppt; i < policyDetail.Term; i++)
                        {
                            if (calculationOn == Helper.AddYears(policyDetail.Doc, i))
                            {
                                amount = (Convert.ToInt64(Math.Round(policyDetail.Sa * 0.08)));
                            }
                        }
                        break;
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                switch (status)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        amount = PaidupValue(policyDetail, calculationOn, false) + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
                        break;

                    default:
                        amount = policyDetail.Sa + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
                        break;
                }
            }

            return amount;
        }

        /// <summary>
        /// Builds one record per anniversary from Ppt to Term-1, plus one for maturity, so
        /// Term-Ppt+1 records in all. Fup is temporarily set to MaxFupPossibleAsPerStopPremium, so
        /// each status is judged as if premiums ran to that point. The finally block restores the
        /// caller's Fup even if a calculation throws.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var list = new List<PaymentRecord>();
            var currentFup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossibleAsPerStopPremium;
                for (int i = policyDetail.Ppt; i < policyDetail.Term; i++)
                {
                    var dueDate = Helper.AddYears(policyDetail.Doc, i);
                    list.Add(new PaymentRecord
                    {
                        Date = dueDate,
                        Amount = SurvivalAmount(policyDetail, dueDate)
                    });
                }
                list.Add(new PaymentRecord
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                policyDetail.Fup = currentFup;
            }

            return list;
        }

        /// <summary>
        /// A single term runs the policy to age 100. For example, an entrant aged 30 gets 70.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            return new List<int>() { 100 - policyDetail.Age };
        }

        /// <summary>
        /// Tries the accumulation periods 15, 20, 25 and 30, and keeps those that end between ages
        /// 30 and 70. For example, age 10 yields 20, 25 and 30 (15 would end at 25), and age 45
        /// yields 15, 20 and 25 (30 would end at 75).
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var list = new List<int>();

            for (int i = 0; i < 4; i++)
            {
                if ((age + (15 + i * 5)) >= 30 && (age + (15 + i * 5)) <= 70)
                    list.Add((15 + i * 5));
            }

            return list;

        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        public override MedicalType MedicalType
        {
            get { return MedicalType.Plan849; }
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long amount = 0;
            // Before Doc+Ppt nothing has been paid, so the result is 0.
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
            {
                // For example, with Ppt 15 and 17 years completed, completed is 2, and the
                // anniversaries Doc+15, Doc+16 and Doc+17 are summed.
                int completed = policyDetail.YearsCompleted(calculationOn) - policyDetail.Ppt;

                // The loop sums anniversary payments from Doc+Ppt for completed+1 years. Completed
                // years are counted from Doc+Ppt, so only anniversaries already reached are summed.
                for (int i = 0; i <= completed; i++)
                {
                    amount = amount + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, policyDetail.Ppt + i));
                }
            }

            return amount;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>() { 
                "Whole Life plan with option to receive income every year after accumulation period.", 
                "Option to choose accumulation period of 15, 20, 25 and 30 years.", 
                "8% of Sum Assured is paid immediately after accumulation period upto age 100 or death.",
                "Risk Cover continues even after premium paying term.",
                "Sum Assured along with Bonus & Final Additional Bonus is paid on maturity or earlier death after accumulation period.",
                "Loan Available."
            };
        }

        public override string HighlightsImage
        {
            get { return "familystate.png"; }
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Up to the premium term, the factor comes from the "JU" surrender table for this Ppt and
        /// the half-year count from Helper.AgeHalfYear. After the premium term it is a flat 90.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int ppt = policyDetail.Ppt;
            int age = policyDetail.AgeOnDate(calculationOn);
            decimal yearsPaid = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            if (yearsPaid <= policyDetail.Ppt)
            {
                return _surrenderService.SurrenderFactor(this.SurrenderTable, ppt, yearsPaid);
            }
            else
            {
                return 90.00m;
            }
        }

        /// <summary>
        /// There are two windows with the same eligibility test: premiums paid and years completed
        /// must both reach SsvApplicableFromYear. During the premium term the caller's
        /// includeFractionYear is passed on. From Doc+Ppt until Doc+Term it is forced to false.
        /// </summary>
        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssv = 0;
            if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, policyDetail.Ppt) && policyDetail.PremiumPaidInYears >= this.SsvApplicableFromYear(policyDetail) && policyDetail.YearsCompleted(calculationOn) >= this.SsvApplicableFromYear(policyDetail))
            {
                ssv = this.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
            }
            else if (calculationOn >= Helper.AddYears(policyDetail.Doc, policyDetail.Ppt) && calculationOn < Helper.AddYears(policyDetail.Doc, policyDetail.Term) && policyDetail.PremiumPaidInYears >= this.SsvApplicableFromYear(policyDetail) && policyDetail.YearsCompleted(calculationOn) >= this.SsvApplicableFromYear(policyDetail))
            {
                ssv = this.SsvCalculation(policyDetail, calculationOn, false);
            }

            return ssv;
        }

        /// <summary>
        /// Before MaxFupPossible the base calculation applies. After it, the loan is derived from
        /// the survival amount at MaxFupPossible.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long loan = 0;

            if (LoanAllowed(policyDetail, calculationOn) && calculationOn < policyDetail.MaturityDate)
            {
                if (calculationOn < policyDetail.MaxFupPossible)
                {
                    loan = base.LoanAmount(policyDetail, calculationOn);
                }
                else
                {
                    loan = SurvivalAmount(policyDetail, policyDetail.MaxFupPossible);
                    // Half of that amount is grossed up by 100 over the interest rate. For
                    // example, an amount of 16000 at a rate of 10 gives 10 * 8000 = 80000. The
                    // loan / 2 step is integer division on a long.
                    loan = (long)((100 / LoanInterestRate(policyDetail, calculationOn)) * (loan / 2));
                    // Math.Round rounds to the nearest 250, and its default midpoint rule rounds
                    // halves to the even multiple. A result of 1000 or less is treated as no loan.
                    loan = Convert.ToInt64(Math.Round(loan / 250d) * 250);
                    if (loan <= 1000)
                        loan = 0;
                }
            }

            return loan;
        }

        /// <summary>
        /// Returns 0 when there is no bonus type or the risk has not yet started. Otherwise bonus
        /// runs from BonusStartDate to BonusUpto at the higher of the future rate and the policy's
        /// own rate. The cutoff for looking up declared rates comes from the bonus service.
        /// </summary>
        public override long BonusAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long bonusAmount = 0;
            if (!String.IsNullOrEmpty(this.BonusType) && RiskStartDate(policyDetail) <= calculationOn)
            {
                var futureBonusRate = this.FutureBonusRate(policyDetail);
                var valuationUpto = BonusLastValuationOn;
                var bonusUpto = this.BonusUpto(policyDetail, calculationOn);
                bonusAmount = BonusCalculation(policyDetail, BonusStartDate(policyDetail), bonusUpto, Math.Max(futureBonusRate, policyDetail.BonusRate), policyDetail.BonusStepRate, policyDetail.BonusRateAfterPpt, true, policyDetail.Term, policyDetail.Ppt, policyDetail.Sa, _bonusService.BonusLastValuationOn(this.BonusType));
            }

            return bonusAmount;
        }

        /// <summary>
        /// Returns 0 when fewer than 3 full years lie between Doc and the vested-bonus end date.
        /// </summary>
        public override long VestedBonus(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (String.IsNullOrEmpty(this.BonusType))
            {
                return 0;
            }

            long bonusAmount = 0;
            DateTime from = BonusStartDate(policyDetail);
            DateTime to = VestedBonusUpto(policyDetail, calculationOn);

            int age = Helper.Age(false, policyDetail.Doc, to);
            if (age < 3)
                return 0;

            bonusAmount = BonusCalculation(policyDetail, from, to, Math.Max(policyDetail.BonusRate, this.FutureBonusRate(policyDetail)), policyDetail.BonusStepRate, policyDetail.BonusRateAfterPpt, true, policyDetail.Term, policyDetail.Ppt, policyDetail.Sa, _bonusService.BonusLastValuationOn(this.BonusType));

            PolicyStatus status = policyDetail.Status(calculationOn);
            long paidup = 0;
            // For a paid-up policy past MaxFupPossible with a paid-up value of at least 200000, a
            // second bonus is added. It runs from Doc+Ppt to Doc plus the smaller of Term and the
            // completed years, with the paid-up value as the sum.
            if (status == PolicyStatus.Paidup && calculationOn >= policyDetail.MaxFupPossible)
            {
                paidup = PaidupValue(policyDetail, calculationOn, true);
                if (paidup >= 200000)
                {
                    int bonusAge = Math.Min(policyDetail.Term, Helper.Age(false, policyDetail.Doc, calculationOn));
                    to = Helper.AddYears(policyDetail.Doc, bonusAge);
                    bonusAmount = bonusAmount + BonusCalculation(policyDetail, policyDetail.Doc.AddYears(policyDetail.Ppt), to, Math.Max(policyDetail.BonusRate, this.FutureBonusRate(policyDetail)), policyDetail.BonusStepRate, policyDetail.BonusRateAfterPpt, true, policyDetail.Term, policyDetail.Ppt, paidup, _bonusService.BonusLastValuationOn(this.BonusType));
                }
            }

            return bonusAmount;
        }

        public override bool IsDifferentBonusRateAfterPptApplicable
        {
            get { return true; }
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override decimal BonusRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var bonusNavigation = _bonusService.BonusRate(this.BonusType, policyDetail.Term, policyDetail.Ppt, policyDetail.Sa, calculationOn, false);
            if (bonusNavigation == null)
                return 0;

            return bonusNavigation.Rate;
        }

        /// <summary>
        /// The after-Ppt rate is half the declared rate. For example, 48 becomes 24.
        /// </summary>
        public override decimal BonusRateAfterPPT(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return BonusRate(policyDetail, calculationOn) / 2;
        }

        /// <summary>
        /// When MaxFupPossible is before toDate, the period is split at Doc+ppt. The first part
        /// always counts leftover months and uses bonusRate; the second part uses
        /// bonusRateAfterPpt. If fromDate is already past Doc+ppt, the first part returns 0 because
        /// its from date is after its to date.
        /// </summary>
        private long BonusCalculation(PolicyDetail policyDetail, DateTime fromDate, DateTime toDate, decimal bonusRate, decimal stepRate, decimal bonusRateAfterPpt, bool includeForRemainderMonths, int term, int ppt, long sa, DateTime valuationUpto)
        {
            long bonus = 0;

            if (policyDetail.MaxFupPossible < toDate)
            {
                var paidUptoDate = Helper.AddYears(policyDetail.Doc, ppt);
                bonus = BonusCalculation(policyDetail, fromDate, paidUptoDate, bonusRate, stepRate, true, term, sa, valuationUpto);
                bonus = bonus + BonusCalculation(policyDetail, paidUptoDate, toDate, bonusRateAfterPpt, stepRate, includeForRemainderMonths, term, sa, valuationUpto);
            }
            else
            {
                bonus = BonusCalculation(policyDetail, fromDate, toDate, bonusRate, stepRate, includeForRemainderMonths, term, sa, valuationUpto);
            }

            return bonus;
        }

        /// <summary>
        /// Accrues a rate per thousand of sa for each full year from fromDate. A year on or before
        /// valuationUpto uses the declared rate for that anniversary; a later year, or one whose
        /// declared rate is 0, uses bonusRate. Each year adds stepRate * i, and a negative yearly
        /// total counts as 0.
        /// </summary>
        private long BonusCalculation(PolicyDetail policyDetail, DateTime fromDate, DateTime toDate, decimal bonusRate, decimal stepRate, bool includeForRemainderMonths, int term, long sa, DateTime valuationUpto)
        {
            if (fromDate > toDate)
                return 0;

            int age = Helper.Age(false, fromDate, toDate);
            int months = Helper.AgeInMonths(false, fromDate, toDate);
            int i = 0;
            decimal bonus = 0;

            for (i = 0; i < age; i++)
            {
                var to = Helper.AddYears(fromDate, i);
                decimal rate = 0;
                if (to > valuationUpto)
                {
                    rate = bonusRate;
                }
                else
                {
                    rate = this.BonusRate(policyDetail, to);
                }

                if (rate == 0)
                    rate = bonusRate;

                bonus = bonus + Math.Max(0, (rate + (stepRate * i)));
                // After the loop, months holds only the part-year months beyond the full years.
                months = months - 12;
            }

            // Leftover months earn rate/12 each. The cutoff is the valuation date, with the same
            // fallback to the given rate as for full years.
            if (months > 0 & includeForRemainderMonths)
            {
                var to = Helper.AddYears(fromDate, i);
                decimal rate = 0;
                if (to > valuationUpto)
                {
                    rate = bonusRate;
                }
                else
                {
                    rate = this.BonusRate(policyDetail, to);
                }

                if (rate == 0)
                    rate = bonusRate;

                bonus = bonus + ((rate / 12) * months);
            }

            // For example, a rate of 48 for 2 years plus 5 leftover months gives 96 + 4*5 = 116,
            // and on an sa of 200000 that is 116/1000 * 200000 = 23200.
            return (long)Math.Round(((bonus / 1000) * sa));
        }

        /// <summary>
        /// During the premium term the base calculation is used. After it, the factor is applied to
        /// paid-up value plus vested bonus plus FAB, with FAB counted only when the paid-up value
        /// is at least 200000. For example, (300000 + 100000 + 20000) * 90 / 100 = 378000.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
            {
                return base.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
            }

            long paidup = PaidupValue(policyDetail, calculationOn, includeFractionYear);
            decimal ssvFactor = this.SurrenderValueFactor(policyDetail, calculationOn);
            long vestedBonus = this.VestedBonus(policyDetail, calculationOn);
            long fab = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, policyDetail.Ppt) && paidup >= 200000)
            {
                fab = this.FabAmount(policyDetail, calculationOn);
            }
            long ssv = Convert.ToInt64(Math.Round((paidup + vestedBonus + fab) * ssvFactor / 100m));
            return ssv;
        }

        private void GeneralSettingSavedMessageReceived(GeneralSettingSavedMessage msg)
        {
            LoadGeneralSetting();
        }

        /// <summary>
        /// Fetches the settings record from the general setting service each time, so FabType sees
        /// the latest saved values.
        /// </summary>
        private void LoadGeneralSetting()
        {
            var gs = Mvx.Resolve<IGeneralSettingService>();
            _generalSetting = gs.FindById();
        }

        /// <summary>
        /// The status decides the end date and the sum used for FAB. Matured and fully paid-up
        /// policies run to calculationOn on Sa. Paid-up policies with a paid-up value of at least
        /// 200000 run to calculationOn on the paid-up value, or on 0 before MaxFupPossible. Other
        /// statuses run to the earlier of Fup and calculationOn.
        /// </summary>
        public override long FabAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long fab = 0;
            long sa = policyDetail.Sa;

            if (!String.IsNullOrEmpty(this.FabType))
            {
                var status = policyDetail.Status(calculationOn);
                int age = 0;
                DateTime upto = DateTime.MinValue;
                if (status == PolicyStatus.Matured || status == PolicyStatus.FullyPaidup)
                {
                    upto = calculationOn;
                }
                else if (status == PolicyStatus.Paidup)
                {
                    long paidup = PaidupValue(policyDetail, calculationOn, true);
                    if (paidup >= 200000)
                    {
                        upto = calculationOn;
                        if (calculationOn >= policyDetail.MaxFupPossible)
                        {
                            sa = paidup;
                        }
                        else
                        {
                            sa = 0;
                        }
                    }
                }
                else
                {
                    upto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }

                // A started policy year counts as a full year. For example, 15 years and some
                // months becomes 16.
                age = Helper.Age(false, policyDetail.Doc, upto);
                if (policyDetail.Doc.AddYears(age) < upto)
                {
                    age = age + 1;
                }

                // Unless bonus runs to the full term, the FAB duration is capped at Ppt.
                if (!this.BonusUptoTerm && age > policyDetail.Ppt)
                {
                    age = policyDetail.Ppt;
                }

                var fabRate = _fabService.FabRate(this.FabType, age, sa);
                // The FAB rate is per thousand of sa. A missing rate gives 0.
                fab = Convert.ToInt64(Math.Round((fabRate == null ? 0 : fabRate.Rate) / 1000 * sa));
            }

            return fab;
        }

        /// <summary>
        /// A positive rate entered on the policy takes priority over the service's projected rate.
        /// </summary>
        protected override decimal FutureBonusRate(PolicyDetail policyDetail)
        {
            if (policyDetail.BonusRate > 0)
                return policyDetail.BonusRate;

            return _bonusService.FutureBonusRate(this.BonusType, policyDetail.Term, policyDetail.Ppt, policyDetail.Sa);
        }

        /// <summary>
        /// Cover for young entrants is deferred. Ages up to 6 start at Doc + 2 years - 1 day. Age
        /// 7, the only integer that meets the second test, starts at Doc + 1 year - 1 day. Older
        /// entrants start on Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            int age = policyDetail.Age;
            if (age <= 6)
            {
                return policyDetail.Doc.AddYears(2).AddDays(-1);
            }
            else if (age >= 7 && age < 8)
            {
                return policyDetail.Doc.AddYears(8 - age).AddDays(-1);
            }

            return policyDetail.Doc;
        }

        /// <summary>
        /// Adds up the scheduled amounts dated on or before the earlier of Fup and calculationOn,
        /// and returns 0 when the policy has no plan.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int amount = 0;
            DateTime to = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));

            if (policyDetail.Plan != null)
            {
                foreach (var p in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
                {
                    if (p.Date <= to)
                        amount = amount + (int)p.Amount;
                }
            }

            return amount;
        }

        public override DateTime EndDate
        {
            get { return new DateTime(2020, 1, 31); }
        }

        /// <summary>
        /// The explicit IPlan member forwards to the class's own GaAmountCashValue.
        /// </summary>
        decimal IPlan.GaAmountCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return GaAmountCashValue(policyDetail, calculationOn, includeFractionYear);
        }
        #endregion
    }
}
