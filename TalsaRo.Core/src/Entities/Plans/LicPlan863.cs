/*
 * Supplies the plan-specific rules that the LicPlanNew base calls for one money-back plan: who may
 * enter, which term and premium-paying term pairs are offered, premium rates, loan and surrender
 * factors, guaranteed addition rates, survival benefits and death cover. Survival benefits fall
 * due every five years from a term-dependent start. SurvivalAmount prices one due date,
 * ReturnSchedule lists the due dates, and SurvivalBenefitPaid sums those already passed;
 * PaidupValue, GsvCalculation and SsvCalculation subtract that sum. ReturnSchedule and
 * RiskCoverCalculation change policyDetail.Fup while they run and put it back in a finally block,
 * so the object is briefly mutated during those calls.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan863 : LicPlanNew, IMoneyback
    {
        /// <summary>
        /// Hands every service to the base unchanged and seeds the inherited _maturityInstallments
        /// list with the single value 5, which goes with IsMaturityInstallmentsAvailable returning
        /// true.
        /// </summary>
        public LicPlan863(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _maturityInstallments = new List<int>() { 5 };
        }

        public override int Id => 863;
        public override string No => "863";
        public override string Name => "Dhan Rekha";
        public override DateTime StartDate => new DateTime(2021, 12, 13);
        public override int MinEntryAge => 0;
        public override int MaxEntryAge => 60;
        public override int MinTerm() => 20;
        /// <summary>
        /// Matches the largest term that Term and IsTermValid ever accept.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail) => 40;
        public override int MinSa(PolicyDetail policyDetail) => 200000;
        /// <summary>
        /// int.MaxValue leaves sum assured without an upper bound; only MinSa and SaMultipleOf
        /// constrain it.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;
        /// <summary>
        /// Caps entry age plus term in Term and IsTermValid; for example, entry age 45 allows terms
        /// 20 and 30 but not 40, since 45 + 40 = 85.
        /// </summary>
        public override int MaturityAge() => 80;
        protected override string BonusType => "";
        protected override string FabType => "";
        /// <summary>
        /// Used in RiskCoverCalculation as the minimum death cover for regular-premium policies,
        /// expressed in multiples of the annual premium.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 7;

        /// <summary>
        /// Delays risk for young entrants. Ages 0 to 6 all get Doc plus two years less one day. Age
        /// 7 gets Doc plus (8 - 7) = 1 year less one day. Ages 8 and up start on Doc itself.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            int age = policyDetail.Age;
            if (age <= 6)
            {
                DateTime dt = policyDetail.Doc;
                dt = dt.AddYears(2);
                return dt.AddDays(-1);
            }
            else if (age < 8)
            {
                DateTime dt = policyDetail.Doc;
                dt = dt.AddYears(8 - age);
                return dt.AddDays(-1);
            }
            return policyDetail.Doc;
        }

        /// <summary>
        /// Before risk starts, the cover is the sum of scheduled premiums dated on or before the
        /// earlier of Fup and calculationOn. Each amount is cast to int before it is added, and a
        /// null Plan yields 0.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long amount = 0;
            DateTime maxDate = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            if (policyDetail.Plan != null)
            {
                foreach (var item in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
                {
                    if (item.Date <= maxDate)
                    {
                        amount += (int)item.Amount;
                    }
                }
            }
            return amount;
        }

        public override int PremiumRateType => 863;

        /// <summary>
        /// The policy year is the completed years plus one. Once it passes Ppt, no premium is due,
        /// so the rate is zero; with Ppt 10, the 11th year returns 0. Otherwise the rate comes from
        /// the basic premium table by age, term, Ppt and the holder's gender. A null policyDetail
        /// also gives 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rate = default(decimal);
            if (policyDetail != null)
            {
                int policyYear = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
                if (policyYear > policyDetail.Ppt)
                    return decimal.Zero;
                rate = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Ppt, 1, policyDetail.Holder.Gender);
            }
            return rate;
        }
        /// <summary>
        /// Ppt 1 means single premium, so only the Single mode is offered. Every other Ppt gets the
        /// five regular modes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            if (ppt == 1)
            {
                return new List<Mode> { Core.Mode.Single };
            }
            return new List<Mode> { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
        }

        /// <summary>
        /// Bands the age last birthday. Ages 0 to 2 get only 40, and ages 3 to 7 get 30 and 40.
        /// Older ages get each of 20, 30 and 40 for which policyDetail.Age plus the term stays
        /// within MaturityAge. The banding uses the age last birthday, while the cap uses
        /// policyDetail.Age.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> list = new List<int>();
            int lastAge = AgeLastBirthday(policyDetail, policyDetail.Doc);
            if (lastAge >= 00 && lastAge <= 02)
            {
                list.Add(40);
            }
            else if (lastAge >= 03 && lastAge <= 07)
            {
                list.Add(30);
                list.Add(40);
            }
            else
            {
                if (policyDetail.Age + 20 <= MaturityAge())
                {
                    list.Add(020);
                }
                if (policyDetail.Age + 30 <= MaturityAge())
                {
                    list.Add(030);
                }
                if (policyDetail.Age + 40 <= MaturityAge())
                {
                    list.Add(040);
                }
            }
            return list;
        }
        /// <summary>
        /// Checks the general bounds first: term between 20 and 40 and Age + term ≤ 80. It then
        /// requires age last birthday plus term to lie in a band. Term 40 allows age last birthday
        /// 0 to 40, term 30 allows 3 to 50, and term 20 allows 8 to 60. For example, age last
        /// birthday 2 with term 30 gives 32 &lt; 33, so the check fails, which agrees with Term.
        /// Any other term, such as 25, returns false.
        /// </summary>
        public override bool IsTermValid(PolicyDetail policyDetail, int term)
        {
            if (term >= MinTerm() && term <= MaxTerm(policyDetail) && (term + policyDetail.Age <= MaturityAge()))
            {
                int lastAge = AgeLastBirthday(policyDetail, policyDetail.Doc);
                if (term == 40)
                {
                    if (term + lastAge < 40 || term + lastAge > 80)
                        return false;
                    return true;
                }
                else if (term == 30)
                {
                    if (term + lastAge < 33 || term + lastAge > 80)
                        return false;
                    return true;
                }
                else if (term == 20)
                {
                    if (term + lastAge < 28 || term + lastAge > 80)
                        return false;
                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Each term offers single premium (1) or a regular Ppt of half the term: 10 for term 20
        /// and 15 for term 30. For term 40, Ppt 20 is offered only when age + 40 ≤ 75, that is,
        /// entry age 35 or less. A term outside 20, 30 and 40 yields an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> list = new List<int>();
            if (term == 20)
            {
                list.Add(1);
                list.Add(10);
            }
            else if (term == 30)
            {
                list.Add(1);
                list.Add(15);
            }
            else if (term == 40)
            {
                list.Add(1);
                if (age + term <= 75)
                    list.Add(20);
            }
            return list;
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
            return SaRebate.DhanRekha(policyDetail, calculationOn);
        }

        /// <summary>
        /// Sum assured must be a multiple of 25000 on top of MinSa 200000, so 225000 is accepted
        /// and 210000 is not.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail) => 25000;

        protected override string SurrenderTable => "DR";

        /// <summary>
        /// GsvType is the table id that GsvFactor passes to SurrenderGsvService.Factor for
        /// regular-premium policies.
        /// </summary>
        protected override int GsvType => 863;
        protected override int GsvBonusType => 863;

        /// <summary>
        /// Single premium allows a loan three months after Doc. Regular premium requires at least
        /// two full years of premiums paid.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Ppt == 1)
                return calculationOn >= policyDetail.Doc.AddMonths(3);
            return policyDetail.PremiumPaidInYears >= 2;
        }

        /// <summary>
        /// For regular premium, in-force and fully paid-up policies lend 90%, and the paid-up
        /// states lend 80%. Any other status, lapsed for example, leaves the factor at 0, so
        /// LoanAmount returns 0. Single premium always uses 75%, whatever its status.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = default(decimal);
            if (policyDetail.Ppt > 1)
            {
                PolicyStatus status = policyDetail.Status(calculationOn);
                if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
                {
                    factor = 0.90m;
                }
                else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
                {
                    factor = 0.80m;
                }
            }
            else
            {
                factor = 0.75m;
            }
            return factor;
        }

        /// <summary>
        /// Only the DAB rider is auto-added. The others are optional, and none is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable> {
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false},
            };
        }

        public override Rules.EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                // Builds a new validator on every access.
                return new LicPlan863Validator();
            }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            // The maturity breakup comes from the helper built for guaranteed-addition plans,
            // since this plan uses GA rather than bonus.
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{Field = Field.Holder, Required =true},
                new RequiredFieldRecord{Field = Field.Proposer, Required =true},
                new RequiredFieldRecord{Field = Field.Mode, Required =true},
                new RequiredFieldRecord{Field = Field.Sa, Required =true},
            };
        }

        /// <summary>
        /// Pays only when calculationOn equals a due anniversary exactly, so any time-of-day
        /// difference misses it. Term 20 pays 10% of Sa at years 10 and 15, term 30 pays 15% at
        /// years 15, 20 and 25, and term 40 pays 20% at years 20, 25, 30 and 35. For example, Sa
        /// 200000 with term 20 pays 20000 at each of the two dates. Lapsed, paid-up and
        /// extended-claim-concession policies get 0 on those dates.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyStatus = policyDetail.Status(calculationOn);
            long survivalBenefit = 0;
            if (policyDetail.Term == 20)
            {
                if ((calculationOn == Helper.AddYears(policyDetail.Doc, 10) ||
                     (calculationOn == Helper.AddYears(policyDetail.Doc, 15))))
                {
                    if (policyStatus == PolicyStatus.Lapsed || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
                        survivalBenefit = 0;
                    else
                        survivalBenefit = (long)Math.Round(policyDetail.Sa * 0.10);
                }
            }
            else if (policyDetail.Term == 30)
            {
                if ((calculationOn == Helper.AddYears(policyDetail.Doc, 15)) ||
                    (calculationOn == Helper.AddYears(policyDetail.Doc, 20)) ||
                    (calculationOn == Helper.AddYears(policyDetail.Doc, 25)))
                {
                    if (policyStatus == PolicyStatus.Lapsed || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
                        survivalBenefit = 0;
                    else
                        survivalBenefit = (long)Math.Round(policyDetail.Sa * 0.15);
                }
            }
            else if (policyDetail.Term == 40)
            {
                if ((calculationOn == Helper.AddYears(policyDetail.Doc, 20)) ||
                    (calculationOn == Helper.AddYears(policyDetail.Doc, 25)) ||
                    (calculationOn == Helper.AddYears(policyDetail.Doc, 30)) ||
                    (calculationOn == Helper.AddYears(policyDetail.Doc, 35))
                    )
                {
                    if (policyStatus == PolicyStatus.Lapsed || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
                        survivalBenefit = 0;
                    else
                        survivalBenefit = (long)Math.Round(policyDetail.Sa * 0.20);
                }
            }

            // On the maturity date the result is replaced by Sa plus GA plus the amount from
            // LaAmount, with no status check, so maturity pays even where a survival instalment on
            // that date would be withheld.
            if (calculationOn == policyDetail.MaturityDate)
            {
                survivalBenefit = policyDetail.Sa + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false);
            }

            return survivalBenefit;
        }
        /// <summary>
        /// Fup is raised to MaxFupPossible so that each SurvivalAmount call below sees the maximum
        /// Fup. The original value is restored in finally even if a call throws.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var list = new List<PaymentRecord>();
            var fup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                int start = 0;
                if (policyDetail.Term == 20)
                {
                    start = 10;
                }
                else if (policyDetail.Term == 30)
                {
                    start = 15;
                }
                else if (policyDetail.Term == 40)
                {
                    start = 20;
                }
                // Walks five-year steps from the first due year up to and including the term; term
                // 20 visits years 10, 15 and 20. For a term outside 20, 30 and 40, start stays 0
                // and the walk begins at Doc. Dates past MaturityDate are dropped.
                for (int i = start; i <= policyDetail.Term; i += 5)
                {
                    DateTime dt = Helper.AddYears(policyDetail.Doc, i);
                    if (dt <= policyDetail.MaturityDate)
                        list.Add(new PaymentRecord { Date = dt, Amount = SurvivalAmount(policyDetail, dt) });
                }
            }
            finally
            {
                policyDetail.Fup = fup;
            }
            return list;
        }

        public override int VestingAge => 18;
        public override DateTime VestingDate(PolicyDetail policyDetail) => Common.VestingDate.Common(policyDetail);

        /// <summary>
        /// Reduces the base paid-up value by every survival instalment already due by
        /// calculationOn.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.PaidupValue(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Re-prices each due anniversary on or before calculationOn through SurvivalAmount and
        /// adds them up. For example, term 30 with Sa 300000 at year 22 gives 45000 + 45000 =
        /// 90000. Each past instalment is judged by the policy's status as SurvivalAmount sees it
        /// for that date, so an instalment withheld there adds nothing here.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long paidAmount = 0;
            if (policyDetail.Term == 20)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 15))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 15));
            }
            else if (policyDetail.Term == 30)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 15))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 15));
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20));
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 25))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 25));
            }
            else if (policyDetail.Term == 40)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20));
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 25))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 25));
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 30))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 30));
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 35))
                    paidAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 35));
            }
            return paidAmount;
        }

        /// <summary>
        /// Deducts survival benefits already paid from the base GSV and floors the result at zero,
        /// so a GSV of 30000 after 40000 paid becomes 0.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long gsv = base.GsvCalculation(policyDetail, calculationOn, includeFractionYear);
            gsv -= SurvivalBenefitPaid(policyDetail, calculationOn);
            return Math.Max(0, gsv);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Plan863(policyDetail, calculationOn);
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
        /// Sets death cover at 125% of Sa in RiskCoverCalculation; Sa 200000 gives 250000 before
        /// the premium floor and GA are applied.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25m;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Dhan Rekha is a limited premium payment plan which provides life assured with an option to pay the premiums for half of the policy term in regular mode as well as single premium.",
                "Guaranteed Addition benefits from 6th year onwards.",
                "A part of sum assured is paid to the policy holder periodically as survival benefit.",
                "Loan available after completion of 2 years for limited premium and 3 months for single premium.",
                "Life risk cover for the entire sum assured even afer payment of survival benefit.",
                "Surrender option available."
            };
        }

        public override string HighlightsImage => "moneybackstate.png";

        public override bool IsGaApplicable => true;

        /// <summary>
        /// Returns a whole-number rate keyed on completed years, which the base turns into GA.
        /// Years 0 to 4 give 0, 5 to 19 give 50, 20 to 29 give 55 and 30 to 39 give 60. Negative
        /// values and 40 or more fall through to 0. For example, 12 completed years give 50.
        /// </summary>
        public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var years = policyDetail.YearsCompleted(calculationOn);
            if (years >= 0 && years <= 4)
            {
                return 00;
            }
            else if (years >= 05 && years <= 19)
            {
                return 50;
            }
            else if (years >= 20 && years <= 29)
            {
                return 55;
            }
            else if (years >= 30 && years <= 39)
            {
                return 60;
            }
            return 00;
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
        /// AllowGsv compares premiums paid in years against this threshold: 0 for single premium, 2
        /// for regular premium.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
            {
                return 0;
            }
            return 2;
        }

        /// <summary>
        /// Yearly, half-yearly and quarterly modes get 30 days. Monthly and all
        /// other modes get 15 days.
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
            // Status for this plan comes from the shared Common914 rule.
            return Helpers.Status.Common914(policyDetail, calculationOn);
        }

        /// <summary>
        /// For single premium the threshold is 0, so any non-negative count of paid years allows
        /// GSV.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allowed = false;
            if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                allowed = true;
            return allowed;
        }

        /// <summary>
        /// Returns 0 while Helper.AgeHalfYear from Doc to calculationOn is below 3. That makes
        /// SsvCalculation give 0 in that period.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < 3)
                return 0;
            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        /// <summary>
        /// Policy year is completed years plus one. Single premium uses 0.75 in policy years 1 to 3
        /// and 0.9 after that. Regular premium reads a percentage from the GSV table by plan, term
        /// and policy year and divides it by 100, so a table value of 30 becomes 0.30.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int policyYear = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (policyDetail.Ppt == 1)
            {
                if (policyYear == 1 || policyYear == 2 || policyYear == 3)
                    return 0.75m;
                return 0.9m;
            }
            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, policyYear) / 100m;
        }

        public override bool IsMaturityInstallmentsAvailable => true;

        /// <summary>
        /// Gives 0 until a full year is completed. A notional bonus of 20%, 45% or 80% of Sa by
        /// term is added to Sa and scaled by premiums paid over total premiums; TotalNoOfPremiums
        /// must be non-zero, or decimal division throws. With Sa 200000, term 20 and 4 of 10
        /// premiums paid, (200000 + 40000) / 10 × 4 = 96000. GA is added and the sum is multiplied
        /// by SurrenderValueFactor / 100, which treats that factor as a percentage. Survival
        /// benefits already paid are then deducted, flooring at 0.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssv = 0L;
            int policyYear = policyDetail.YearsCompleted(calculationOn);
            if (policyYear >= 01)
            {
                decimal bonus = default(decimal);
                if (policyDetail.Term == 20)
                    bonus = policyDetail.Sa * 0.20m;
                else if (policyDetail.Term == 30)
                    bonus = policyDetail.Sa * 0.45m;
                else if (policyDetail.Term == 40)
                    bonus = policyDetail.Sa * 0.80m;
                long maturityAmount = (long)Math.Round((policyDetail.Sa + bonus) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                decimal factor = SurrenderValueFactor(policyDetail, calculationOn);
                long gaAmount = GaAmount(policyDetail, calculationOn, includeFractionYear);
                ssv = maturityAmount + gaAmount;
                ssv = (long)Math.Round(ssv * factor / 100m);
                long paidAmount = SurvivalBenefitPaid(policyDetail, calculationOn);
                ssv = Math.Max(0, ssv - paidAmount);
            }
            return ssv;
        }

        /// <summary>
        /// Only limited-premium policies (Term ≠ Ppt) that are fully paid-up or matured, with
        /// BonusUptoTerm set, can run past Fup; every other path returns Fup.
        /// </summary>
        protected override DateTime BonusUpto(PolicyDetail policyDetail, DateTime calculationOn)
        {
            DateTime dt;
            if (policyDetail.Term != policyDetail.Ppt)
            {
                PolicyStatus policyStatus = policyDetail.Status(calculationOn);
                if (policyStatus == PolicyStatus.FullyPaidup || policyStatus == PolicyStatus.Matured)
                {
                    if (BonusUptoTerm)
                    {
                        // Starts from the later of calculationOn and Fup. When calculationOn has
                        // reached Fup, dt moves to the next policy anniversary, even if dt is
                        // itself an anniversary. For example, if Helper.Age gives 12 for a date 12
                        // years 4 months after Doc, dt becomes Doc plus 13 years. The result is
                        // then capped at MaturityDate.
                        dt = new DateTime(Math.Max(calculationOn.Ticks, policyDetail.Fup.Ticks));
                        if (calculationOn >= policyDetail.Fup)
                        {
                            int age = Helper.Age(false, policyDetail.Doc, dt);
                            if (policyDetail.Doc.AddYears(age) <= dt)
                            {
                                dt = policyDetail.Doc.AddYears(age + 1);
                            }
                        }
                        dt = new DateTime(Math.Min(dt.Ticks, policyDetail.MaturityDate.Ticks));
                    }
                    else
                    {
                        dt = policyDetail.Fup;
                    }
                }
                else
                {
                    dt = policyDetail.Fup;
                }
            }
            else
            {
                dt = policyDetail.Fup;
            }
            return dt;
        }

        /// <summary>
        /// Lends only while a loan is allowed and the policy has not expired; Term 0 skips the
        /// expiry check. The loan is the larger of GSV and SSV, both with the fraction year, times
        /// LoanFactor. For example, GSV 80000 and SSV 100000 at 0.90 give 90000.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal amount = default(decimal);
            if (LoanAllowed(policyDetail, calculationOn))
            {
                if (policyDetail.Term == 0 || calculationOn < PolicyExpiryDate(policyDetail))
                {
                    long gsv = GuaranteedSurrenderValue(policyDetail, calculationOn, true);
                    long ssv = SpecialSurrenderValue(policyDetail, calculationOn, true);

                    amount = Math.Max(gsv, ssv);
                    amount = Math.Round(amount * LoanFactor(policyDetail, calculationOn));
                }
            }
            return (long)Math.Round(amount);
        }

        /// <summary>
        /// A lapsed policy has no cover. A paid-up policy gets its paid-up value plus vested bonus,
        /// GA and FAB. All other statuses get Sa × DeathMultiplier, floored at the annual-premium
        /// multiple, plus GA and any rider cover.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long basicRisk = 0;
            var policyStatus = Status(policyDetail, calculationOn);
            if (policyStatus != PolicyStatus.Lapsed)
            {
                if (policyStatus == PolicyStatus.Paidup)
                {
                    basicRisk = PaidupValue(policyDetail, calculationOn, true);
                    long vb = VestedBonus(policyDetail, calculationOn);
                    long ga = GaAmount(policyDetail, calculationOn, true);
                    long fab = FabAmount(policyDetail, calculationOn);

                    basicRisk = basicRisk + vb + ga + fab;
                }
                else
                {
                    DateTime fup = policyDetail.Fup;
                    DateTime dt = calculationOn;
                    DateTime maxFup = calculationOn;
                    try
                    {
                        if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.ExtendedClaimConcession)
                        {
                            // For in-force or concession policies, Fup is pulled back to the
                            // anniversary after the last full paid year when it runs past that
                            // anniversary. maxFup is the date GA is priced at. It can only move
                            // later than calculationOn, and it lands a day before Fup when
                            // premiums are fully due and bonus applies.
                            if (policyDetail.Fup <= policyDetail.MaxFupPossible)
                            {
                                int premiumPaidInYears = policyDetail.PremiumPaidInYears;
                                if (policyDetail.Doc.AddYears(premiumPaidInYears) < policyDetail.Fup)
                                {
                                    policyDetail.Fup = policyDetail.Doc.AddYears(premiumPaidInYears + 1);
                                }
                                if (policyDetail.Fup == policyDetail.MaxFupPossible && IsBonusApplicable)
                                {
                                    if (maxFup < policyDetail.Fup)
                                        maxFup = policyDetail.Fup.AddDays(-1);
                                }
                                else
                                {
                                    if (maxFup < policyDetail.Fup)
                                        maxFup = policyDetail.Fup;
                                }
                            }
                        }
                        long ga = GaAmount(policyDetail, maxFup, true);
                        // Death cover is Sa × 1.25. For regular premium it is floored at the
                        // annual premium without riders, as at Doc, times 7. For example, an
                        // annual premium of 40000 gives 280000, which beats 250000 on Sa 200000.
                        // GA is then added on top.
                        basicRisk = (long)Math.Round(basicRisk + policyDetail.Sa * DeathMultiplier(policyDetail, dt));
                        if (policyDetail.Ppt != 1)
                        {
                            int premiumMultipleOf5TimesRisCover = Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true), policyDetail.Mode) * RiskCoverTimesOfAnnualPremium;
                            basicRisk = Math.Max(basicRisk, premiumMultipleOf5TimesRisCover);
                        }

                        basicRisk += ga;
                    }
                    finally
                    {
                        // Restores Fup so callers see the object as they passed it; rider cover
                        // below uses the restored Fup.
                        policyDetail.Fup = fup;
                        calculationOn = dt;
                    }
                    // Adds each rider's own cover only while calculationOn lies from Doc up to,
                    // but not including, Doc plus that rider's term.
                    foreach (var item in policyDetail.Riders)
                    {
                        if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, item.Term))
                        {
                            basicRisk += item.Rider.RiskCover(policyDetail, item.Member, calculationOn);
                        }
                    }
                }
            }
            return basicRisk;
        }
    }
}
