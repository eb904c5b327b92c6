/*
 * Defines plan 814 as a set of fixed parameters on top of LicPlanNew: entry age 8 to 55, term 12
 * to 35, maturity by age 75, sum assured from 100000 in steps of 5000, and five premium modes.
 * Rebates, service tax, commission, back-dating, maturity breakup and the early-death and
 * disability cash flows are each handed to a shared Helpers routine, with the policy and
 * calculation date passed straight through. The eight services given to the constructor go to the
 * base unchanged, and LicPlan814Validator reads the limits back through these Plan members when it
 * checks a policy.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
	public class LicPlan814 : LicPlanNew, IEndowment
	{
		public LicPlan814(IBasicPremiumService basicPremiumService, IBonusService bonusService,
			IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
			ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
			: base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService,
				surrenderGsvBonusService)
		{
		}

		public override int Id
		{
			get { return 814; }
		}

		public override string No
		{
			get { return "814"; }
		}

		public override string Name
		{
			get { return "New Endowment Plan"; }
		}

		/// <summary>
		/// LicPlan814Validator turns this into the earliest allowed Doc by taking the start of its
		/// financial year.
		/// </summary>
		public override DateTime StartDate
		{
			get { return new DateTime(2014, 01, 03); }
		}

		/// <summary>
		/// MinEntryAge and MaxEntryAge are the bounds the validator's AgeBetweenMinAgeAndMaxAge
		/// rule compares Age against.
		/// </summary>
		public override int MinEntryAge
		{
			get { return 8; }
		}

		public override int MaxEntryAge
		{
			get { return 55; }
		}

		public override int MinTerm()
		{
			return 12;
		}

		/// <summary>
		/// The policy is ignored; 35 is also the top of the last term band in LoanFactor.
		/// </summary>
		public override int MaxTerm(PolicyDetail policyDetail)
		{
			return 35;
		}

		public override int MinSa(PolicyDetail policyDetail)
		{
			return 100000;
		}

		/// <summary>
		/// int.MaxValue leaves only the minimum as a real bound in the SAWithinRange rule.
		/// </summary>
		public override int MaxSa(PolicyDetail policyDetail)
		{
			return int.MaxValue;
		}

		/// <summary>
		/// Ppt uses this to reject any term where entry age plus term exceeds 75.
		/// </summary>
		public override int MaturityAge()
		{
			return 75;
		}

		protected override string BonusType
		{
			get { return "814"; }
		}

		protected override string FabType
		{
			get { return "ENP"; }
		}

		/// <summary>
		/// Ten times annual premium matches the 'Sum Assured On Death' described in the highlights.
		/// </summary>
		protected override int RiskCoverTimesOfAnnualPremium
		{
			get { return 10; }
		}

		public override int PremiumRateType
		{
			get { return Id; }
		}

		/// <summary>
		/// The ppt argument is ignored, so every PPT offers the same five modes; Mode.All is absent
		/// here but the validator accepts it separately.
		/// </summary>
		public override IList<Mode> Mode(int ppt)
		{
			return new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };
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
			return Helpers.SaRebate.NewEndowment(policyDetail, calculationOn);
		}

		public override int SaMultipleOf(PolicyDetail policyDetail)
		{
			return 5000;
		}

		protected override string SurrenderTable
		{
			get { return "1"; }
		}

		protected override int GsvType
		{
			get { return 814; }
		}

		protected override int GsvBonusType
		{
			get { return 814; }
		}

		/// <summary>
		/// A loan needs at least three full years of premium paid.
		/// </summary>
		protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return policyDetail.PremiumPaidInYears >= 3;
		}

		/// <summary>
		/// The factor depends on status group and term band, and paid-up statuses sit one step of
		/// 0.1 lower: term 25 gives 0.8 when in force or fully paid up and 0.7 when paid up. Any
		/// status outside both groups, or a term above 35, leaves the factor at 0.
		/// </summary>
		protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
		{
			decimal factor = 0;
			var policyStatus = policyDetail.Status(calculationOn);
			if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup)
			{
				if (policyDetail.Term <= 23)
				{
					factor = 0.9M;
				}
				else if (policyDetail.Term >= 24 && policyDetail.Term <= 27)
				{
					factor = 0.8M;
				}
				else if (policyDetail.Term >= 28 && policyDetail.Term <= 31)
				{
					factor = 0.7M;
				}
				else if (policyDetail.Term >= 32 && policyDetail.Term <= 35)
				{
					factor = 0.6M;
				}
			}
			else if (policyStatus == PolicyStatus.MaturedPaidup || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
			{
				if (policyDetail.Term <= 23)
				{
					factor = 0.8M;
				}
				else if (policyDetail.Term >= 24 && policyDetail.Term <= 27)
				{
					factor = 0.7M;
				}
				else if (policyDetail.Term >= 28 && policyDetail.Term <= 31)
				{
					factor = 0.6M;
				}
				else if (policyDetail.Term >= 32 && policyDetail.Term <= 35)
				{
					factor = 0.5M;
				}
			}

			return factor;
		}

		/// <summary>
		/// The accident rider is the only one added automatically; none is inbuilt, and each call
		/// builds a new list with fresh lookups through RiderService.
		/// </summary>
		protected override IList<RiderApplicable> GetRiders()
		{
			return new List<RiderApplicable>
			{
				new RiderApplicable {Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
				new RiderApplicable {Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false},
				new RiderApplicable {Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false},
			};
		}

		private EntityValidatorBase<PolicyDetail> _validator;
		/// <summary>
		/// The validator is created on first access and the same instance is reused afterwards.
		/// </summary>
		public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan814Validator());

		public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
		{
			return Helpers.MaturityBreakup.Endowment(this, policyDetail);
		}

		protected override IList<RequiredFieldRecord> GetRequiredFields()
		{
			return new List<RequiredFieldRecord>
			{
				new RequiredFieldRecord { Field = Field.Holder, Required = true },
				new RequiredFieldRecord { Field = Field.Term, Required = true},
				new RequiredFieldRecord { Field = Field.Mode, Required = true },
				new RequiredFieldRecord { Field = Field.Sa, Required = true }
			};
		}

		/// <summary>
		/// Accumulation term and survival option are ignored, and the result holds at most one
		/// value, the term itself. Age 40 with term 35 reaches 75 and gives [35]; age 45 with term
		/// 35 reaches 80, and any term under 12 also gives an empty list. MaxTerm is not checked
		/// here.
		/// </summary>
		protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
		{
			var ppts = new List<int>();
			if (MinTerm() <= term && age + term <= MaturityAge())
			{
				ppts.Add(term);
			}
			return ppts;
		}

		public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.Commission.Rate2575(policyDetail, calculationOn);
		}

		public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.Commission.Bonus40(policyDetail, calculationOn);
		}

		public override DateTime SuggestBackDate(PolicyDetail policyDetail)
		{
			return Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
		}

		public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
		{
			return Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
		}

		protected override IList<string> GetHighlights()
		{
			return new List<string>
			{
				"Most popular plan which helps in fulfillig many long term and short term financial needs.",
				"Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
				"The death benefits are sum of 'Sum Assured on Death', Vested Bonus and Final Additional Bonus (if any). 'Sum Assured On Death' is higher of Basic Sum Assured or 10 times of annualised premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death.",
				"Maturity Amount = Sum Assured + Bonus + Final Additional Bonus, if any.",
				"Loan Available.",
				"Accidental Death and Disability Benefit Rider Available.",
			};
		}

		public override string HighlightsImage => "familystate.png";

		public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.EarlyDeath.General(policyDetail, calculationOn);
		}

		public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return Helpers.PermanentDisability.General(policyDetail, calculationOn);
		}

		/// <summary>
		/// Closing date of the plan, the counterpart of StartDate.
		/// </summary>
		public override DateTime EndDate => new DateTime(2020, 1, 31);
	}
}
