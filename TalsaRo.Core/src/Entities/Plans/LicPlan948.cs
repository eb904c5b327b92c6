/*
 * Models a money-back endowment plan with terms of 14, 16, 18 or 20 years. It fixes entry, term
 * and Sa limits and chooses rate, commission, rebate and rider settings, mostly through shared
 * helpers. It also overrides the base plan's survival, paid-up, surrender, loan, risk-cover and
 * loyalty calculations. SurvivalAmount is the core: it pays a share of Sa at Doc+Term-4 and
 * Doc+Term-2 and the rest at maturity, and ReturnSchedule, SurvivalBenefitPaid, GsvCalculation and
 * SsvCalculation build on it. ReturnSchedule and RiskCoverCalculation change policyDetail.Fup for
 * the length of a calculation and restore it in a finally block, so callers get the object back
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Entities.Plans.Common;
using TalsaRo.Core.Services;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Money-back plan built on LicPlanNew. Apart from _surrenderService, every service passed in
    /// is handed to the base class.
    /// </summary>
    public class LicPlan948 : LicPlanNew, IMoneyback
    {
        /// <summary>
        /// Kept here so SurrenderValueFactor can look up the "BS" surrender table directly. The
        /// same instance is also passed to the base constructor.
        /// </summary>
        private readonly ISurrenderService _surrenderService;
        public LicPlan948(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService) 
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            this._surrenderService = surrenderService;
        }
        /// <summary>
        /// Id and No both identify the plan as 948. PremiumRateType, GsvType and GsvBonusType use a
        /// separate selector, 848.
        /// </summary>
        public override int Id { get { return 948; } }
        public override string No { get { return "948"; } }
        public override string Name { get { return "Bima Shree"; } }
        public override DateTime StartDate { get { return new DateTime(2020, 01, 02); } }
        /// <summary>
        /// Entry ages run from 8 to 55. Term() applies the same upper bound of 55, and it is the
        /// only age at which the 14-year term alone is offered.
        /// </summary>
        public override int MinEntryAge { get { return 8; } }
        public override int MaxEntryAge { get { return 55; } }
        /// <summary>
        /// Ppt uses this value as its lower bound for term.
        /// </summary>
        public override int MinTerm()
        {
            return 14;
        }
        /// <summary>
        /// Fixed at 20 whatever the policy detail.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }
        /// <summary>
        /// Sa must be at least 10 Lakh. Above that, SaMultipleOf sets steps of 1,00,000 and MaxSa
        /// sets no practical ceiling.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 10 * Constants.Lakh;
        }
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }
        /// <summary>
        /// The cap 69 equals the largest entry age plus the shortest term (55 + 14). Ppt rejects
        /// any age and term whose sum exceeds it.
        /// </summary>
        public override int MaturityAge()
        {
            return 69;
        }

        protected override string BonusType => "";
        protected override string FabType => "";

        public override int PremiumRateType { get { return 848; } }
        /// <summary>
        /// Used as a floor on death cover: seven times the annual premium without riders, in
        /// RiskCoverCalculation and SAOnDeath.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium { get { return 7; } }
        /// <summary>
        /// The same five modes are offered for every ppt, because the argument is ignored.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
        }
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.SaRebate.BimaShree(policyDetail, calculationOn);
        }
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 100000;
        }
        protected override int GsvType => 848;
        protected override int GsvBonusType => 848;
        /// <summary>
        /// The maturity breakup comes from the shared GaPlan helper rather than from this class's
        /// own maturity logic.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }
        #region validations
        /// <summary>
        /// Six fields are mandatory for this plan. Holder, Proposer, Mode, Sa, Loyalty and
        /// PayPremiumForYears are all marked Required = true.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord()
                {
                    Field = Field.Holder,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Proposer,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Mode,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Sa,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Loyalty,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.PayPremiumForYears,
                    Required = true
                }
            };
        }
        #endregion

        /// <summary>
        /// Returns the payout due on exactly calculationOn; any other date, or a term outside
        /// 14/16/18/20, returns 0. The shares of Sa add up to the whole Sa for each term:
        /// 0.3+0.3+0.4, 0.35+0.35+0.3, 0.4+0.4+0.2 and 0.45+0.45+0.1. For example, with term 20 and
        /// Sa 10,00,000 in force, the payouts are 4,50,000 at Doc+16 and Doc+18, then 1,00,000 plus
        /// GaAmount and LaAmount at maturity.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Status is read once, at the payout date, and selects one of three amounts. A paid-up
            // policy gets a pro-rata amount, a lapsed policy gets 0, and every other status gets
            // the full amount.
            var status = policyDetail.Status(calculationOn);
            long amount = 0;
            if (policyDetail.Term == 14)
            {
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 10) || calculationOn == Helper.AddYears(policyDetail.Doc, 12))
                {
                    // A paid-up installment is scaled by premiums paid over premiums due. For
                    // example, with Sa 10,00,000 and 7 of 10 premiums paid: 3,00,000 / 10 * 7 =
                    // 2,10,000.
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(policyDetail.Sa * 0.3 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.3);
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    // The maturity share of Sa comes from MaturitySA and is scaled pro rata.
                    // GaAmount is taken with includeFractionYear true, and LaAmount with death
                    // false.
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.4 + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                }
            }
            else if (policyDetail.Term == 16)
            {
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 12) || calculationOn == Helper.AddYears(policyDetail.Doc, 14))
                {
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(policyDetail.Sa * 0.35 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.35);
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.3 + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                }
            }
            else if (policyDetail.Term == 18)
            {
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 14) || calculationOn == Helper.AddYears(policyDetail.Doc, 16))
                {
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(policyDetail.Sa * 0.4 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.4);
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.2 + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                }
            }
            else if (policyDetail.Term == 20)
            {
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 16) || calculationOn == Helper.AddYears(policyDetail.Doc, 18))
                {
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(policyDetail.Sa * 0.45 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.45);
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    if (status == PolicyStatus.Paidup) amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                    else if (status == PolicyStatus.Lapsed) amount = 0;
                    else amount = (long)Math.Round(policyDetail.Sa * 0.1 + GaAmount(policyDetail, calculationOn: calculationOn, includeFractionYear: true) + LaAmount(policyDetail, calculationOn, death: false));
                }
            }
            return amount;
        }

        /// <summary>
        /// Builds three payments: Doc+Term-2 (i = 1), Doc+Term-4 (i = 2) and maturity, all valued
        /// through SurvivalAmount. The list is then ordered by date. For term 16 the order is
        /// Doc+12, Doc+14, then maturity.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var amountData = new List<PaymentRecord>();
            var fup = policyDetail.Fup;
            try
            {
                // Fup is pushed to MaxFupPossible so the schedule is valued as if premiums were
                // paid that far. The finally block puts the caller's Fup back even if
                // SurvivalAmount throws.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                for (int i = 1; i <= 2; i++)
                {
                    var amountDate = Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Term - i * 2);
                    amountData.Add(new PaymentRecord()
                    {
                        Date = amountDate,
                        Amount = SurvivalAmount(policyDetail, amountDate)
                    });
                }
                amountData.Add(new PaymentRecord()
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                policyDetail.Fup = fup;
            }

            if (amountData.Count > 0)
                amountData = amountData.OrderBy(x => x.Date).ToList();
            return amountData;
        }

        /// <summary>
        /// Adds up the two installment payouts whose dates are on or before calculationOn; the
        /// maturity payout is never included. Each installment is valued by SurvivalAmount at its
        /// own date, so its status is taken at that date. For example, with term 18 and
        /// calculationOn Doc+15, only the Doc+14 installment counts.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long survivalBenefitPaid = 0;
            if (policyDetail.Term == 14)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
                }
            }
            else if (policyDetail.Term == 16)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
                }
            }
            else if (policyDetail.Term == 18)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
                }
            }
            else if (policyDetail.Term == 20)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18))
                {
                    survivalBenefitPaid += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18));
                }
            }

            return survivalBenefitPaid;
        }
        /// <summary>
        /// Takes the base guaranteed surrender value and subtracts the survival installments
        /// already paid by calculationOn.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Offers each term whose age bound the proposer's age meets. For example, age 50 gives
        /// [14, 16], age 45 gives all four terms, and age 56 gives an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var data = new List<int>();

            if (policyDetail.Age <= 55) data.Add(14);
            if (policyDetail.Age <= 51) data.Add(16);
            if (policyDetail.Age <= 48) data.Add(18);
            if (policyDetail.Age <= 45) data.Add(20);

            data.Sort();

            return data;
        }
        /// <summary>
        /// At most one ppt is offered: term minus 4. It requires term ≥ 14 and age + term ≤ 69. For
        /// example, age 40 with term 20 gives [16], while age 52 with term 18 gives 70 and so an
        /// empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var data = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
            {
                data.Add(term - 4);
            }
            return data;
        }
        /// <summary>
        /// Commission and bonus-commission rates come from shared tables keyed by helper name, as
        /// do back-dating rules.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Plan847(policyDetail, calculationOn);
        }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return TalsaRo.Core.Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }
        /// <summary>
        /// Death cover starts at 1.25 times Sa. For example, Sa 10,00,000 gives 12,50,000 before
        /// the annual-premium floor is applied.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25M;
        }
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
        /// <summary>
        /// Loyalty starts at the anniversary LaApplicableAfterYears (5) after Doc.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(LaApplicableAfterYears(policyDetail));
        }
        /// <summary>
        /// Two conditions must both hold: the loyalty start date has been reached, and at least 5
        /// years' premiums have been paid. The death flag plays no part.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            return LaStartDate(policyDetail) <= calculationOn && policyDetail.PremiumPaidInYears >= LaApplicableAfterYears(policyDetail);
        }
        /// <summary>
        /// Returns a new two-entry list on every read, so changes made by a caller do not persist.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                return new List<LoyaltyBasedOnRecord>()
                {
                    new NavigationEntities.LoyaltyBasedOnRecord() { Id=LoyaltyBasedOn.SaYly, Name="SA (Yly)" },
                    new NavigationEntities.LoyaltyBasedOnRecord() { Id=LoyaltyBasedOn.Sa, Name="SA (One Time)" },
                };
            }
        }
        /// <summary>
        /// A loan needs at least SsvApplicableFromYear (2) years' premiums paid, and must be taken
        /// strictly before the maturity date.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail) && calculationOn < policyDetail.MaturityDate);
        }
        /// <summary>
        /// In-force, fully paid-up and matured policies lend at 0.9. Paid-up, matured paid-up and
        /// extended-claim-concession policies lend at 0.8. Any other status, such as Lapsed, gets
        /// 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor = 0;
            PolicyStatus policyStatus = policyDetail.Status(calculationOn);
            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup || policyStatus == PolicyStatus.Matured)
            {
                loanFactor = 0.9M;
            }
            else if (policyStatus == PolicyStatus.MaturedPaidup || policyStatus == PolicyStatus.Paidup
                || policyStatus == PolicyStatus.ExtendedClaimConcession)
            {
                loanFactor = 0.8M;
            }
            return loanFactor;
        }
        /// <summary>
        /// Five riders are available, and only the first is added automatically. None is inbuilt.
        /// Each call looks every rider up again through RiderService.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable()
                {
                    Rider = this.RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd =true,
                    Inbuilt=false
                },
                new RiderApplicable()
                {
                    Rider = this.RiderService.FindRiderById(Constants.AccidentRiderId),
                    AutoAdd = false,
                    Inbuilt=false
                },

                new RiderApplicable()
                {
                    Rider = this.RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt=false
                },
                new RiderApplicable()
                {
                    Rider = this.RiderService.FindRiderById(Constants.CinRiderId),
                    AutoAdd=false,
                    Inbuilt=false
                },
                new RiderApplicable()
                {
                    Rider = this.RiderService.FindRiderById(Constants.PwbRiderId),
                    AutoAdd=false,
                    Inbuilt=false
                },
            };
        }

        /// <summary>
        /// A new validator instance is created on every access.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator { get { return new LicPlan948Validator(); } }

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "A non-linked, with-profits, limited premium payment money back Plan life insurance scheme.",
                "Especially designed for targeted segment of High Net-worth individuals.",
                "Guaranteed Addition of Rs. 50 per thousand B.S.A. for the first five years and Rs. 55 per thousand B.S.A. from 6th policy year till the end of premium paying term.",
                "Terms available -  14, 16, 18 & 20 Yrs",
                "Minimum Basic Sum Assured : 10,00,000/-  (there after in multiples of 1,00,000/-)",
                "Maximum Basic Sum Assured : No Limit",
                "On Maturity, Sum Assured on Maturity along with accrued Guaranteed Additions and Loyalty Addition, if any, shall be payable",
                "Modes Allowed : Yly, Hly, Qly, Mly (NACH) & SSS",
                "Policy loan available"
            };
        }
        public override string HighlightsImage { get { return "moneybackstate.png"; } }
        public override bool IsGaApplicable { get { return true; } }

        /// <summary>
        /// The rate depends on completed policy years. Years 0 to 4 give 50, years 5 to 19 give 55,
        /// and anything else gives 0. For example, during the sixth policy year YearsCompleted is
        /// 5, so the rate is 55. This matches the 50/55 split described in the highlights.
        /// </summary>
        public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int policyYearAhead = policyDetail.YearsCompleted(calculationOn);
            if (policyYearAhead >= 0 && policyYearAhead <= 4)
            {
                return 50;
            }
            else if (policyYearAhead >= 5 && policyYearAhead <= 19)
            {
                return 55;
            }
            return 0;
        }

        protected override bool BonusUptoTerm { get { return false; } }
        /// <summary>
        /// GSV is allowed only before maturity, and only once at least 2 policy years have been
        /// completed and 2 years' premiums paid.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allowed = false;
            if (calculationOn < policyDetail.MaturityDate && policyDetail.YearsCompleted(calculationOn) >= 2 && policyDetail.PremiumPaidInYears >= 2)
            {
                allowed = true;
            }
            return allowed;
        }
        /// <summary>
        /// LoanAllowed and PaidupValue use this two-year threshold.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }
        public override MedicalType MedicalType => MedicalType.Plan849;
        protected override string SurrenderTable { get { return "BS"; } }
        /// <summary>
        /// Looks up the factor in the "BS" table, keyed by term and by the duration from Doc that
        /// Helper.AgeHalfYear computes. SsvCalculation divides the result by 100.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int maturityYear = policyDetail.Term;
            int age = policyDetail.AgeOnDate(calculationOn);
            decimal typeOfAge = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            return _surrenderService.SurrenderFactor(SurrenderTable, maturityYear, typeOfAge);
        }
        /// <summary>
        /// Values only the maturity share of Sa, prorated by premiums paid over premiums due, and
        /// returns 0 before 2 years' premiums are paid. For example, with term 20 and Sa 10,00,000
        /// the maturity share is 1,00,000; with 6 of 16 premiums paid the value is 37,500.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long paidupValue = 0;
            var premiumPaidInYears = 0;
            if (policyDetail.MaxFupPossible > policyDetail.Fup)
            {
                premiumPaidInYears = policyDetail.PremiumPaidInYears;
            }
            else
            {
                premiumPaidInYears = policyDetail.YearsCompleted(calculationOn);
            }
            if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
            {
                paidupValue = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
            }
            return paidupValue;
        }

        /// <summary>
        /// Gives the share of Sa payable at maturity: 0.4, 0.3, 0.2 or 0.1 for terms 14, 16, 18 or
        /// 20, and 0 for any other term. SurvivalAmount, PaidupValue and the base surrender
        /// calculations use it.
        /// </summary>
        private decimal MaturitySA(PolicyDetail policyDetail)
        {
            decimal amount = 0;
            if (policyDetail.Term == 14)
            {
                amount = policyDetail.Sa * 0.4M;
            }
            else if (policyDetail.Term == 16)
            {
                amount = policyDetail.Sa * 0.3M;
            }
            else if (policyDetail.Term == 18)
            {
                amount = policyDetail.Sa * 0.2M;
            }
            else if (policyDetail.Term == 20)
            {
                amount = policyDetail.Sa * 0.1M;
            }
            return amount;
        }
        /// <summary>
        /// Calls base.PaidupValue explicitly, not this class's override. The value is then (paid-up
        /// + GA) × factor / 100, plus LA, minus installments already paid, floored at 0. For
        /// example, paid-up 5,00,000 with GA 2,00,000 at factor 40 gives 2,80,000. If 4,50,000 has
        /// already been paid out, the result is 0.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long surrenderValue = 0;
            if (policyDetail.PremiumPaidInYears >= 2)
            {
                var paidupValue = base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
                var surrenderValueFactor = SurrenderValueFactor(policyDetail, calculationOn);
                var guaranteedAdditions = GaAmount(policyDetail, calculationOn, includeFractionYear);

                long la = LaAmount(policyDetail, calculationOn, false);
                var alreadyPaid = SurvivalBenefitPaid(policyDetail, calculationOn);
                // The cast to long truncates after the factor is applied, and before LA is added
                // and paid installments are taken off.
                surrenderValue = Math.Max((long)(((decimal)paidupValue + guaranteedAdditions) * surrenderValueFactor / 100) + la - alreadyPaid, 0);

            }
            return surrenderValue;
        }
        //sa + bonus + ga + la
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A lapsed or paid-up policy gets DeathPaidupValue, plus GA and LA only when that
            // value is positive. Any other status gets Sa × 1.25, raised to seven annual premiums
            // when Ppt is not 1, plus bonus, FAB, GA and LA, plus the cover of each rider still in
            // its term. For example, Sa 10,00,000 with an annual premium of 2,00,000 has a floor
            // of 14,00,000, which replaces 12,50,000.
            long totalRisk = 0;
            var status = Status(policyDetail, calculationOn);
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                totalRisk = DeathPaidupValue(policyDetail, calculationOn, true);
                if (totalRisk > 0)
                {
                    totalRisk += GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, true);
                }
            }
            else
            {
                var fup = policyDetail.Fup;
                var actualCalculationOn = calculationOn;
                try
                {

                    if (status == PolicyStatus.Inforce && policyDetail.Fup <= policyDetail.MaxFupPossible)
                    {
                        var yearsCompleted = policyDetail.PremiumPaidInYears;
                        // A Fup falling after the last paid anniversary, such as partway through a
                        // year in a sub-yearly mode, is rounded up to the next anniversary. For
                        // example, with 3 years paid it becomes Doc+4. calculationOn is then moved
                        // up to Fup, so additions count through the paid period.
                        if (policyDetail.Doc.AddYears(yearsCompleted) < policyDetail.Fup) policyDetail.Fup = policyDetail.Doc.AddYears(yearsCompleted + 1);
                        if (calculationOn < policyDetail.Fup)
                            calculationOn = policyDetail.Fup;
                    }
                    else if (status == PolicyStatus.FullyPaidup)
                    {
                        // For a fully paid-up policy before maturity, the date moves forward to
                        // the next anniversary. For example, Doc+17y3m becomes Doc+18.
                        var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
                        if (calculationOn < policyDetail.MaturityDate)
                            calculationOn = policyDetail.Doc.AddYears(yearsCompleted + 1);
                    }

                    // Bonus, FAB and GA are read at the shifted date. LA and the death multiplier
                    // use the caller's original date.
                    long bonus = BonusAmount(policyDetail, calculationOn);
                    long fab = FabAmount(policyDetail, calculationOn);
                    long ga = GaAmount(policyDetail, calculationOn, true);
                    long la = LaAmount(policyDetail, actualCalculationOn, true);
                    totalRisk += (long)Math.Round(policyDetail.Sa * DeathMultiplier(policyDetail, actualCalculationOn), 0);
                    if (policyDetail.Ppt != 1)
                    {
                        var minRiskCover = TalsaRo.Core.Helpers.Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0), policyDetail.Mode) * RiskCoverTimesOfAnnualPremium;
                        totalRisk = Math.Max(totalRisk, minRiskCover);
                    }
                    totalRisk += bonus + fab + ga + la;
                }
                finally
                {
                    // Restores Fup and the original calculationOn, so the rider loop below tests
                    // each rider against the caller's date.
                    policyDetail.Fup = fup;
                    calculationOn = actualCalculationOn;
                }

                foreach (var item in policyDetail.Riders)
                {
                    // A rider adds its own cover only from Doc up to, but not including, Doc plus
                    // that rider's term.
                    if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, item.Term))
                        totalRisk += item.Rider.RiskCover(policyDetail, item.Member, calculationOn);
                }
            }
            return totalRisk;
        }
        /// <summary>
        /// Gives 0 until 2 years' premiums have been paid. After that it is SAOnDeath prorated by
        /// premiums paid. For example, 12,50,000 with 4 of 16 premiums paid gives 3,12,500.
        /// </summary>
        private long DeathPaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long deathPaidupValue = 0;
            if (policyDetail.PremiumPaidInYears >= 2)
            {
                deathPaidupValue = (long)Math.Round((decimal)SAOnDeath(policyDetail, calculationOn) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid, 0);
            }
            return deathPaidupValue;
        }
        /// <summary>
        /// Death Sa is Sa × 1.25, truncated to long. The next lines raise it to the
        /// seven-annual-premium floor if that is larger.
        /// </summary>
        private long SAOnDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long amount = (long)(policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn));
            //Risk cover amount>=7*Ann. Prem
            int minRiskCover = TalsaRo.Core.Helpers.Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0), policyDetail.Mode) * RiskCoverTimesOfAnnualPremium;
            return Math.Max(amount, minRiskCover);
        }
        /// <summary>
        /// Sets the end date up to which loyalty accrues. For fully paid-up or matured policies it
        /// is the anniversary at the completed years, or the next anniversary when death is true,
        /// capped at maturity. For example, at Doc+7y4m that gives Doc+7, or Doc+8 on death. For
        /// in-force policies it is the later of Fup and calculationOn on death, otherwise the
        /// earlier of the two.
        /// </summary>
        protected override DateTime LaUpto(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            DateTime upto;
            PolicyStatus policyStatus = policyDetail.Status(calculationOn);
            if (policyStatus == PolicyStatus.FullyPaidup || policyStatus == PolicyStatus.Matured)
            {
                upto = calculationOn;
                var age = 0;
                if (death)
                {
                    age = Helper.Age(false, policyDetail.Doc, upto) + 1;
                }
                else
                {
                    age = Helper.Age(false, policyDetail.Doc, upto);
                }
                upto = policyDetail.Doc.AddYears(age);
                upto = new DateTime(Math.Min(upto.Ticks, policyDetail.MaturityDate.Ticks));
            }
            else if (policyStatus == PolicyStatus.Inforce)
            {
                if (death)
                {
                    upto = new DateTime(Math.Max(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
                else
                {
                    upto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
            }
            else //Paidup/RPU
            {
                if (death)
                {
                    upto = new DateTime(Math.Max(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
                upto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            }
            return upto;
        }
        /// <summary>
        /// Status comes from the PaidupInTwoYear helper. SurvivalAmount, LoanFactor and LaUpto call
        /// policyDetail.Status directly instead of this override.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.PaidupInTwoYear(policyDetail, calculationOn);
        }
        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Entities.Plans.Common.VestingDate.Vesting834(policyDetail);
        }

        public override bool IsMaturityInstallmentsAvailable => true;
        /// <summary>
        /// yearsCompleted here is the current policy year: completed years plus one. Year 2 gives
        /// 0.3, year 3 gives 0.35, and the last two years of the term give 0.9. Other years read
        /// the GSV table and divide by 100. For example, with term 16 both years 15 and 16 give
        /// 0.9.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int yearsCompleted = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (yearsCompleted == 2)
            {
                return 0.3M;
            }
            else if (yearsCompleted == 3)
            {
                return 0.35M;
            }
            else if (yearsCompleted == policyDetail.Term ||
                yearsCompleted == policyDetail.Term - 1)
            {
                return 0.9M;
            }
            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, yearsCompleted) / 100;
        }
        /// <summary>
        /// Yearly, half-yearly and quarterly modes get 30 days' grace. Every other mode, including
        /// MlyECS and SSS, gets 15 days.
        /// </summary>
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
            {
                return dueDate.AddDays(30);
            }
            else
                return dueDate.AddDays(15);
        }
        /// <summary>
        /// This five-year period drives both LaStartDate and the premium-years test in
        /// LoyaltyAllowed.
        /// </summary>
        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
        /// <summary>
        /// For in-force-like statuses the rate age is the completed years from Doc to
        /// calculationOn. On death, one is added once calculationOn reaches the anniversary
        /// Doc+currentAge. Other statuses use the completed years from Doc to Fup. The age is
        /// capped at Term, so a term-14 policy at 16 years is rated at 14.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            PolicyStatus status = this.Status(policyDetail, calculationOn);
            int age;
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup ||
                    status == PolicyStatus.ExtendedClaimConcession || status == PolicyStatus.Matured)
            {
                int currentAge = TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                {
                    if (calculationOn >= policyDetail.Doc.AddYears(currentAge))
                        currentAge++;
                }
                age = currentAge;
            }
            else
            {
                age = TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            }
            return Helpers.LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }
    }
}
