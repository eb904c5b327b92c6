/*
 * Models a whole-life plan in which premiums are paid for a chosen period, 8% of the sum assured
 * is then paid on each policy anniversary up to the term, and a lump sum is paid on the maturity
 * date. Most members override fixed parameters of LicPlanNew, such as ages, terms, sum-assured
 * limits, modes, rebate helpers and table keys. The rest compute amounts. SurvivalAmount feeds
 * ReturnSchedule, SurvivalBenefitPaid and LoanAmount, and uses VestedBonus and FabAmount at
 * maturity. BonusAmount and VestedBonus go through the two BonusCalculation overloads.
 * SsvCalculation combines PaidupValue, VestedBonus and FabAmount with SurrenderValueFactor. The
 * cached _generalSetting is loaded in the constructor and reloaded on each
 * GeneralSettingSavedMessage, and it decides which FAB table FabType names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Entities.Plans
{
	public class LicPlan945 : LicPlanNew, IWholelife, IPlan, IMoneyback
	{
		#region Constructors

		/// <summary>
		/// These services are also passed to the base constructor. Local copies let this class call
		/// them directly in its own overrides.
		/// </summary>
		private readonly ISurrenderService _surrenderService;

		private readonly IBonusService _bonusService;

		/// <summary>
		/// This can be null if the settings service returns nothing. FabType treats null as the
		/// setting being off.
		/// </summary>
		private GeneralSetting _generalSetting;

		/// <summary>
		/// The MvvmCross messenger holds subscriptions weakly by default, so this token must stay
		/// referenced for as long as reloads are wanted.
		/// </summary>
		private MvxSubscriptionToken _mvxMessageTokenGeneralSettingSaved;

		private IMvxMessenger _messenger;
		private readonly IFabService _fabService;

		public LicPlan945(
			IBasicPremiumService basicPremiumService,
			IBonusService bonusService,
			IFabService fabService,
			ISurrenderService surrenderService,
			IRiderService riderService,
			ILoyaltyService loyaltyService,
			ISurrenderGsvService surrenderGsvService,
			ISurrenderGsvBonusService surrenderGsvBonusService)
			: base(basicPremiumService, bonusService, fabService, surrenderService,
			riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
		{
			_surrenderService = surrenderService;
			_bonusService = bonusService;
			_fabService = fabService;

			// The messenger is resolved from the container, not injected, so a registered
			// IMvxMessenger must exist before this plan is constructed.
			_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
			_mvxMessageTokenGeneralSettingSaved = _messenger.Subscribe<GeneralSettingSavedMessage>(msg =>
			{
				GeneralSettingSavedMessageReceived(msg);
			});

			// The setting is loaded once up front so that FabType has a value before any save
			// message arrives.
			LoadGeneralSetting();
		}

		#endregion

		#region Overrides

		public override int Id => 945;

		public override string No => "945";

		public override string Name => "Jeevan Umang";

		public override DateTime StartDate => new DateTime(2020, 2, 1);

		public override int MinEntryAge => 0;

		public override int MaxEntryAge => 55;

		/// <summary>
		/// This equals the shortest term Term can yield: at the maximum entry age of 55 the term is
		/// 100 - 55 = 45.
		/// </summary>
		public override int MinTerm()
		{
			return 45;
		}

		public override int MaxTerm(PolicyDetail policyDetail)
		{
			return 100;
		}

		public override int MinSa(PolicyDetail policyDetail)
		{
			return 200000;
		}

		public override int MaxSa(PolicyDetail policyDetail)
		{
			return int.MaxValue;
		}

		public override int MaturityAge()
		{
			return 100;
		}

		protected override string BonusType
		{
			get { return "945"; }
		}

		protected override string FabType
		{
			get
			{
				// When the flag is set, FAB rates come from the "845" table, and otherwise from
				// "ENP". A missing setting counts as unset.
				if (_generalSetting != null && _generalSetting.UseIllustrationBonusForJeevanUmang)
				{
					return "845";
				}
				else
				{
					return "ENP";
				}
			}
		}

		public override int PremiumRateType
		{
			get { return 845; }
		}

		protected override int RiskCoverTimesOfAnnualPremium
		{
			get { return 7; }
		}

		public override IList<Mode> Mode(int ppt)
		{
            // The same five modes are offered for every premium-paying term, and ppt is not
            // consulted.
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
			return SaRebate.JeevanUmang(policyDetail, calculationOn);
		}

		public override int SaMultipleOf(PolicyDetail policyDetail)
		{
			// The sum assured moves in steps of 25000 from the 200000 minimum.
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

		protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
		{
			// A loan needs at least two full years of premium paid and a calculation date before
			// maturity.
			return policyDetail.PremiumPaidInYears >= 2 && calculationOn < policyDetail.MaturityDate;
		}

		/// <summary>
		/// The factor is non-zero only before the premium-paying period ends. There, in-force,
		/// fully paid-up and matured policies get 0.9 and any other status gets 0.8. From Doc + Ppt
		/// on it returns 0.
		/// </summary>
		protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var factor = 0m;

			if (calculationOn < policyDetail.Doc.AddYears(policyDetail.Ppt))
			{
				switch (policyDetail.Status(calculationOn))
				{
					case TalsaRo.Core.PolicyStatus.Inforce:
					case TalsaRo.Core.PolicyStatus.FullyPaidup:
					case TalsaRo.Core.PolicyStatus.Matured:
						factor = 0.9m;
						break;
					default:
						factor = 0.8m;
						break;
				}
			}

			return factor;
		}

		protected override IList<RiderApplicable> GetRiders()
		{
			// Only the first rider, DabRiderId, is marked AutoAdd. The other four are optional,
			// and none is inbuilt.
			return new List<RiderApplicable>
			{
				new RiderApplicable { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false },
				new RiderApplicable { Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false },
				new RiderApplicable { Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false },
				new RiderApplicable { Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false },
				new RiderApplicable { Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false }
			};
		}

		public override EntityValidatorBase<PolicyDetail> Validator
		{
			// A new validator instance is created on every read of this property.
			get { return new LicPlan945Validator(); }
		}

		public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
		{
			return Helpers.MaturityBreakup.Endowment(this, policyDetail);
		}

		protected override IList<RequiredFieldRecord> GetRequiredFields()
		{
			return new List<RequiredFieldRecord>
			{
				new RequiredFieldRecord { Field = Field.Holder, Required = true },
				new RequiredFieldRecord { Field = Field.Proposer, Required = true },
				new RequiredFieldRecord { Field = Field.Mode, Required = true },
				new RequiredFieldRecord { Field = Field.Sa, Required = true },
				new RequiredFieldRecord { Field = Field.PayPremiumForYears, Required = true }
			};
		}

		/// <summary>
		/// The result depends on where calculationOn falls. Before Doc + Ppt it is 0. From there
		/// until just before maturity it is the yearly income on an exact anniversary Doc + i for
		/// Ppt ≤ i &lt; Term. On the maturity date itself it is the lump sum. Any other date gives
		/// 0.
		/// </summary>
		public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var status = policyDetail.Status(calculationOn);
			var amount = 0L;

			if (calculationOn >= Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Ppt) && calculationOn < policyDetail.MaturityDate)
			{
				if (status == TalsaRo.Core.PolicyStatus.Lapsed || status == TalsaRo.Core.PolicyStatus.Paidup || status == TalsaRo.Core.PolicyStatus.ExtendedClaimConcession)
				{
					// The fraction year is excluded, so the reduced sum assured counts only whole
					// years of premium.
					var paidUpValue = PaidupValue(policyDetail, calculationOn, false);
					// Below the 200000 minimum sum assured, a lapsed or paid-up policy earns no
					// income. For example, a paid-up value of 300000 passes and yields 24000 on an
					// anniversary.
					if (paidUpValue < 200000)
					{
						amount = 0;
						return amount;
					}

					amount = 0;
					// For a lapsed or paid-up policy, income is due only on an exact anniversary.
					// Any other date inside the window gives zero, as for in-force policies.
					for (var i = policyDetail.Ppt; i < policyDetail.Term; i++)
					{
						if (calculationOn == policyDetail.Doc.AddYears(i))
						{
							amount = (long)System.Math.Round((decimal)paidUpValue * 8 / 100);
						}
					}
				}
				else
				{
					// Income is 8% of the sum assured, due only on an exact anniversary. For
					// example, a sum assured of 500000 gives 40000.
					for (var i = policyDetail.Ppt; i < policyDetail.Term; i++)
					{
						if (calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, i))
						{
							amount = (long)System.Math.Round((decimal)policyDetail.Sa * 8 / 100);
						}
					}
				}
			}
			else if (calculationOn == policyDetail.MaturityDate)
			{
				if (status == TalsaRo.Core.PolicyStatus.Lapsed || status == TalsaRo.Core.PolicyStatus.Paidup || status == TalsaRo.Core.PolicyStatus.ExtendedClaimConcession)
				{
					// For a lapsed or paid-up policy at maturity, the paid-up value replaces the
					// sum assured, and bonus and FAB are added.
					amount = PaidupValue(policyDetail, calculationOn, false) + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
				}
				else
				{
					// For example, a sum assured of 500000 with 300000 vested bonus and 50000 FAB
					// gives 850000.
					amount = policyDetail.Sa + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
				}
			}

			return amount;
		}

		/// <summary>
		/// Amounts paid after premium paying term, till maturity date
		/// </summary>
		/// <param name="policyDetail"></param>
		/// <returns></returns>
		public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
		{
			// One row is added for each year i with Ppt ≤ i < Term, plus a final maturity row. For
			// example, Ppt 15 and Term 70 give 55 income rows and 1 maturity row.
			var schedule = new List<PaymentRecord>();

			var fup = policyDetail.Fup;

			try
			{
				// Fup is moved to the last date premiums could be paid, so that the status
				// SurvivalAmount sees treats all due premiums as paid.
				policyDetail.Fup = policyDetail.MaxFupPossibleAsPerStopPremium;

				for (var i = policyDetail.Ppt; i < policyDetail.Term; i++)
				{
					var paymentDate = Helpers.Helper.AddYears(policyDetail.Doc, i);
					schedule.Add(new PaymentRecord
					{
						Date = paymentDate,
						Amount = SurvivalAmount(policyDetail, paymentDate)
					});
				}

				//Maturity Benefit
				schedule.Add(new PaymentRecord
				{
					Date = policyDetail.MaturityDate,
					Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
				});
			}
			finally
			{
				// The caller's Fup is restored here even if a SurvivalAmount call throws, because
				// policyDetail is shared state.
				policyDetail.Fup = fup;
			}

			return schedule;
		}

		public override IList<int> Term(PolicyDetail policyDetail)
		{
			var term = new List<int>();

			// Only one term is offered, the years left to age 100. For example, entry at age 30
			// gives 70.
			term.Add(100 - policyDetail.Age);

			return term;
		}

		protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
		{
			var ppts = new List<int>();

			// The candidate periods are 15, 20, 25 and 30, kept only when age + period falls
			// between 30 and 70. Age 0 keeps only 30. Age 50 keeps 15 and 20 (ending at 65 and
			// 70). Age 55 keeps only 15.
			for (var i = 0; i < 4; i++)
			{
				if (age + (15 + i * 5) >= 30 && age + (15 + i * 5) <= 70)
				{
					ppts.Add(15 + (i * 5));
				}
			}

			return ppts;
		}


		public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Commission.Rate2575(policyDetail, calculationOn);
		}

		public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Commission.Bonus40(policyDetail, calculationOn);
		}

		public override MedicalType MedicalType
		{
			get
			{
				return MedicalType.Plan849;
			}
		}

		public override DateTime SuggestBackDate(PolicyDetail policyDetail)
		{
			return BackDating.SuggestedDateLeanMonth(policyDetail);
		}

		public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
		{
			return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
		}

		public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var amount = 0L;

			// Before the first income anniversary nothing has been paid, so the result is 0.
			if (calculationOn >= Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
			{
				var yearsCompleted = policyDetail.YearsCompleted(calculationOn) - policyDetail.Ppt;
				// The loop runs from 0 to yearsCompleted inclusive, and each step adds one
				// anniversary after the premium-paying period. Years are counted from Doc+Ppt, so
				// only anniversaries already reached are summed.
				for (var i = 0; i <= yearsCompleted; i++)
				{
					// For example, with Ppt 15 and 18 completed years, i runs 0 to 3, summing the
					// anniversaries 15 to 18. At 8% of 500000 that is 4 × 40000 = 160000.
					amount += SurvivalAmount(policyDetail, Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Ppt + i));
				}
			}

			return amount;
		}

		protected override IList<string> GetHighlights()
		{
			return new List<string>
			{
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
			get
			{
				return "familystate.png";
			}
		}

		public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.EarlyDeath.General(policyDetail, calculationOn);
		}

		/// <summary>
		/// The return value is a percentage, because SsvCalculation divides by 100.
		/// </summary>
		public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
		{
			// Ppt is passed to the surrender table as its column.
			var ppt = policyDetail.Ppt;
			policyDetail.AgeOnDate(calculationOn);
			// The policy year from Doc is measured with the AgeHalfYear helper. Up to Ppt it is
			// looked up in the "JU" table under the Ppt column, and after that the factor is a
			// flat 90.
			var year = Helpers.Helper.AgeHalfYear(policyDetail.Doc, calculationOn);

			if (year <= policyDetail.Ppt)
			{
				return _surrenderService.SurrenderFactor(SurrenderTable, ppt, year);
			}

			return 90;
		}


		public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
		{
			var value = 0L;

			// In the premium-paying window the caller's includeFractionYear is honoured. After it,
			// fractions are always excluded. Both windows need at least SsvApplicableFromYear (2)
			// years of premium, and from Doc + Term on the value is 0.
			if (calculationOn >= policyDetail.Doc
				&& calculationOn < Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Ppt)
				&& policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
			{
				value = SsvCalculation(policyDetail, calculationOn, includeFractionYear);
			}

			else if (calculationOn >= Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Ppt)
				&& calculationOn < Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Term)
				&& policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
			{
				value = SsvCalculation(policyDetail, calculationOn, false);
			}

			return value;
		}

		public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
		{
			long loanAmount = 0;

			if (LoanAllowed(policyDetail, calculationOn) && calculationOn < policyDetail.MaturityDate)
			{
				// Before premiums can stop, the base loan rule applies. After that, the loan is
				// derived from the income due on MaxFupPossible.
				if (calculationOn < policyDetail.MaxFupPossible)
				{
					loanAmount = base.LoanAmount(policyDetail, calculationOn);
				}
				else
				{
					loanAmount = this.SurvivalAmount(policyDetail, policyDetail.MaxFupPossible);

					// Half the amount is capitalised at the loan interest rate, and loanAmount / 2
					// is integer division. For example, an amount of 40000 at rate 10 gives 10 ×
					// 20000 = 200000.
					loanAmount = (long)((100 / this.LoanInterestRate(policyDetail, calculationOn)) * (loanAmount / 2));

					// The amount is rounded to the nearest 250. Math.Round on double rounds halves
					// to even, so 1125 becomes 1000, and results of 1000 or less give no loan.
					loanAmount = (long)(System.Math.Round((double)loanAmount / 250) * 250);

					if (loanAmount <= 1000)
					{
						loanAmount = 0;
					}
				}
			}

			return loanAmount;
		}

		public override long BonusAmount(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var bonus = 0L;

			// No bonus accrues before RiskStartDate. That date is pushed later for young entrants.
			if (!string.IsNullOrEmpty(BonusType)
				&& RiskStartDate(policyDetail) <= calculationOn)
			{
				var futureBonusRate = FutureBonusRate(policyDetail);
				var valuationUpto = BonusLastValuationOn;
				var bonusUpto = BonusUpto(policyDetail, calculationOn);

				// The larger of the projected and the policy's own bonus rate is used for years
				// after the last valuation. The bonus stops at BonusUpto, and the rate changes to
				// BonusRateAfterPpt once the split applies.
				bonus = BonusCalculation(policyDetail, BonusStartDate(policyDetail), bonusUpto, Math.Max(futureBonusRate, policyDetail.BonusRate), policyDetail.BonusStepRate, policyDetail.BonusRateAfterPpt, true,
					policyDetail.Term, policyDetail.Ppt, policyDetail.Sa, _bonusService.BonusLastValuationOn(BonusType));
			}

			return bonus;
		}

		public override long VestedBonus(PolicyDetail policyDetail, DateTime calculationOn)
		{
			if (string.IsNullOrEmpty(BonusType))
			{
				return 0;
			}

			var bonus = 0L;
			var fromDate = BonusStartDate(policyDetail);
			var toDate = VestedBonusUpto(policyDetail, calculationOn);

			// Bonus vests only once at least 3 full years have passed from Doc to the vesting
			// date. Before that, the result is 0.
			var age = Helpers.Helper.Age(false, policyDetail.Doc, toDate);
			if (age >= 3)
			{
				bonus = BonusCalculation(policyDetail, fromDate, toDate, Math.Max(policyDetail.BonusRate, FutureBonusRate(policyDetail)),
					policyDetail.BonusStepRate, policyDetail.BonusRateAfterPpt, true,
					policyDetail.Term, policyDetail.Ppt, policyDetail.Sa, _bonusService.BonusLastValuationOn(BonusType));

				var status = policyDetail.Status(calculationOn);

				// A paid-up policy past its last possible premium date, with a paid-up value of at
				// least 200000, also earns bonus on that paid-up value. This runs from Doc + Ppt
				// up to the lesser of Term and the completed years, and is added on top.
				if (status == TalsaRo.Core.PolicyStatus.Paidup)
				{
					if (calculationOn >= policyDetail.MaxFupPossible)
					{
						var newSa = PaidupValue(policyDetail, calculationOn, true);
						if (newSa >= 200000)
						{
							var toAge = Math.Min(policyDetail.Term, Helpers.Helper.Age(false, policyDetail.Doc, calculationOn));
							toDate = Helpers.Helper.AddYears(policyDetail.Doc, toAge);

							bonus += BonusCalculation(policyDetail, policyDetail.Doc.AddYears(policyDetail.Ppt), toDate,
								Math.Max(policyDetail.BonusRate, FutureBonusRate(policyDetail)),
								policyDetail.BonusStepRate, policyDetail.BonusRateAfterPpt, true,
								policyDetail.Term, policyDetail.Ppt, newSa, _bonusService.BonusLastValuationOn(BonusType));
						}
					}
				}
			}

			return bonus;
		}

		public override bool IsDifferentBonusRateAfterPptApplicable
		{
			get
			{
				return true;
			}
		}

		public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.PermanentDisability.General(policyDetail, calculationOn);
		}



		public override decimal BonusRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			// A missing rate row from the service gives 0, and the bonus loops then fall back to
			// their projected rate.
			var bonus = _bonusService.BonusRate(BonusType, policyDetail.Term, policyDetail.Ppt, policyDetail.Sa, calculationOn, false);
			if (bonus == null)
			{
				return 0;
			}

			return bonus.Rate;
		}


		public override decimal BonusRateAfterPPT(PolicyDetail policyDetail, DateTime calculationOn)
		{
			// After the premium-paying term the rate is half the regular one. For example, 40
			// becomes 20.
			return BonusRate(policyDetail, calculationOn) / 2;
		}

		/// <summary>
		/// The split happens only when the period runs past MaxFupPossible. The part up to Doc +
		/// ppt uses the full rate and always counts leftover months. The part from Doc + ppt to
		/// toDate uses bonusRateAfterPpt.
		/// </summary>
		private long BonusCalculation(PolicyDetail policyDetail, DateTime fromDate, DateTime toDate,
			decimal bonusRate, decimal stepRate, decimal bonusRateAfterPpt, bool includeForRemainderMonths,
			int term, int ppt, long sa, DateTime valuationUpto)
		{
			var bonus = 0L;

			if (policyDetail.MaxFupPossible < toDate)
			{
				var pptDate = Helpers.Helper.AddYears(policyDetail.Doc, ppt);
				bonus = BonusCalculation(policyDetail, fromDate, pptDate, bonusRate, stepRate, true, term, sa, valuationUpto);
				bonus += BonusCalculation(policyDetail, pptDate, toDate, bonusRateAfterPpt, stepRate, includeForRemainderMonths, term, sa, valuationUpto);
			}
			else
			{
				bonus = BonusCalculation(policyDetail, fromDate, toDate, bonusRate, stepRate, includeForRemainderMonths, term, sa, valuationUpto);
			}

			return bonus;
		}

		private long BonusCalculation(PolicyDetail policyDetail, DateTime fromDate, DateTime toDate, decimal bonusRate,
			decimal stepRate, bool includeForRemainderMonths, int term, long sa, DateTime valuationUpto)
		{
			// A reversed range, such as a start after toDate, contributes nothing.
			if (fromDate > toDate)
			{
				return 0;
			}

			var age = Helpers.Helper.Age(false, fromDate, toDate);
			var months = Helpers.Helper.AgeInMonths(false, fromDate, toDate);
			var i = 0;
			var bonusEffective = 0m;
			// Whole years are counted up to age. Any leftover months are handled by the
			// remainder block below when includeForRemainderMonths is true.
			for (; i < age; i++)
			{
				var futureDate = Helpers.Helper.AddYears(fromDate, i);
				decimal rate;
				// Years after the last valuation date use the projected rate. Earlier years take
				// the declared rate for that date, and a zero declared rate also falls back to the
				// projection.
				if (futureDate > valuationUpto)
				{
					rate = bonusRate;
				}
				else
				{
					rate = BonusRate(policyDetail, futureDate);
				}

				if (rate == 0)
				{
					rate = bonusRate;
				}

				// stepRate × i changes the rate by a fixed amount each year. The yearly term is
				// floored at 0, so a negative step cannot reduce the total.
				bonusEffective = bonusEffective + Math.Max(0, rate + (stepRate * i));

				months -= 12;
			}

			// The remainder step uses the same valuationUpto cut-off and zero-rate fallback as
			// the yearly loop.
			if ((months > 0) & includeForRemainderMonths)
			{
				var futureDate = Helpers.Helper.AddYears(fromDate, i);
				decimal rate;
				if (futureDate > valuationUpto)
				{
					rate = bonusRate;
				}
				else
				{
					rate = BonusRate(policyDetail, futureDate);
				}

				if (rate == 0)
				{
					rate = bonusRate;
				}

				bonusEffective = bonusEffective + (rate / 12 * months);
			}
			// Rates are per 1000 sum assured. For example, 2 years 3 months at rate 40 with no
			// step gives 40 + 40 + 40/12 × 3 = 90, so a sum assured of 500000 gives 45000.
			var bonus = (long)Math.Round((bonusEffective / 1000) * sa);

			return bonus;
		}

		protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
		{
			// During the premium-paying period the base formula applies unchanged.
			if (calculationOn >= policyDetail.Doc && calculationOn < Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
			{
				return base.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
			}

			var paidUpValue = PaidupValue(policyDetail, calculationOn, includeFractionYear);
			var ssvFactor = SurrenderValueFactor(policyDetail, calculationOn);
			var vestedBonus = VestedBonus(policyDetail, calculationOn);

			var fabAmount = 0L;
			if (calculationOn >= Helpers.Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
			{
				// FAB enters the surrender value only when the paid-up value reaches the 200000
				// minimum sum assured.
				if (paidUpValue >= 200000)
				{
					fabAmount = FabAmount(policyDetail, calculationOn);
				}
			}

			// For example, a paid-up value of 500000, a vested bonus of 100000, no FAB and a
			// factor of 90 give 540000.
			var ssvAmount = (long)Math.Round((paidUpValue + vestedBonus + fabAmount) * ssvFactor / 100);

			return ssvAmount;
		}

		private void GeneralSettingSavedMessageReceived(GeneralSettingSavedMessage msg)
		{
			// Reloading here keeps FabType in step with the saved setting for later calculations.
			LoadGeneralSetting();
		}

		private void LoadGeneralSetting()
		{
			var generalSettingService = Mvx.Resolve<IGeneralSettingService>();
			_generalSetting = generalSettingService.FindById();
		}

		public override long FabAmount(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var fabAmount = 0L;
			var sa = policyDetail.Sa;

			// The status decides the age date and the base amount. Matured and fully paid-up
			// policies use calculationOn. Paid-up policies with a paid-up value of at least 200000
			// use calculationOn, with the base set to the paid-up value after MaxFupPossible and 0
			// before it. Other statuses use the earlier of Fup and calculationOn.
			if (!string.IsNullOrEmpty(FabType))
			{
				var status = policyDetail.Status(calculationOn);

				var age = 0;
				var ageDate = DateTime.MinValue;

				if (status == TalsaRo.Core.PolicyStatus.Matured || status == TalsaRo.Core.PolicyStatus.FullyPaidup)
				{
					ageDate = calculationOn;
				}
				else if (status == TalsaRo.Core.PolicyStatus.Paidup)
				{
					var paidUpValue = PaidupValue(policyDetail, calculationOn, true);
					if (paidUpValue >= 200000)
					{
						ageDate = calculationOn;

						if (calculationOn >= policyDetail.MaxFupPossible)
						{
							sa = paidUpValue;
						}
						else
						{
							sa = 0;
						}
					}
				}
				else
				{
					ageDate = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
				}

				age = Helpers.Helper.Age(false, policyDetail.Doc, ageDate);
				// Part years round up, so 15 years 2 months becomes 16.
				if (policyDetail.Doc.AddYears(age) < ageDate)
				{
					age++;
				}

				// Unless bonus runs to term, the duration used for the FAB rate is capped at Ppt.
				if (!BonusUptoTerm)
				{
					if (age > policyDetail.Ppt)
					{
						age = policyDetail.Ppt;
					}
				}

				var fab = _fabService.FabRate(FabType, age, sa);

				// The rate is per 1000 of the chosen base. A missing rate row gives 0.
				fabAmount = (long)Math.Round(((fab == null ? 0 : fab.Rate) / 1000) * sa);
			}

			return fabAmount;
		}

		protected override decimal FutureBonusRate(PolicyDetail policyDetail)
		{
			// A positive rate on the policy overrides the service projection.
			if (policyDetail.BonusRate > decimal.Zero)
			{
				return policyDetail.BonusRate;
			}
			return _bonusService.FutureBonusRate(BonusType, policyDetail.Term, policyDetail.Ppt, policyDetail.Sa);
		}
		#endregion

		public override DateTime RiskStartDate(PolicyDetail policyDetail)
		{
			var age = policyDetail.Age;
			DateTime riskStartDate;

			// Entry at age 6 or below starts risk 2 years from Doc, less a day. Age 7 starts 8 - 7
			// = 1 year from Doc, less a day. Age 8 and over starts at Doc.
			if (age <= 6)
			{
				riskStartDate = policyDetail.Doc;
				riskStartDate = riskStartDate.AddYears(2);
				return riskStartDate.AddDays(-1);
			}
			else if (age < 8)
			{
				riskStartDate = policyDetail.Doc;
				riskStartDate = riskStartDate.AddYears(8 - age);
				return riskStartDate.AddDays(-1);
			}
			else
			{
				return policyDetail.Doc;
			}
		}

		public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var riskCover = 0;
			var fromDate = policyDetail.Fup;
			// Only schedule entries dated on or before the earlier of Fup and calculationOn are
			// summed, each truncated to int. A plan that is not set gives 0.
			var toDate = new DateTime(Math.Min(fromDate.Ticks, calculationOn.Ticks));

			if (policyDetail.Plan != null)
			{
				foreach (var record in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
				{
					if (record.Date <= toDate)
					{
						riskCover += (int)record.Amount;
					}
				}
			}

			return riskCover;
		}

		protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
		{
			// Two years is the threshold shared by SpecialSurrenderValue and AllowGsv.
			return 2;
		}

		#region Due Date

		public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
		{
			// Yearly, half-yearly and quarterly modes get 30 days. Other
			// modes get 15 days.
			if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
			{
				return dueDate.AddDays(30);
			}
			return dueDate.AddDays(15);
		}

		#endregion Due Date

		public override TalsaRo.Core.PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.Status.Common914(policyDetail, calculationOn);
		}

		protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var allow = false;
			// Regular-premium policies need both 2 completed years and 2 years of premium paid. A
			// single premium (Ppt 1) needs only the years completed.
			if (policyDetail.Ppt > 1)
			{
				if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail) && policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
				{
					allow = true;
				}
			}
			else if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
			{
				allow = true;
			}
			return allow;
		}

		protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
		{
			// Completed years plus one gives the current policy year. Years 2 and 3 have fixed
			// fractions, and later years read a percentage from the table by term and year, scaled
			// to a fraction. For example, 5 full years looks up year 6.
			var currentYear = Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1;

			if (currentYear == 2)
			{
				return 0.3M;
			}
			else if (currentYear == 3)
			{
				return 0.35M;
			}

			return SurrenderGsvService.Factor(GsvType, policyDetail.Term, currentYear) / 100;
		}

		public override bool IsMaturityInstallmentsAvailable { get { return true; } }

		/// <summary>
		/// The explicit interface member forwards to the class's GaAmountCashValue, so calls
		/// through IPlan get the same result.
		/// </summary>
		decimal IPlan.GaAmountCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
		{
			return GaAmountCashValue(policyDetail, calculationOn, includeFractionYear);
		}
	}
}
