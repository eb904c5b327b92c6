/*
 * Implements one limited-pay money-back plan on top of the shared plan base class. It fixes the
 * plan's limits: entry age 18–55, terms 14/16/18/20, a single premium-paying term of term minus
 * four, and the sum-assured floor and multiple. SurvivalAmount is the single formula for the
 * instalments due four and two years before maturity and at maturity. ReturnSchedule,
 * SurvivalBenefitPaid, GsvCalculation and SsvCalculation all build on it. ReturnSchedule and
 * RiskCoverCalculation temporarily overwrite policyDetail.Fup and restore it in finally, so the
 * passed PolicyDetail is shared mutable state during those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
	public class LicPlan947 : LicPlanNew, IMoneyback
	{
		/// <summary>
		/// Kept separately from the base class so SurrenderValueFactor can look up the plan's own
		/// surrender table.
		/// </summary>
		readonly ISurrenderService _surrenderService;

		public LicPlan947(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
		{
			_surrenderService = surrenderService;
		}

		public override int Id => 947;
		public override string No => "947";
		public override string Name => "Jeevan Shiromani";
		public override DateTime StartDate => new DateTime(2020,2,1);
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
			return 10000000;
		}

		public override int MaxSa(PolicyDetail policyDetail)
		{
			return int.MaxValue;
		}

		public override int MaturityAge()
		{
			return 69;
		}

		protected override string BonusType => "";
		protected override string FabType => "";

		public override int PremiumRateType => 847;
		/// <summary>
		/// Floor for the death cover: SAOnDeath and RiskCoverCalculation never pay less than seven
		/// times the annual premium without riders.
		/// </summary>
		protected override int RiskCoverTimesOfAnnualPremium => 7;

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
			return Helpers.SaRebate.JeevanShiromani(policyDetail, calculationOn);
		}

		public override int SaMultipleOf(PolicyDetail policyDetail)
		{
			return 500000;
		}

		protected override int GsvType => 847;
		protected override int GsvBonusType => 847;

		public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
		{
			return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
		}

		protected override IList<RequiredFieldRecord> GetRequiredFields()
		{
			return new List<RequiredFieldRecord>() { new RequiredFieldRecord(){Field = Field.Holder, Required = true}, new RequiredFieldRecord(){Field = Field.Mode, Required = true}, new RequiredFieldRecord(){Field = Field.Sa, Required = true}, new RequiredFieldRecord(){Field = Field.Loyalty, Required = true}, new RequiredFieldRecord() { Field = Field.PayPremiumForYears, Required = true } };
		}

		/// <summary>
		/// Pays only on exact dates; any other date, or a term outside 14/16/18/20, returns 0. The
		/// shares of Sa add up to the whole Sa for every term. For term 16 and Sa 1,00,00,000 that
		/// is 35,00,000 at years 12 and 14 plus 30,00,000 at maturity, with guaranteed and loyalty
		/// additions added at maturity. A paid-up policy gets the share scaled by NoOfPremiumPaid /
		/// TotalNoOfPremiums; with 12 due and 6 paid, 35,00,000 becomes 17,50,000.
		/// </summary>
		public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
		{
			// Status is evaluated on the payout date itself, so the paid-up branch depends on
			// premiums paid as of that date.
			var status = policyDetail.Status(calculationOn);
			long value = 0;

			if (policyDetail.Term == 14)
			{
				
				if (calculationOn == Helper.AddYears(policyDetail.Doc, 10) || calculationOn == Helper.AddYears(policyDetail.Doc, 12))
				{
					if (status == PolicyStatus.Paidup)
					{
						value = (long)Math.Round(policyDetail.Sa * 0.3 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.3 );
					}
				}
				else if (calculationOn == policyDetail.MaturityDate)
				{
					if (status == PolicyStatus.Paidup)
					{
						// Paid-up maturity uses MaturitySA, which holds the same 0.4 share that
						// the in-force branch below applies directly.
						value =  (long)Math.Round((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid) + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.4 + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
				}
			}

			if (policyDetail.Term == 16)
			{
				
				if (calculationOn == Helper.AddYears(policyDetail.Doc, 12) || calculationOn == Helper.AddYears(policyDetail.Doc, 14))
				{
					if (status == PolicyStatus.Paidup)
					{
						value =  (long)Math.Round(policyDetail.Sa * 0.35 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.35);
					}
				}
				else if (calculationOn == policyDetail.MaturityDate)
				{
					if (status == PolicyStatus.Paidup)
					{
						value = (long)Math.Round((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid) + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.3 + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
				}
			}

			if (policyDetail.Term == 18)
			{
			
				if (calculationOn == Helper.AddYears(policyDetail.Doc, 14) || calculationOn == Helper.AddYears(policyDetail.Doc, 16))
				{
					if (status == PolicyStatus.Paidup)
					{
						value = (long)Math.Round(policyDetail.Sa * 0.4 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.4);
					}
				}
				else if (calculationOn == policyDetail.MaturityDate)
				{
					if (status == PolicyStatus.Paidup)
					{
						value = (long)Math.Round((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid) + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.2 + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
				}
			}

			if (policyDetail.Term == 20)
			{
		
				if (calculationOn == Helper.AddYears(policyDetail.Doc, 16) || calculationOn == Helper.AddYears(policyDetail.Doc, 18))
				{
					if (status == PolicyStatus.Paidup)
					{
						value = (long)Math.Round(policyDetail.Sa * 0.45 / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.45);
					}
				}
				else if (calculationOn == policyDetail.MaturityDate)
				{
					if (status == PolicyStatus.Paidup)
					{
						value = (long)Math.Round((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid) + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
					else
					{
						value = (long)Math.Round(policyDetail.Sa * 0.1 + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, false));
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Builds the three-payment return schedule. Fup is forced to MaxFupPossible so every
		/// amount is computed as if premiums ran to the latest possible date. The finally block
		/// restores the caller's Fup even if SurvivalAmount throws.
		/// </summary>
		public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
		{
			var basic = new List<PaymentRecord>();
			var fup = policyDetail.Fup;
			try
			{
				policyDetail.Fup = policyDetail.MaxFupPossible;
				for (var year = 1; year <= 2; year++)
				{
					// year 1 gives term-2 and year 2 gives term-4, e.g. Doc+16 and Doc+14 for term
					// 18; the later sort puts them in date order before maturity.
					var onDate = Helper.AddYears(policyDetail.Doc, policyDetail.Term - year * 2);
					basic.Add(new PaymentRecord(){Date = onDate, Amount = SurvivalAmount(policyDetail, onDate)});
				}

				basic.Add(new PaymentRecord(){Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)});

			}
			finally
			{
				policyDetail.Fup = fup;
			}

			if (basic.Count > 0)
				basic = basic.OrderBy(x => x.Date).ToList();
			return basic;
		}

		/// <summary>
		/// Running total of the survival instalments whose dates are on or before calculationOn;
		/// the maturity payment is never included. Each instalment is priced at its own date, so
		/// its paid-up scaling reflects premiums paid by then. GsvCalculation and SsvCalculation
		/// subtract this total.
		/// </summary>
		public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
		{
			long value = 0;
			if(policyDetail.Term == 14)
			{
				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));
				}

				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
				}
			}

			if (policyDetail.Term == 16)
			{
				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
				}

				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
				}
			}

			if (policyDetail.Term == 18)
			{
				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
				}

				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
				}
			}

			if (policyDetail.Term == 20)
			{
				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
				}

				if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18))
				{
					value = value + this.SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18));
				}
			}
			return value;
		}

		protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
		{
			// Guaranteed surrender value is the base amount less every survival benefit already
			// paid, so money returned early is not paid again on surrender.
			return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
		}
		/// <summary>
		/// An option is offered only while entry age is within its limit, e.g. age 50 gets 14 and
		/// 16, and age 46 gets 14, 16 and 18.
		/// </summary>
		public override IList<int> Term(PolicyDetail policyDetail)
		{
			var terms = new List<int>();
			if (policyDetail.Age <= 55)
				terms.Add(14);
			if (policyDetail.Age <= 51)
				terms.Add(16);
			if (policyDetail.Age <= 48)
				terms.Add(18);
			if (policyDetail.Age <= 45)
				terms.Add(20);
			
			terms.Sort();
			return terms;
		}
		/// <summary>
		/// Yields at most one premium-paying term, term minus four, e.g. 10 for term 14. It is
		/// empty when term is below MinTerm or age + term passes MaturityAge; age 56 with term 14
		/// gives 70 &gt; 69, so the list is empty.
		/// </summary>
		protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
		{
			var ppts = new List<int>();

			if (this.MinTerm() <= term && age + term <= this.MaturityAge())
			{
				ppts.Add(term - 4);
			}

			return ppts;
		}

		public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.Commission.Plan847(policyDetail, calculationOn);
		}

		public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.Commission.Bonus40(policyDetail, calculationOn);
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
			return (decimal) 1.25;
		}

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
	        return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
	        return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        protected override DateTime LaStartDate(PolicyDetail policyDetail)
		{
			return policyDetail.Doc.AddYears(5);
		}

		/// <summary>
		/// Loyalty addition needs both the fifth policy anniversary reached and at least five years
		/// of premiums paid.
		/// </summary>
		protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
		{
			return LaStartDate(policyDetail) <= calculationOn && policyDetail.PremiumPaidInYears >= 5;
		}

		public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
		{
			get
			{
				return new List<LoyaltyBasedOnRecord>()
				{
					new LoyaltyBasedOnRecord() {Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)"},
					new LoyaltyBasedOnRecord() {Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)"},
				};
			}
		}

		/// <summary>
		/// Loans require one year paid and completed, and stop on the maturity date itself.
		/// </summary>
		protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return policyDetail.PremiumPaidInYears >= 1 && policyDetail.YearsCompleted(calculationOn) >= 1 && calculationOn < policyDetail.MaturityDate;
		}

		/// <summary>
		/// 0.9 for in-force, fully paid and matured policies, 0.8 for paid-up-type statuses, and 0
		/// for any other status such as lapsed, which yields no loan value.
		/// </summary>
		protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var loanFactor = default(decimal);
			var status = policyDetail.Status(calculationOn);

			if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup || status == PolicyStatus.Matured)
			{
				loanFactor = (decimal)0.9;
			}
			else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
			{
				loanFactor = (decimal)0.8;
			}

			return loanFactor;
		}

		protected override IList<RiderApplicable> GetRiders()
		{
			// Only the DabRiderId rider is added automatically; the others are optional, and none
			// is inbuilt.
			return new List<RiderApplicable>()
			{
				new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
				new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false},
				new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false},
				new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false},
			};
		}
		public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan947Validator();

		protected override IList<string> GetHighlights()
		{
			return new List<string>()
			{
				"A non-linked, with-profits, limited premium payment money back plan.",
				"Especially designed for targeted segment of High Net-worth individuals.",
				"Guaranteed Addition of Rs. 50 per thousand B.S.A. for the first five years and Rs. 55 per thousand B.S.A. from 6th policy year till the end of premium paying term.",
				"Terms available -  14, 16, 18 & 20 Yrs",
				"Minimum Basic Sum Assured : 1,00,00,000/-  (there after in multiples of 5,00,000/-)",
				"Maximum Basic Sum Assured : No Limit",
				"On Maturity, Sum Assured on Maturity along with accrued Guaranteed Additions and Loyalty Addition, if any, shall be payable",
				"Modes Allowed : Yly, Hly, Qly, Mly (NACH) & SSS",
				"Policy loan available",
			};
		}

		public override string HighlightsImage => "moneybackstate.png";
		public override bool IsGaApplicable => true;

		/// <summary>
		/// Rate per thousand basic Sa: 50 for completed years 0–4, 55 for years 5–19, and zero
		/// outside that range, including a negative year count.
		/// </summary>
		public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var policyYear = policyDetail.YearsCompleted(calculationOn);
			if(policyYear >= 0 && policyYear <= 4)
				return new decimal(50);
			if (policyYear >= 5 && policyYear <= 19)
				return new decimal(55);
			return decimal.Zero;
		}
		
		protected override bool BonusUptoTerm => false;

		/// <summary>
		/// Surrender is allowed only before maturity, after the first anniversary, with one
		/// completed year and one year of premiums paid.
		/// </summary>
		protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var allowed = false;
			if (calculationOn < policyDetail.MaturityDate)
			{
				if (calculationOn >= policyDetail.Doc.AddYears(1) && policyDetail.YearsCompleted(calculationOn) >= 1 && policyDetail.PremiumPaidInYears >= 1)
				{
					allowed = true;
				}
			}

			return allowed;
		}
		protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
		{
			return 1;
		}

		protected override string SurrenderTable => "JS";

		/// <summary>
		/// Looks up table "JS" by policy term and half-year age counted from Doc to calculationOn,
		/// not by the holder's age.
		/// </summary>
		public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var term = policyDetail.Term;
			var entryAge = policyDetail.AgeOnDate(calculationOn);
			var entryAgeHalfyear = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
			return _surrenderService.SurrenderFactor(SurrenderTable, term, entryAgeHalfyear);

		}

		/// <summary>
		/// Proportional paid-up value of the maturity share only, e.g. term 14, Sa 1,00,00,000
		/// gives MaturitySA 40,00,000; with 10 of 20 premiums paid it is 20,00,000. It is 0 until
		/// at least SsvApplicableFromYear years are paid.
		/// </summary>
		public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
		{
			long value = 0;

			if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
			{
				value = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
			}
			return value;
		}

		/// <summary>
		/// Share of Sa paid at maturity; it falls as term grows because longer terms pay larger
		/// survival instalments. An unsupported term yields 0.
		/// </summary>
		private decimal MaturitySA(PolicyDetail policyDetail)
		{
			var maturitySA = default(decimal);

			if (policyDetail.Term == 14)
			{
				maturitySA = policyDetail.Sa * (decimal)0.4;
			}
			else if (policyDetail.Term == 16)
			{
				maturitySA = policyDetail.Sa * (decimal)0.3;
			}
			else if (policyDetail.Term == 18)
			{
				maturitySA = policyDetail.Sa * (decimal)0.2;
			}
			else if (policyDetail.Term == 20)
			{
				maturitySA = policyDetail.Sa * (decimal)0.1;
			}

			return maturitySA;
		}
		
		/// <summary>
		/// Special surrender value after one completed year. It is the paid-up Sa plus guaranteed
		/// additions times the surrender factor as a percentage, then loyalty added and paid
		/// survival benefits removed. Math.Max keeps the result from going negative when
		/// instalments already paid exceed the value.
		/// </summary>
		protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
		{
			long value = 0;
			if (policyDetail.YearsCompleted(calculationOn) >= 1)
			{
				var sa = (policyDetail.Sa / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid;
				var surrenderValueFactor = this.SurrenderValueFactor(policyDetail, calculationOn);
				var gaValue = GaAmount(policyDetail, calculationOn, includeFractionYear);
				value = sa + gaValue;
				value = (long) Math.Round(value * surrenderValueFactor / 100);
				var laValue = LaAmount(policyDetail, calculationOn, false);
				var survialBenefitValue = this.SurvivalBenefitPaid(policyDetail, calculationOn);
				value = Math.Max(0, value + laValue - survialBenefitValue);
			}

			return value;
		}

		/// <summary>
		/// Death cover on calculationOn, built in two ways depending on status.
		/// </summary>
		protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
		{
			long riskCover = 0;

			var statusOnDate = Status(policyDetail, calculationOn);

			// Lapsed or paid-up policies get the reduced DeathPaidupValue. Additions are added
			// only when that value is positive, so a policy with nothing paid up stays at 0.
			if (statusOnDate == PolicyStatus.Lapsed || statusOnDate == PolicyStatus.Paidup)
			{
				riskCover = this.DeathPaidupValue(policyDetail, calculationOn, true);

				if (riskCover > 0)
				{
					riskCover = riskCover + this.GaAmount(policyDetail, calculationOn, true) + this.LaAmount(policyDetail, calculationOn, true);
				}
			}
			else
			{
				// Fup and calculationOn are saved because the block below moves both forward to
				// count additions up to the covered date; finally restores them before riders are
				// priced.
				var fup = policyDetail.Fup;
				var calculationOnIndia = calculationOn;
				try
				{
					if (statusOnDate == PolicyStatus.Inforce && policyDetail.Fup <= policyDetail.MaxFupPossible)
					{
						var premiumsPaid = policyDetail.PremiumPaidInYears;
						// If Fup runs past the anniversary that follows the years of premiums
						// paid, it is pulled back to the next anniversary. Additions are then
						// counted up to Fup when the date falls before it.
						if (policyDetail.Doc.AddYears(premiumsPaid) < policyDetail.Fup)
							policyDetail.Fup = policyDetail.Doc.AddYears(premiumsPaid + 1);

						if (calculationOn < policyDetail.Fup)
							calculationOn = policyDetail.Fup;
					}
					else if (statusOnDate == PolicyStatus.FullyPaidup)
					{
						// A fully paid policy counts additions up to the next anniversary, unless
						// maturity has been reached.
						var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
						if (calculationOn < policyDetail.MaturityDate)
							calculationOn = policyDetail.Doc.AddYears(yearsCompleted + 1);
					}
					
					var bonusAmount = this.BonusAmount(policyDetail, calculationOn);
					var fabAmount = this.FabAmount(policyDetail, calculationOn);                                                         
					var gaAmount = this.GaAmount(policyDetail, calculationOn,true);
					// Loyalty uses the unshifted date, unlike bonus, FAB and guaranteed additions.
					var laAmount = this.LaAmount(policyDetail, calculationOnIndia, true);
					
					// Sa times the death multiplier, e.g. 1,00,00,000 × 1.25 = 1,25,00,000,
					// replaced by seven annual premiums when that is larger. The Ppt == 1 case
					// skips the premium floor.
					riskCover = (long)Math.Round(riskCover + policyDetail.Sa * this.DeathMultiplier(policyDetail, calculationOnIndia),0);

					if (policyDetail.Ppt != 1)
					{
						var annualPremium = Helper.AnnualPremium(this.PremiumWithoutRider(policyDetail,policyDetail.Doc,0,true), policyDetail.Mode) * this.RiskCoverTimesOfAnnualPremium;
						riskCover = Math.Max(riskCover, annualPremium);
					}
					riskCover = riskCover +  bonusAmount + fabAmount + gaAmount + laAmount;
				}
				finally
				{
					policyDetail.Fup = fup;
					calculationOn = calculationOnIndia;
				}

				// Each rider adds cover only while calculationOn lies from Doc up to, not
				// including, Doc plus the rider's term.
				foreach (var rider in policyDetail.Riders)
				{
					if(calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, rider.Term))
						riskCover = riskCover + rider.Rider.RiskCover(policyDetail, rider.Member, calculationOn);
				}
			}

			return riskCover;
		}

		/// <summary>
		/// Death value of a paid-up policy: SAOnDeath scaled by premiums paid over premiums due,
		/// requiring one year paid and completed.
		/// </summary>
		private long DeathPaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
		{
			long value = 0;
			if (policyDetail.PremiumPaidInYears >= 1 && policyDetail.YearsCompleted(calculationOn) >= 1)
			{
				var basicSAonDeath = SAOnDeath(policyDetail, calculationOn);
				value = (long) Math.Round(basicSAonDeath / (decimal)policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid,0);
			}

			return value;
		}

		/// <summary>
		/// Larger of Sa times the death multiplier, truncated to whole units, and seven annual
		/// premiums without riders.
		/// </summary>
		private long SAOnDeath(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var amount1 = (long) (policyDetail.Sa * this.DeathMultiplier(policyDetail, calculationOn));
			var amount2 = Helper.AnnualPremium(this.PremiumWithoutRider(policyDetail,policyDetail.Doc,0,true), policyDetail.Mode) *
			              this.RiskCoverTimesOfAnnualPremium;

			return Math.Max(amount1, amount2);
		}

		/// <summary>
		/// End date up to which loyalty accrues. Fully paid or matured policies accrue to the next
		/// anniversary, capped at maturity. In-force death claims use the later of Fup and the
		/// date; every other case uses the earlier one.
		/// </summary>
		protected override DateTime LaUpto(PolicyDetail policyDetail, DateTime calculationOn, bool death)
		{
			DateTime upto;
			var statusOnDate = policyDetail.Status(calculationOn);
			if (statusOnDate == PolicyStatus.FullyPaidup || statusOnDate == PolicyStatus.Matured)
			{
				upto = calculationOn;
				var ages = Helper.Age(false, policyDetail.Doc, upto) +1;
				upto = policyDetail.Doc.AddYears(ages);
				upto = new DateTime(Math.Min(upto.Ticks, policyDetail.MaturityDate.Ticks));
			}
			else if (statusOnDate == PolicyStatus.Inforce)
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
			else
			{
				upto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
			}

			return upto;
		}
		public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.Status.JeevanShiromani(policyDetail, calculationOn);
		}

		public override bool IsMaturityInstallmentsAvailable => true;

		/// <summary>
		/// ages is the current policy year, completed years plus one. Years 1–3 use fixed factors
		/// and the last two policy years use 0.9. Every other year reads the table percentage and
		/// divides it by 100. The early checks cannot clash with the last two years because the
		/// minimum term is 14.
		/// </summary>
		protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var ages = Helper.Age(false, policyDetail.Doc, calculationOn)+1;
			if (ages == 1)
				return (decimal)0.2;
			if (ages == 2)
				return (decimal)0.3;
			if (ages == 3)
				return (decimal)0.35;
			if (ages == policyDetail.Term || ages == policyDetail.Term - 1)
				return (decimal) 0.9;
			return SurrenderGsvService.Factor(this.GsvType, policyDetail.Term, ages) / 100;
		}

		public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
		{
			// Yearly, half-yearly and quarterly modes get a 30-day grace period; monthly and SSS
			// get 15 days.
			if(mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
				return dueDate.AddDays(30);

			return dueDate.AddDays(15);
		}

		public override int LaApplicableAfterYears(PolicyDetail policyDetail)
		{
			return 5;
		}

		/// <summary>
		/// Policy year used for the loyalty rate. Live and matured statuses use completed years to
		/// calculationOn, plus one for death claims once that anniversary is reached. Other
		/// statuses count years only up to Fup. Either way the result is capped at the term.
		/// </summary>
		public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
		{
			var statusOnDate = Status(policyDetail, calculationOn);
			int age;
			if (statusOnDate == PolicyStatus.Inforce || statusOnDate == PolicyStatus.FullyPaidup ||
			    statusOnDate == PolicyStatus.ExtendedClaimConcession || statusOnDate == PolicyStatus.Matured)
			{
				var age1 = Helper.Age(false, policyDetail.Doc, calculationOn);

				if (death && (calculationOn >= policyDetail.Doc.AddYears(age1)))
					age1 += 1;

				age = age1;
			}
			else
			{
				age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
			}

			return LaRateHelper.RateCommon(this.LoyaltyService, policyDetail, System.Math.Min(age, policyDetail.Term));
		}
	}
}
