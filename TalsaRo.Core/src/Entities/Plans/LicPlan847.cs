/*
 * Defines one money-back plan by overriding a base plan's data and calculation hooks. Limits,
 * modes, rates, rebates, commission and status come from shared helper classes, while payouts,
 * paid-up, surrender, loyalty and death-cover figures are worked out here. SurvivalAmount is the
 * core: the term picks two interim payout dates and a maturity share of Sa. SurvivalBenefitPaid
 * adds up the interim payouts already due, and GsvCalculation and SsvCalculation subtract that
 * total. ReturnSchedule and RiskCoverCalculation temporarily overwrite policyDetail.Fup and
 * restore it in a finally block, so the PolicyDetail passed in is changed while those calls run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan847 : LicPlanNew, IMoneyback
    {
         /// <summary>
         /// A second reference to the surrender service also passed to the base constructor, kept
         /// so SurrenderValueFactor can call SurrenderFactor directly.
         /// </summary>
         readonly ISurrenderService _surrenderService;

        public LicPlan847(
            IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService
            )
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _surrenderService = surrenderService;
        }

        #region Data

        public override int Id => 847;
        public override string No => "847";
        public override string Name => "Jeevan Shiromani";
        public override DateTime StartDate => new DateTime(2017, 12, 19);
        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 55;

        public override int MinTerm()
        {
            return 14;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            // Digits are grouped in lakh/crore style, so the minimum is ten million.
            return 1_00_00_000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            // int.MaxValue leaves no practical upper limit on Sa.
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            // Ppt offers a premium term only when entry age plus term stays within this age, for
            // example age 55 with term 14.
            return 69;
        }

        protected override string BonusType => "";
        protected override string FabType => "";
        public override int PremiumRateType => Id;
        /// <summary>
        /// RiskCoverCalculation and SAOnDeath hard-code the same multiplier of 10, so changing this
        /// value alone does not change their results.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 10;

        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> {
                Core.Mode.Yly,
                Core.Mode.Hly,
                Core.Mode.Qly,
                Core.Mode.MlyECS,
                Core.Mode.SSS
            };
        }

	    protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate,
		    DateTime calculationOn)
	    {
		    return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
	    }

	    public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
	    {
		    return Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
	    }

	    protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return SaRebate.JeevanShiromani(policyDetail, calculationOn);
		}

	    public override int SaMultipleOf(PolicyDetail policyDetail)
	    {
		    // Sa must be a multiple of 500,000.
		    return 5_00_000;
	    }

	    protected override int GsvType => 847;
	    protected override int GsvBonusType => 847;

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord { Field = Field.Holder, Required = true },
                new RequiredFieldRecord { Field = Field.Mode, Required = true },
                new RequiredFieldRecord { Field = Field.Sa, Required = true },
                new RequiredFieldRecord { Field = Field.Loyalty, Required = true },
                new RequiredFieldRecord { Field = Field.PayPremiumForYears, Required = true }
            };
        }

	    /// <summary>
	    /// Returns only the payout that falls due exactly on calculationOn, and zero on any other
	    /// date or for a term other than 14, 16, 18 or 20. Interim payouts fall at term-4 and
	    /// term-2 years from Doc, and each is a fixed share of Sa: 30%, 35%, 40% or 45% for terms
	    /// 14, 16, 18 and 20. The maturity payout is the MaturitySA share plus GA and LA, so the
	    /// three shares add up to all of Sa (for example 0.35 + 0.35 + 0.3 for term 16).
	    /// </summary>
	    public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
	    {
		    // Status is taken once at calculationOn, and a Paidup status scales each share by
		    // premiums paid over total premiums.
		    var status = policyDetail.Status(calculationOn);
		    long amount = 0;
		    if (policyDetail.Term == 14)
		    {

			    // The dates are compared exactly, so a date even a day or a tick off yields zero.
			    if ((calculationOn == Helper.AddYears(policyDetail.Doc, 10)) || (calculationOn == Helper.AddYears(policyDetail.Doc, 12)))
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
					    // Example: Sa 10,000,000, term 14, 20 of 40 premiums paid gives 3,000,000
					    // / 40 × 20 = 1,500,000.
					    amount = (long)Math.Round((policyDetail.Sa * 0.3) / policyDetail.TotalNoOfPremiums * years);
				    }
				    else
				    {
					    amount = (long)Math.Round((policyDetail.Sa * 0.3));
				    }
			    }
			    else if (calculationOn == policyDetail.MaturityDate)
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
					    // A paid-up policy gets its maturity share pro-rated by premiums paid,
					    // while GA and LA are added in full as computed for that date.
					    amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums *
					                                years + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
				    else
				    {
					    amount = (long)Math.Round(policyDetail.Sa * 0.4 + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
			    }
		    }

		    if (policyDetail.Term == 16)
		    {
			    if ((calculationOn == Helper.AddYears(policyDetail.Doc, 12)) || (calculationOn == Helper.AddYears(policyDetail.Doc, 14)))
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
					    // Example: Sa 10,000,000 with 6 of 12 premiums paid gives 3,500,000 / 12 ×
					    // 6 = 1,750,000.
					    amount = (long)Math.Round((policyDetail.Sa * 0.35) / policyDetail.TotalNoOfPremiums * years);
				    }
				    else
				    {
					    amount = (long)Math.Round((policyDetail.Sa * 0.35));
				    }
			    }
			    else if (calculationOn == policyDetail.MaturityDate)
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
						amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums *
					                                years + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
				    else
				    {
						amount = (long)Math.Round((policyDetail.Sa * 0.3) + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
			    }
		    }

		    if (policyDetail.Term == 18)
		    {
			    if ((calculationOn == Helper.AddYears(policyDetail.Doc, 14)) || (calculationOn == Helper.AddYears(policyDetail.Doc, 16)))
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
					    amount = (long)Math.Round((policyDetail.Sa * 0.4) / policyDetail.TotalNoOfPremiums * years);
				    }
				    else
				    {
					    amount = (long)Math.Round((policyDetail.Sa * 0.4));
				    }
			    }
			    else if (calculationOn == policyDetail.MaturityDate)
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
					    amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums *
					                                years + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
				    else
				    {
					    amount = (long)Math.Round(policyDetail.Sa * 0.2 + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
			    }
		    }

		    if (policyDetail.Term == 20)
		    {
			    if ((calculationOn == Helper.AddYears(policyDetail.Doc, 16)) || (calculationOn == Helper.AddYears(policyDetail.Doc, 18)))
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
					    amount = (long)Math.Round((policyDetail.Sa * 0.45) / policyDetail.TotalNoOfPremiums * years);
				    }
				    else
				    {
					    amount = (long)Math.Round((policyDetail.Sa * 0.45));
				    }
			    }
			    else if (calculationOn == policyDetail.MaturityDate)
			    {
				    if (status == PolicyStatus.Paidup)
				    {
					    var years = policyDetail.NoOfPremiumPaid;
					    amount = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums *
					                                years + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
				    else
				    {
					    amount = (long)Math.Round(policyDetail.Sa * 0.1 + GaAmount(policyDetail, calculationOn, true) +
					                                LaAmount(policyDetail, calculationOn, false));
				    }
			    }
		    }
		    return amount;
	    }

	    /// <summary>
	    /// Builds the payout schedule of two interim payments plus maturity. The paid-up-to date is
	    /// advanced to MaxFupPossible while the amounts are computed, and the finally block puts
	    /// the caller's value back even if a calculation throws.
	    /// </summary>
	    public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
	    {
		    var list = new List<PaymentRecord>();
		    var fup = policyDetail.Fup;
		    try
		    {
			    policyDetail.Fup = policyDetail.MaxFupPossible;
			    for (var i = 1; i <= 2; i++)
			    {
				    // i = 1 gives term-2 years and i = 2 gives term-4 years, so for term 18 the
				    // dates are Doc+16 and Doc+14.
				    var paymentDate = Helper.AddYears(policyDetail.Doc, policyDetail.Term - (i * 2));
				    var amount = SurvivalAmount(policyDetail, paymentDate);

					list.Add(new PaymentRecord { Date = paymentDate, Amount = amount });
			    }

				list.Add(new PaymentRecord { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });

		    }
		    finally
		    {
				policyDetail.Fup = fup; 
		    }

		    // Sorting by date puts the earlier interim payout first and maturity last.
		    if (list.Count > 0)
			    list = (from x in list orderby x.Date select x).ToList();

		    return list;
	    }

	    /// <summary>
	    /// Cumulative interim payouts already due by calculationOn, each recomputed through
	    /// SurvivalAmount at its own due date. The maturity payout is never included, and any other
	    /// term gives zero. Example: term 20 at Doc+17 counts only the Doc+16 payout, 45% of Sa for
	    /// an in-force policy.
	    /// </summary>
	    public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
	    {
		    long amount = 0;
		    if (policyDetail.Term == 14)
		    {
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
		    }
		    else if (policyDetail.Term == 16)
		    {
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
		    }
		    else if (policyDetail.Term == 18)
		    {
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
		    }
		    else if (policyDetail.Term == 20)
		    {
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
			    if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18))
				    amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18));
		    }
		    return amount;
	    }

	    protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
	    {
		    // The base guaranteed surrender value is reduced by the interim payouts already made
		    // before it is returned.
		    return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
	    }

	    /// <summary>
	    /// Each term is offered only up to its own maximum entry age. For example, age 50 gets 14
	    /// and 16, and any age over 55 gets an empty list.
	    /// </summary>
	    public override IList<int> Term(PolicyDetail policyDetail)
        {
            var list = new List<int>();
            if (policyDetail.Age <= 55)
                list.Add(14);
            if (policyDetail.Age <= 51)
                list.Add(16);
            if (policyDetail.Age <= 48)
                list.Add(18);
            if (policyDetail.Age <= 45)
                list.Add(20);
            list.Sort();
            return list;
        }
        /// <summary>
        /// The premium paying term is always term minus 4 (16 gives 12), which is also the year of
        /// the first interim payout. The result is empty when the term is under MinTerm or maturity
        /// would pass MaturityAge.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var list = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
                list.Add(term - 4);
            return list;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Plan847(policyDetail, calculationOn);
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

        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Death cover is 125% of Sa. RiskCoverCalculation and SAOnDeath both use it, with ten
            // annual premiums as the floor.
            return (decimal)1.25;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return PermanentDisability.General(policyDetail, calculationOn);
        }

        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            // Loyalty addition is counted from the fifth policy anniversary.
            return policyDetail.Doc.AddYears(5);
        }
        
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            // Needs both that anniversary to have passed and at least five years of premiums paid.
            return LaStartDate(policyDetail) <= calculationOn && policyDetail.PremiumPaidInYears >= 5;
        }
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                return new List<LoyaltyBasedOnRecord>
                {
                    new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)" },
                    new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)" },
                };
            }
        }

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs one year's premium paid, one full policy year completed and a date
            // before maturity.
            return policyDetail.PremiumPaidInYears >= 1 && policyDetail.YearsCompleted(calculationOn) >= 1 && calculationOn < policyDetail.MaturityDate;
        }

        /// <summary>
        /// Lends 90% for in-force, fully paid-up or matured policies and 80% for paid-up,
        /// matured-paid-up or extended-claim-concession ones. Every other status gets a factor of
        /// zero.
        /// </summary>
        protected override Decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor;
            var status = policyDetail.Status(calculationOn);
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.Matured:
                    loanFactor = (decimal)0.9;
                    break;

                case PolicyStatus.MaturedPaidup:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    loanFactor = (decimal)0.8;
                    break;

                default:
                    loanFactor = new decimal();
                    break;
            }
            return loanFactor;

        }
        /// <summary>
        /// Only the first rider is auto-added, and the rest are optional.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
               new RiderApplicable { Rider=RiderService.FindRiderById(Constants.DabRiderId),AutoAdd=true,Inbuilt=false},
               new RiderApplicable{Rider=RiderService.FindRiderById(Constants.AccidentRiderId)},
               new RiderApplicable{Rider=RiderService.FindRiderById(Constants.TermRiderNewId)},
               new RiderApplicable{Rider=RiderService.FindRiderById(Constants.CinRiderId)},
            };
        }
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan847Validator();
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "A non-linked, with-profits, limited premium payment money back Plan life insurance scheme.",
                "Especially designed for targeted segment of High Net-worth individuals.",
                "Guaranteed Addition of Rs. 50 per thousand B.S.A. for the first five years and Rs. 55 per thousand B.S.A. from 6th policy year till the end of premium paying term.", 
                "Terms available -  14, 16, 18 & 20 Yrs",
                "Minimum Basic Sum Assured : 1,00,00,000/-  (there after in multiples of 5,00,000/-)",
                "Maximum Basic Sum Assured : No Limit",
                "On Maturity, Sum Assured on Maturity along with accrued Guaranteed Additions and Loyalty Addition, if any, shall be payable",
                "Modes Allowed : Yly, Hly, Qly, Mly (NACH) & SSS",
                "Policy loan available"
            };
        }
        public override string HighlightsImage => "moneybackstate.png";

        public override bool IsGaApplicable => true;

        /// <summary>
        /// GA rate per thousand Sa is chosen by completed policy years: 50 for 0–4, 55 for 5–19 and
        /// zero from year 20 on. For example, 7 completed years gives 55.
        /// </summary>
        public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
            if (yearsCompleted >= 0 && yearsCompleted <= 4) return 50;
            if (yearsCompleted >= 5 && yearsCompleted <= 19) return 55;
            return decimal.Zero;
        }

        protected override bool BonusUptoTerm => false;

        /// <summary>
        /// GSV is allowed only before maturity and only after one full policy year with at least
        /// one year's premium paid.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allow = false;
            if (calculationOn < policyDetail.MaturityDate)
            { 
                if ((calculationOn >= policyDetail.Doc.AddYears(1)) && policyDetail.YearsCompleted(calculationOn) >= 1 && policyDetail.PremiumPaidInYears >= 1)
                    allow = true;
            }

            return allow;
        }
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 1;
        }
        protected override string SurrenderTable => "JS";

        /// <summary>
        /// The factor is looked up in the surrender table by term and by the duration from Doc to
        /// calculationOn as returned by AgeHalfYear.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var term = policyDetail.Term;
            var age = policyDetail.AgeOnDate(calculationOn);
            decimal fractionYear=Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            return _surrenderService.SurrenderFactor(SurrenderTable, term, fractionYear);
     
        }
        
        /// <summary>
        /// Paid-up value is the maturity share of Sa pro-rated by premiums paid, and it stays zero
        /// until premiums have been paid for SsvApplicableFromYear years. Example: term 14, Sa
        /// 10,000,000, 30 of 40 premiums gives 4,000,000 / 40 × 30 = 3,000,000.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var years = policyDetail.MaxFupPossible > policyDetail.Fup ? policyDetail.PremiumPaidInYears : policyDetail.YearsCompleted(calculationOn);
            long ssv = 0;

            if ((policyDetail.PremiumPaidInYears) >= SsvApplicableFromYear(policyDetail))
            {
                ssv = (long)Math.Round((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid));
            }

            return ssv;
        }

        /// <summary>
        /// The share of Sa paid at maturity is 40%, 30%, 20% or 10% for terms 14, 16, 18 and 20. It
        /// is the complement of the two interim payouts in SurvivalAmount, and any other term gives
        /// zero.
        /// </summary>
        private decimal MaturitySA(PolicyDetail policyDetail)
        {
            decimal sa = 0;
            if (policyDetail.Term == 14)
                sa = policyDetail.Sa * (decimal)0.4;
            else if (policyDetail.Term == 16)
                sa= policyDetail.Sa * (decimal)0.3;
            else if (policyDetail.Term == 18)
                sa = policyDetail.Sa * (decimal)0.2 ;
            else if (policyDetail.Term == 20)
                sa = policyDetail.Sa * (decimal)0.1;
            return sa;
        }

	    /// <summary>
	    /// Within the first full policy year the result is zero. After that, the base special
	    /// surrender value has loyalty added and interim payouts already made subtracted, and the
	    /// result is floored at zero so large payouts cannot make it negative.
	    /// </summary>
	    protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn,
		    bool includeFractionYear)
	    {
		    long ssv = 0;
		    if (policyDetail.YearsCompleted(calculationOn) >= 1)
		    {
			    ssv = base.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
			    var la = LaAmount(policyDetail, calculationOn, false);
			    var survivalBenefitPaid = SurvivalBenefitPaid(policyDetail, calculationOn);
			    ssv = Math.Max(ssv + la - survivalBenefitPaid, 0);
		    }

		    return ssv;
	    }

	    /// <summary>
	    /// For a lapsed or paid-up policy, cover is the pro-rated death sum assured plus GA and LA,
	    /// added only when that sum is positive. Otherwise cover is the larger of 125% of Sa and
	    /// ten annual premiums, plus bonus, FAB, GA and LA. The riders in force on calculationOn
	    /// are then added.
	    /// </summary>
	    protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
			long riskCover = 0;
            var status = Status(policyDetail, calculationOn);

            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                riskCover = DeathPaidupValue(policyDetail, calculationOn, true);

				if (riskCover > 0)
					riskCover = riskCover + GaAmount(policyDetail, calculationOn, true) +
					            LaAmount(policyDetail, calculationOn, true);
            }
            else
            {
                var fup = policyDetail.Fup;
                var originalCalculationOn = calculationOn;

                try
                {
                    // For an in-force policy, the paid-up-to date may be pulled back and the
                    // calculation date moved up to it, so that bonus, FAB and GA are taken at the
                    // paid-up-to date.
                    if (status == PolicyStatus.Inforce && policyDetail.Fup <= policyDetail.MaxFupPossible)
                    {
                        var yearsPaid = policyDetail.PremiumPaidInYears;
                        // If Fup is later than the anniversary matching the years paid, it is set
                        // to the next one. For example, 3 years paid with Fup past Doc+3 gives
                        // Doc+4.
                        if (policyDetail.Doc.AddYears(yearsPaid) < policyDetail.Fup)
                            policyDetail.Fup = policyDetail.Doc.AddYears(yearsPaid + 1);
                        if (calculationOn < policyDetail.Fup)
                            calculationOn = policyDetail.Fup;
                    }
                    else if (status == PolicyStatus.FullyPaidup)
                    {
                        var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
                        if (calculationOn < policyDetail.MaturityDate)
                            calculationOn = policyDetail.Doc.AddYears(yearsCompleted + 1);
                    }

                    var bonus = BonusAmount(policyDetail, calculationOn);
                    var fab = FabAmount(policyDetail, calculationOn);
                    var ga = GaAmount(policyDetail, calculationOn, true);
                    // LA is taken at the original date, unlike bonus, FAB and GA.
                    var la = LaAmount(policyDetail, originalCalculationOn, true);

					// riskCover is still zero here, so this rounds Sa times the death multiplier.
					riskCover = (long)Math.Round(riskCover + (policyDetail.Sa * DeathMultiplier(policyDetail, originalCalculationOn)), 0);

					// The ten-annual-premium floor is skipped for a single-premium policy.
					if (policyDetail.Ppt != 1)
					{
						var annualPremium = PremiumWithoutRider(policyDetail, policyDetail.Doc,
							                    decimal.Zero, true).AnnualPremium(policyDetail.Mode) * 10;
						riskCover = Math.Max(riskCover, annualPremium);
					}

					riskCover = riskCover + bonus + fab + ga + la;
				}
                finally
                {
                    // Fup and the date are restored even on failure, so the rider loop below and
                    // the caller see the original values.
                    policyDetail.Fup = fup;
                    calculationOn = originalCalculationOn;
                }

                foreach (var r in policyDetail.Riders)
                {
                    // A rider counts only from Doc until its own term ends.
                    if (calculationOn >= policyDetail.Doc &&
                        calculationOn < Helper.AddYears(policyDetail.Doc, r.Term))
                    {
                        riskCover = riskCover +
                                    r.Rider.RiskCover(policyDetail, r.Member, calculationOn);
                    }
                }
            }

            return riskCover;
        }

        /// <summary>
        /// The death sum assured is pro-rated by premiums paid. It is zero until one year's premium
        /// has been paid and one full policy year has passed. Example: Sa 10,000,000 gives
        /// 12,500,000, and with 20 of 40 premiums the result is 6,250,000, provided ten annual
        /// premiums are smaller.
        /// </summary>
        private long DeathPaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long paidUpValue = 0;

            if (policyDetail.PremiumPaidInYears >= 1 && policyDetail.YearsCompleted(calculationOn) >= 1)
            {
                paidUpValue = (long)Math.Round(((decimal)SAOnDeath(policyDetail, calculationOn) / policyDetail.TotalNoOfPremiums) *
                    policyDetail.NoOfPremiumPaid, 0);
            }
            return paidUpValue;
        }

        private long SAOnDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var sa = policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn);
            // The annual premium comes from the premium at Doc without riders, and multiplying by
            // 10 gives the floor on death cover.
            long annualPremium = PremiumWithoutRider(policyDetail, policyDetail.Doc, decimal.Zero, true).AnnualPremium(policyDetail.Mode) * 10;

            return Math.Max((long)sa, annualPremium);
        }
        /// <summary>
        /// For a fully paid-up or matured policy, loyalty runs to the next policy anniversary after
        /// calculationOn, capped at maturity. For an in-force death claim it runs to the later of
        /// Fup and calculationOn. In every other case it runs to the earlier of the two.
        /// </summary>
        protected override DateTime LaUpto(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            DateTime laUpto;
            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.FullyPaidup ||
                status == PolicyStatus.Matured)
            {
                laUpto = calculationOn;
                var age = Helper.Age(false, policyDetail.Doc, laUpto) + 1;
                laUpto = policyDetail.Doc.AddYears(age);
                laUpto = new DateTime(Math.Min(laUpto.Ticks, policyDetail.MaturityDate.Ticks));
            }
            else if (status == PolicyStatus.Inforce)
            {
                if (death)
                {
                    laUpto = new DateTime(Math.Max(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
                else
                {
                    laUpto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
            }
            else
            {
                laUpto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            }
            return laUpto;
        }
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.JeevanShiromani(policyDetail, calculationOn);
        }
        public  override bool IsMaturityInstallmentsAvailable => true;

        public override DateTime EndDate => new DateTime(2020, 01, 31);

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
		/// <summary>
		/// The loyalty rate is looked up by policy duration in years, capped at the term. Active
		/// statuses measure the duration to calculationOn, and a death claim adds one year once the
		/// anniversary for that count is reached. Any other status measures the duration only to
		/// Fup.
		/// </summary>
		public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
		{
			var status = Status(policyDetail, calculationOn);
			int age;
			if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup || status == PolicyStatus.ExtendedClaimConcession || status == PolicyStatus.Matured)
			{
				age = Helper.Age(false, policyDetail.Doc, calculationOn);
				if (death)
				{
					if (calculationOn >= policyDetail.Doc.AddYears(age))
					{
						age = age + 1;
					}
				}
			}
			else
			{
				age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
			}

			return LaRateHelper.RateCommon(LoyaltyService, policyDetail,
				Math.Min(age, policyDetail.Term));
		}

        #endregion
	}
    
}
