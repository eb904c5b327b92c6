/*
 * Models a child insurance plan for entry ages 0 to 12. The term always runs to holder age 25,
 * premiums are paid for five years fewer than the term, and an optional survival benefit is paid
 * in five yearly installments from holder age 20 to 24. Most members are fixed plan parameters or
 * hand off to shared Helpers routines; the plan's own logic is in the premium rate tables, the
 * survival benefit schedule and the surrender and paid-up values. SurvivalAmount is the single
 * source of installment amounts: ReturnSchedule lists them, SurvivalBenefitPaid totals those
 * already due, and PaidupValue, GsvCalculation and SsvCalculation deduct that total. Both
 * PremiumRate and SurvivalBenefitPercentage branch on the policy's SurvivalBenefitOption, so it
 * must be set before premiums or benefits are computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Overrides the LicPlanNew base members with this plan's parameters. The public members that
    /// are not overrides (SurvivalBenefitOptions, DefaultSurvivalBenefitOption,
    /// SurvivalBenefitOptionName, BasicPremium) expose the survival benefit choice and rate
    /// listing.
    /// </summary>
    public class LicPlan934 : LicPlanNew, IMoneyback, IChild, ISurvivalBenefitOption
    {
        /// <summary>
        /// Takes no plan-specific dependencies. Every service goes straight to the base class, and
        /// the overrides below reach them through base members such as RiderService and
        /// SurrenderGsvService.
        /// </summary>
        public LicPlan934(IBasicPremiumService basicPremiumService,IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService,IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService,bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {

        }
        /// <summary>
        /// Id and No carry the same number, and BonusType below reuses Id as its bonus lookup key.
        /// </summary>
        public override int Id => 934;
        public override string No => "934";
        public override string Name => "Jeevan Tarun";
        public override DateTime StartDate => new DateTime(2020, 02, 01);
        public override int MinEntryAge => 0;
        /// <summary>
        /// Both entry age bounds are inclusive. Outside 0..12, Term returns an empty list and every
        /// rate table returns 0.
        /// </summary>
        public override int MaxEntryAge => 12;
        public override int MinTerm()
        {
            return 13;
        }
        /// <summary>
        /// Term offers 25 minus entry age, which is at most 25 for any allowed age, so this cap
        /// never removes a term.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }
        /// <summary>
        /// The minimum sum assured works together with SaMultipleOf, which sets the step size; the
        /// upper bound is only the int range.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 75000;
        }
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }
        /// <summary>
        /// This is the holder age at which the term ends. Term and Ppt both derive from it, so
        /// changing it shifts every term and premium paying term.
        /// </summary>
        public override int MaturityAge()
        {
            return 25;
        }

        /// <summary>
        /// Bonus rates are keyed by the plan Id as text, while FAB and premium rates use separate
        /// fixed keys.
        /// </summary>
        protected override string BonusType => $"{Id}";

        protected override string FabType => "ENP";
        public override int PremiumRateType => 834;

        protected override int RiskCoverTimesOfAnnualPremium => 7;

        /// <summary>
        /// Returns one premium paying term of term minus five, or an empty list when the term is
        /// below MinTerm or would run past MaturityAge. For example, age 5 with term 20 passes both
        /// checks (20 ≥ 13 and 5 + 20 = 25) and gives ppt 15, while age 12 with term 13 gives ppt
        /// 8. The accumulationTerm and survivalBenefitOption arguments do not change the result.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(term - 5);
            }
            return ppts;
        }

        /// <summary>
        /// Every ppt gets the same list of modes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
        }

        /// <summary>
        /// Tax, mode rebate and sum assured rebate come from shared Helpers routines. This plan
        /// only chooses which routine applies.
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
        /// Sets the step for the sum assured: 5000 up to and including 100000, and 10000 above it.
        /// For example, 100000 uses 5000 steps, while 100001 uses 10000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Sa <= 100000)
            {
                return 5000;
            }
            return 10000;
        }
        /// <summary>
        /// These keys select the surrender and GSV tables. GsvType is also passed to
        /// SurrenderGsvService.Factor in GsvFactor for the policy years that method does not set
        /// itself.
        /// </summary>
        protected override string SurrenderTable => "1";
        protected override int GsvType => 814;
        protected override int GsvBonusType => 814;

        /// <summary>
        /// A loan needs at least two full years of premium paid, whatever the status. LoanFactor
        /// then sets how much is lent.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 2;
        }
        /// <summary>
        /// Returns 0.9 for in-force or fully paid-up policies, 0.8 for matured paid-up, paid-up and
        /// extended claim concession statuses, and 0 for any other status. A factor of 0 gives no
        /// loan even when LoanAllowed is true.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            PolicyStatus policyStatus = policyDetail.Status(calculationOn);
            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup)
            {
                factor = new decimal(0.9);
            }
            else if (policyStatus == PolicyStatus.MaturedPaidup || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
            {
                factor = new decimal(0.8);
            }
            return factor;
        }

        /// <summary>
        /// Offers one rider, found by Constants.PwbRiderId and flagged as neither auto-added nor
        /// inbuilt.
        /// </summary>
        protected override IList<NavigationEntities.RiderApplicable> GetRiders()
        {
            return new List<NavigationEntities.RiderApplicable>()
            {
                new NavigationEntities.RiderApplicable() {
                    Rider = RiderService.FindRiderById(Constants.PwbRiderId),
                    AutoAdd=false,
                    Inbuilt=false
                }
            };
        }

        /// <summary>
        /// Each access creates a new validator instance.
        /// </summary>
        public override Rules.EntityValidatorBase<PolicyDetail> Validator => new LicPlan934Validator();

        /// <summary>
        /// Maturity breakup reuses the generic endowment helper, which receives this plan so it can
        /// call back into its members.
        /// </summary>
        public override IList<NavigationEntities.MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// SurvivalBenefitOption is required because both the premium rate and every survival
        /// installment depend on it.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>() {
            new RequiredFieldRecord() { Field = Field.Holder, Required = true },
            new RequiredFieldRecord() { Field = Field.Proposer, Required = true },
            new RequiredFieldRecord() { Field = Field.Mode, Required = true },
            new RequiredFieldRecord() { Field = Field.Sa, Required = true },
            new RequiredFieldRecord() { Field = Field.SurvivalBenefitOption, Required = true },
        };
        }
        /// <summary>
        /// Returns the installment due exactly on calculationOn. That is Sa times the option rate
        /// on each of the five survival dates, the maturity amount on MaturityDate, and 0 on any
        /// other date.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            PolicyStatus policyStatus = policyDetail.Status(calculationOn);
            long amount = 0;
            decimal rate = SurvivalBenefitPercentage(policyDetail);
            // The survival dates are Doc plus (20..24 - HolderAge) years and must match
            // calculationOn exactly. For example, with HolderAge 5 they fall on the 15th through
            // 19th anniversaries of Doc.
            if ((calculationOn == Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge)
                || calculationOn == Helper.AddYears(policyDetail.Doc, 21 - policyDetail.HolderAge)
                || calculationOn == Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge)
                || calculationOn == Helper.AddYears(policyDetail.Doc, 23 - policyDetail.HolderAge)
                || calculationOn == Helper.AddYears(policyDetail.Doc, 24 - policyDetail.HolderAge)))
            {
                // Nothing is paid on a survival date if the policy is lapsed, paid-up or under
                // extended claim concession on that date.
                if (policyStatus == PolicyStatus.Lapsed || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
                {
                    amount = 0;
                }
                else
                {
                    // For example, Sa 200000 with Option3 (rate 0.1) gives 20000 per installment.
                    // Math.Round uses banker's rounding by default, so a value ending in exactly
                    // .5 goes to the even neighbour.
                    amount = (long)Math.Round((policyDetail.Sa * rate));
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // At maturity the five installments are taken out of Sa, and vested bonus and FAB
                // are added. For example, Option4 with Sa 100000 pays 100000 × (1 - 0.75) = 25000
                // plus bonuses, while Option1 pays the full Sa plus bonuses. Policy status is not
                // checked on this branch.
                amount = (long)Math.Round(policyDetail.Sa * (Decimal.One - rate * 5) + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn));
            }
            return amount;
        }
        /// <summary>
        /// Builds the projected payout list: five survival records followed by the maturity record.
        /// Under Option1 the five survival records carry amount 0.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            List<PaymentRecord> records = new List<PaymentRecord>();
            DateTime currentFup = policyDetail.Fup;

            try
            {
                // For the projection, Fup is set to MaxFupPossible. The caller's Fup is saved
                // beforehand and restored in the finally block, so the PolicyDetail is left as it
                // was even if SurvivalAmount throws.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                decimal rate = SurvivalBenefitPercentage(policyDetail);
                // The loop bounds 20..24 must match the ages tested in SurvivalAmount. Otherwise
                // the records fall on dates where SurvivalAmount returns 0.
                for (int i = 20; i <= 24; i++)
                {
                    DateTime returnDate = Helper.AddYears(policyDetail.Doc, i - policyDetail.HolderAge);
                    records.Add(new PaymentRecord()
                    {
                        Date = returnDate,
                        Amount = SurvivalAmount(policyDetail, returnDate)
                    });
                }
                // The maturity record always comes last, after the survival installments.
                records.Add(new PaymentRecord()
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                policyDetail.Fup = currentFup;
            }
            return records;
        }

        /// <summary>
        /// The vesting age is fixed at 18, and the vesting date is computed by a shared routine.
        /// </summary>
        public override int VestingAge => 18;

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Vesting834(policyDetail);
        }

        /// <summary>
        /// The paid-up value from the base is reduced by the survival installments already due by
        /// calculationOn.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.PaidupValue(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }
        /// <summary>
        /// Adds each installment whose date is on or before calculationOn. Each one is valued by
        /// SurvivalAmount at its own date, so an installment that fell while the policy was lapsed
        /// or paid-up counts as 0. For example, with HolderAge 5, Option4 and Sa 100000, a date
        /// just after the 17th anniversary counts three installments: 45000.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long amount = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge))
            {
                amount = amount + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 21 - policyDetail.HolderAge))
            {
                amount = amount + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 21 - policyDetail.HolderAge));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge))
            {
                amount = amount + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 23 - policyDetail.HolderAge))
            {
                amount = amount + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 23 - policyDetail.HolderAge));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 24 - policyDetail.HolderAge))
            {
                amount = amount + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 24 - policyDetail.HolderAge));
            }
            return amount;
        }
        /// <summary>
        /// Installments already paid come off the base GSV, and the result is clamped at 0 so GSV
        /// is never negative.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long gsv = base.GsvCalculation(policyDetail, calculationOn, includeFractionYear);
            gsv = gsv - SurvivalBenefitPaid(policyDetail, calculationOn);
            return Math.Max(0, gsv);
        }
        /// <summary>
        /// Commission and bonus commission rates come from shared schedules in Helpers.Commission.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.AmulyaJeevan(policyDetail, calculationOn);
        }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }
        /// <summary>
        /// Backdating uses the lean-month rules for both the suggested date and the month count.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        /// <summary>
        /// Static display text. It is not used by any calculation here, so changing it does not
        /// alter rates or values.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>() {
            "Regular Premium, Non Unit Linked, Children Plan.",
            "Besides offering risk cover, also offers payment of Sum Assured in installments.",
            "Depending upon the option selected certain amount of Sum Assured is paid as Survival Benefit during age 20 to 24 years.  Maturity is paid at the end of age 25.",
            "If the child dies after commencement of the Risk, but before maturity, 'Sum Assured on Death' and vested Simple Reversionary Bonuses and Final Additional Bonus, if any, shall be payable.",
            "'Sum Assured on Death' is defined as higher of 7 times of annualized premium or Absolute amount assured to be paid on death i.e. 125% of Basic Sum assured. This death benefit shall not be less than 105% of the total premiums paid as on date of death.",
            "Premium Waiver Benefit is available on payment of extra premium.",
            "Survival Benefit already paid, if any, is not deducted in case of death claim.",
            "Loan Available After payment of 2 years premium."
            };
        }

        public override string HighlightsImage => "childstate.png";

        public override bool NearBirthday => false;

        /// <summary>
        /// Offers at most one term: maturity age minus entry age. For example, age 0 gives 25, age
        /// 5 gives 20 and age 12 gives 13. Ages outside 0..12 get an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= this.MaxEntryAge)
            {
                int maxTerm = MaturityAge() - policyDetail.Age;
                if (maxTerm <= MaxTerm(policyDetail))
                {
                    terms.Add(maxTerm);
                }
            }
            return terms;
        }

        /// <summary>
        /// Sets when risk starts from the entry age. Ages up to 6 start one day before the 2nd
        /// anniversary of Doc. Age 7 starts one day before the 1st anniversary (8 - 7 = 1). Ages 8
        /// and above start on Doc itself.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            int policyHolderAge = policyDetail.Age;
			if (policyHolderAge <= 6)
			{
				DateTime calculationOn = policyDetail.Doc;
				calculationOn = calculationOn.AddYears(2);
				return calculationOn.AddDays(-1.0);
			}
			if (policyHolderAge < 8)
			{

				DateTime dt = policyDetail.Doc;
				dt = dt.AddYears(8 - policyHolderAge);
				return dt.AddDays(-1.0);
			}
			return policyDetail.Doc;
        }

        /// <summary>
        /// Before risk starts, the cover is the sum of the scheduled payments made up to the
        /// earlier of Fup and calculationOn. The result is 0 when no plan is attached to the
        /// policy.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int riskCover = 0;
            // Taking the minimum of the ticks picks the earlier date, so payments due after Fup,
            // which have not been paid, are not counted.
            DateTime extendedDate = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            if (policyDetail.Plan != null)
            {
                // Uses the plan attached to the policy, not this instance, to build the payment
                // schedule.
                var schedule = policyDetail.Plan.PaymentSchedule(policyDetail, true, true);
                foreach (var paymentRecord in schedule)
                {
                    if (paymentRecord.Date <= extendedDate)
                    {
                        // Each amount is cast to int before it is added. The running total is an
                        // int and is widened to long on return.
                        riskCover = riskCover + (int)paymentRecord.Amount;
                    }
                }
            }
            return riskCover;
        }

        /// <summary>
        /// Returns 0.05, 0.1 or 0.15 for Options 2 to 4. Option1, or any other value, gives 0, so
        /// no survival installments are paid and maturity returns the full Sa.
        /// </summary>
        private decimal SurvivalBenefitPercentage(PolicyDetail policyDetail)
        {
			decimal rate = 0;
            if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                rate = new decimal(0.05);
            }
            else if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                rate= new decimal(0.1);
            }
            else if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                rate= new decimal(0.15);
            }
            return rate;
        }
		/// <summary>
		/// Returns the decimal with value 125 and scale 2, which is 1.25, for every policy and
		/// date.
		/// </summary>
		protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
		{
			return new decimal(125, 0, 0, false, 2);
		}
		/// <summary>
		/// Returns 0 for a null policy, for policy years past the premium paying term, and for an
		/// unknown option. Otherwise it returns the entry-age rate from the table for the chosen
		/// option.
		/// </summary>
		public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
		{
			decimal premiumRate = 0;
			bool flag = policyDetail != null;
			if (flag)
			{
				// The current policy year is the completed years from Doc plus one. For example,
				// with Ppt 15, a date in the 16th policy year gives 16 > 15, so the rate is 0 from
				// then on.
				bool flag2 = Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt;
				if (flag2)
				{
					return Decimal.Zero;
				}
				else
                {
                    if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
                    {
                        premiumRate = PremiumRateForOption1(policyDetail, calculationOn);
                    }
                    else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
                    {
                        premiumRate = PremiumRateForOption2(policyDetail, calculationOn);
                    }
                    else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
                    {
                        premiumRate = PremiumRateForOption3(policyDetail, calculationOn);
                    }
                    else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
                    {
                        premiumRate = PremiumRateForOption4(policyDetail, calculationOn);
                    }
                }
			}
			return premiumRate;
		}

		/// <summary>
		/// Looks up the Option1 rate by entry age. A decimal built as (lo, mid, hi, negative,
		/// scale) divides lo by 10^scale, so (448, 0, 0, false, 1) is 44.8 and (5255, 0, 0, false,
		/// 2) is 52.55. Ages outside 0..12 leave 0, and calculationOn is not read.
		/// </summary>
		private decimal PremiumRateForOption1(PolicyDetail policyDetail, DateTime calculationOn)
		{
			int age = policyDetail.Age;
            decimal premiumRate = 0;
			switch (age)
			{
			case 0:
				premiumRate = new decimal(448, 0, 0, false, 1);
				break;
			case 1:
				premiumRate = new decimal(47);
				break;
			case 2:
				premiumRate = new decimal(496, 0, 0, false, 1);
				break;
			case 3:
				premiumRate = new decimal(5255, 0, 0, false, 2);
				break;
			case 4:
				premiumRate = new decimal(5595, 0, 0, false, 2);
				break;
			case 5:
				premiumRate = new decimal(599, 0, 0, false, 1);
				break;
			case 6:
				premiumRate = new decimal(6365, 0, 0, false, 2);
				break;
			case 7:
				premiumRate = new decimal(6915, 0, 0, false, 2);
				break;
			case 8:
				premiumRate = new decimal(7565, 0, 0, false, 2);
				break;
			case 9:
				premiumRate = new decimal(832, 0, 0, false, 1);
				break;
			case 10:
				premiumRate = new decimal(9235, 0, 0, false, 2);
				break;
			case 11:
				premiumRate = new decimal(995, 0, 0, false, 1);
				break;
			case 12:
				premiumRate = new decimal(1127, 0, 0, false, 1);
				break;
			}
			return premiumRate;
		}

        /// <summary>
        /// Uses the same layout as Option1. Rates for a given age rise with the option; at age 0
        /// the four tables give 44.8, 45.8, 46.8 and 47.8.
        /// </summary>
        private decimal PremiumRateForOption2(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int age = policyDetail.Age;
            decimal premiumRate = 0;
            switch (age)
            {
                case 0:
                    premiumRate = new decimal(458, 0, 0, false, 1);
                    break;
                case 1:
                    premiumRate = new decimal(481, 0, 0, false, 1);
                    break;
                case 2:
                    premiumRate = new decimal(508, 0, 0, false, 1);
                    break;
                case 3:
                    premiumRate = new decimal(539, 0, 0, false, 1);
                    break;
                case 4:
                    premiumRate = new decimal(575, 0, 0, false, 1);
                    break;
                case 5:
                    premiumRate = new decimal(616, 0, 0, false, 1);
                    break;
                case 6:
                    premiumRate = new decimal(655, 0, 0, false, 1);
                    break;
                case 7:
                    premiumRate = new decimal(7125, 0, 0, false, 2);
                    break;
                case 8:
                    premiumRate = new decimal(78);
                    break;
                case 9:
                    premiumRate = new decimal(859, 0, 0, false, 1);
                    break;
                case 10:
                    premiumRate = new decimal(954, 0, 0, false, 1);
                    break;
                case 11:
                    premiumRate = new decimal(1029, 0, 0, false, 1);
                    break;
                case 12:
                    premiumRate = new decimal(11665, 0, 0, false, 2);
                    break;
            }
            return premiumRate;
        }

        /// <summary>
        /// Its default branch sets 0 explicitly. That matches the other tables, which start at 0
        /// and simply skip unknown ages.
        /// </summary>
        private decimal PremiumRateForOption3(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int age = policyDetail.Age;
            decimal result;
            switch (age)
            {
                case 0:
                    result = new decimal(468, 0, 0, false, 1);
                    break;
                case 1:
                    result = new decimal(492, 0, 0, false, 1);
                    break;
                case 2:
                    result = new decimal(5205, 0, 0, false, 2);
                    break;
                case 3:
                    result = new decimal(553, 0, 0, false, 1);
                    break;
                case 4:
                    result = new decimal(59);
                    break;
                case 5:
                    result = new decimal(6335, 0, 0, false, 2);
                    break;
                case 6:
                    result = new decimal(674, 0, 0, false, 1);
                    break;
                case 7:
                    result = new decimal(734, 0, 0, false, 1);
                    break;
                case 8:
                    result = new decimal(804, 0, 0, false, 1);
                    break;
                case 9:
                    result = new decimal(8855, 0, 0, false, 2);
                    break;
                case 10:
                    result = new decimal(985, 0, 0, false, 1);
                    break;
                case 11:
                    result = new decimal(1063, 0, 0, false, 1);
                    break;
                case 12:
                    result = new decimal(1206, 0, 0, false, 1);
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The Option4 table follows the same layout. This option is the default returned by
        /// DefaultSurvivalBenefitOption, so it is the table most often read.
        /// </summary>
        private decimal PremiumRateForOption4(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int age = policyDetail.Age;
            decimal premiumRate = 0;
            switch (age)
            {
                case 0:
                    premiumRate = new decimal(478, 0, 0, false, 1);
                    break;
                case 1:
                    premiumRate = new decimal(503, 0, 0, false, 1);
                    break;
                case 2:
                    premiumRate = new decimal(5325, 0, 0, false, 2);
                    break;
                case 3:
                    premiumRate = new decimal(5665, 0, 0, false, 2);
                    break;
                case 4:
                    premiumRate = new decimal(6055, 0, 0, false, 2);
                    break;
                case 5:
                    premiumRate = new decimal(6505, 0, 0, false, 2);
                    break;
                case 6:
                    premiumRate = new decimal(693, 0, 0, false, 1);
                    break;
                case 7:
                    premiumRate = new decimal(755, 0, 0, false, 1);
                    break;
                case 8:
                    premiumRate = new decimal(8275, 0, 0, false, 2);
                    break;
                case 9:
                    premiumRate = new decimal(9125, 0, 0, false, 2);
                    break;
                case 10:
                    premiumRate = new decimal(10155, 0, 0, false, 2);
                    break;
                case 11:
                    premiumRate = new decimal(1097, 0, 0, false, 1);
                    break;
                case 12:
                    premiumRate = new decimal(1246, 0, 0, false, 1);
                    break;
            }
            return premiumRate;
        }

        /// <summary>
        /// Policy status comes from a shared helper. SurvivalAmount, LoanFactor and the surrender
        /// methods all branch on it.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common914(policyDetail, calculationOn);
        }
        /// <summary>
        /// With more than one premium year, GSV needs at least SsvApplicableFromYear years of
        /// premium paid and the same number of years completed. With a single premium, only
        /// completed years are checked.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allowGsv = false;
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail) && policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    allowGsv = true;
                }
            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    allowGsv = true;
                }
            }
            return allowGsv;
        }
        /// <summary>
        /// Sets the two-year threshold used by AllowGsv for both premium years paid and years
        /// completed.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }

        /// <summary>
        /// These Ids are the values that SurvivalBenefitPercentage and PremiumRate branch on, so
        /// adding an option here needs a matching case in both.
        /// </summary>
        public IList<NavigationEntities.SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail)
        {
            return new List<NavigationEntities.SurvivalBenefitOptionRecord>()
            {
            new NavigationEntities.SurvivalBenefitOptionRecord() { Id = SurvivalBenefitOption.Option1, Name = "Option 1 - No Survival Benefit" },
            new NavigationEntities.SurvivalBenefitOptionRecord() {  Id=SurvivalBenefitOption.Option2,Name="Option 2 - 5% for 5 years"},
            new NavigationEntities.SurvivalBenefitOptionRecord() {  Id=SurvivalBenefitOption.Option3,Name="Option 3 - 10% for 5 yeaers"},
            new NavigationEntities.SurvivalBenefitOptionRecord() {  Id=SurvivalBenefitOption.Option4,Name="Option 4 - 15% for 5 years"},
            };
        }

        public SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail)
        {
            return SurvivalBenefitOption.Option4;
        }

        /// <summary>
        /// Any value other than the four options returns "Not Applicable".
        /// </summary>
        public string SurvivalBenefitOptionName(SurvivalBenefitOption id)
        {
            if (id == SurvivalBenefitOption.Option1) return "Option 1 - No Survival Benefit";
            if (id == SurvivalBenefitOption.Option2) return "Option 2 - 5% for 5 years";
            if (id == SurvivalBenefitOption.Option3) return "Option 3 - 10% for 5 years";
            if (id == SurvivalBenefitOption.Option4) return "Option 4 - 15% for 5 years";
            return "Not Applicable";
        }

        /// <summary>
        /// Lists the basic premium rates for an age and option by building a throwaway
        /// PolicyDetail. Its Doc is today and its holder Dob is age years earlier; it then walks
        /// every term and ppt the plan offers.
        /// </summary>
        public IList<NavigationEntities.BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender)
        {
            List<NavigationEntities.BasicPremium> premiums = new List<NavigationEntities.BasicPremium>();
            PolicyDetail policyDetail = new PolicyDetail()
            {
                Plan = this,
                Doc = System.DateTime.Today,
                Holder = new Member()
                {
                    Name = "Holder",
                    Dob = System.DateTime.Today.AddYears(-age),
                    Gender = gender,
                },
                SurvivalBenefitOption = option
            };
            var terms = Term(policyDetail);
            foreach (var item in terms)
            {
                var ppts = Ppt(age, item,0, option);
                foreach (var pptItem in ppts)
                {
                    // Term and Ppt are set before PremiumRate is called because it compares the
                    // policy year with Ppt. With Doc and calculationOn both today, the year is 1
                    // and the smallest ppt is 8, so the rate is never zeroed.
                    policyDetail.Term = item;
                    policyDetail.Ppt = pptItem;
                    premiums.Add(new NavigationEntities.BasicPremium()
                    {
                        PlanId = Id,
                        Term = item,
                        Ppt = pptItem,
                        Age = age,
                        Rate = PremiumRate(policyDetail, System.DateTime.Today),
                    });
                }
            }
            return premiums;
        }
        /// <summary>
        /// Early death and permanent disability cash flows use the general helpers unchanged.
        /// </summary>
        public override IList<NavigationEntities.CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            // Yearly, half-yearly and quarterly modes get 30 days. All other
            // modes, such as monthly and SSS, get 15 days.
            if (mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly)
            {
                return dueDate.AddDays(30);
            }
            return dueDate.AddDays(15);
        }
        /// <summary>
        /// The current policy year is completed years from Doc plus one. Years 2 and 3 use 0.3 and
        /// 0.35, and the last two years of the term use 0.9. Any other year reads the table for
        /// GsvType and divides it by 100, so the table holds percentages.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int currentPolicyYear = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (currentPolicyYear == 2)
            {
                return new decimal(0.3);
            }
            if (currentPolicyYear == 3)
            {
                return new decimal(0.35);
            }
            if (currentPolicyYear == policyDetail.Term || currentPolicyYear == policyDetail.Term - 1)
            {
                return new decimal(0.9);
            }
            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, currentPolicyYear) / 100;
        }

        /// <summary>
        /// No surrender value is given while Helper.AgeHalfYear from Doc to calculationOn is below
        /// 3. After that, the base factor applies.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < new decimal(3))
            {
                return Decimal.Zero;
            }
            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }
        public override bool IsMaturityInstallmentsAvailable { get => true; }

        /// <summary>
        /// Builds the special surrender value from paid-up value, vested bonus, guaranteed
        /// additions and, when includeFractionYear is true, interim bonus. The sum is scaled by the
        /// surrender factor, and installments already paid are then subtracted.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // Calls base.PaidupValue rather than this class's override. The override already
            // subtracts SurvivalBenefitPaid, so using it would deduct the installments twice, once
            // here and again in the return line.
            long ssvPaidup = base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
            decimal ssvFactor = SurrenderValueFactor(policyDetail, calculationOn);
            long vestedBonus = VestedBonus(policyDetail, calculationOn);
            long guaranteedAddition = GaAmount(policyDetail, calculationOn, includeFractionYear);
            decimal ssvRaw = ssvPaidup + vestedBonus + guaranteedAddition;
            long interimBonus = 0;
            if (includeFractionYear)
            {
                interimBonus = InterimBonusAmount(policyDetail, calculationOn);
            }
            // SurrenderValueFactor is a percentage, hence the division by 100. For example, a raw
            // value of 100000 with factor 50 and 15000 of installments paid gives 50000 - 15000 =
            // 35000.
            return (long)Math.Round((ssvRaw + interimBonus) * ssvFactor/100 - SurvivalBenefitPaid(policyDetail,calculationOn));
        }
        public override IList<NavigationEntities.CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
    }
}
