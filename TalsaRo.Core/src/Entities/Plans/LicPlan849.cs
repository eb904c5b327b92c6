/*
 * Prices and projects a single-premium unit-linked plan on top of LicPlanNew. Eligibility is entry
 * age 0 to 70, a minimum term of 10 and a maturity age of 85, with the longest term set by the
 * survival benefit option. The sum assured is the single premium times the option's multiple
 * (Premium2Sa), and no tax is added to the premium itself. Charges replays the fund month by month
 * from Doc, working in units priced at FutureNAV: it credits the premium net of allocation charge
 * and YearlyGa amounts, removes withdrawals, and deducts Fmc, rider, admin and mortality charges
 * with tax. UnitsAsOnDate reads units from that replay, and SurrenderValue, RiskCoverCalculation
 * and MaxWithdrawalAllowed price those units. ReturnSchedule changes policyDetail.Fup for its
 * duration and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Survival benefit options here change only the maximum term (MaxTerm), the sum-assured
    /// multiple (Premium2Sa) and the BasicPremium rate.
    /// </summary>
    public class LicPlan849 : LicPlanNew, IUnitLink, IEndowment, ISurvivalBenefitOption
    {
        public override int Id
        {
            get
            {
                // The same value is reused as PremiumRateType and in PresentationRemark's fixed
                // text.
                return 849;
            }
        }

        public override string No
        {
            get
            {
                return "849";
            }
        }

        public override string Name
        {
            get
            {
                return "Nivesh Plus";
            }
        }

        public override DateTime StartDate
        {
            get
            {
                return new DateTime(2020, 3, 2);
            }
        }

        public override int MinEntryAge
        {
            get
            {
                // Term accepts ages from MinEntryAge to MaxEntryAge inclusive and returns an empty
                // list outside that range.
                return 0;
            }
        }

        public override int MaxEntryAge
        {
            get
            {
                return 70;
            }
        }

        public override int MinTerm()
        {
            // Term starts its search at this value, so no term shorter than 10 years is ever
            // offered.
            return 10;
        }

        /// <summary>
        /// Tries every term from MinTerm upward while age plus term stays within MaturityAge. A
        /// term is kept only if it is no longer than MaxTerm and the policy ends at age 18 or
        /// later. Example: age 5 on Option1 gives terms 13 to 25. Age 30 on Option2 gives 10 to 20.
        /// Age 70 on Option1 gives 10 to 15, because 70 + 15 = 85.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> list = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                for (int i = MinTerm(); policyDetail.Age + i <= MaturityAge(); i++)
                {
                    // MaxTerm is re-evaluated on every pass. When it returns 0 (Option2 above age
                    // 35, or no option chosen), nothing is added and the list stays empty.
                    if (i <= MaxTerm(policyDetail) && i + policyDetail.Age >= 18)
                    {
                        list.Add(i);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Option1 allows 25 years at any age. Option2 narrows by entry age: 25 up to age 25, 20
        /// for ages 26 to 30, and 10 for ages 31 to 35. Any other case leaves the result at 0.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            int result = 0;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                result = 25;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if (policyDetail.Age <= 25)
                {
                    result = 25;
                }
                else if (policyDetail.Age >= 26 && policyDetail.Age <= 30)
                {
                    result = 20;
                }
                else if (policyDetail.Age >= 31 && policyDetail.Age <= 35)
                {
                    result = 10;
                }
            }
            return result;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            // A sum assured of 100000 is the floor, matching the 100000 premium floor in
            // PremiumWithoutRider and MinPremium.
            return 100000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            // No upper limit is set on the sum assured.
            return int.MaxValue;
        }

        /// <summary>
        /// Bounds age plus term in Term, so a 70-year-old can take at most 15 years.
        /// </summary>
        public override int MaturityAge()
        {
            return 85;
        }

        protected override string BonusType
        {
            get
            {
                return "";
            }
        }

        protected override string FabType
        {
            get
            {
                return "";
            }
        }

        public override int PremiumRateType
        {
            get
            {
                // Premium rates are looked up under the plan's own Id.
                return Id;
            }
        }

        protected override int RiskCoverTimesOfAnnualPremium
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Every age, term and option gets a single payment year. BasicPremium(age, option, gender)
        /// therefore produces exactly one row per term.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            return new List<int> { 1 };
        }

        /// <summary>
        /// Only Mode.Single is offered, whatever ppt is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { TalsaRo.Core.Mode.Single };
        }

        /// <summary>
        /// This rate is the one applied to every charge in Charges, Fmc, MortalityCharge,
        /// RiderCharge, AllocationCharge and WithdrawalCharge.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        /// <summary>
        /// The premium itself carries no tax; tax falls only on the charges deducted from the fund.
        /// </summary>
        public override decimal ServiceTax(decimal premium, PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// The sum assured is expected in steps of 10000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }

        protected override string SurrenderTable
        {
            get
            {
                return "";
            }
        }

        protected override int GsvType
        {
            get
            {
                return 0;
            }
        }

        protected override int GsvBonusType
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Loans are refused, and LoanFactor returns zero to match.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// One rider is offered: the accident rider, added automatically and not inbuilt.
        /// RiderCharge looks for the same Constants.AccidentRiderId.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
			{
				new RiderApplicable
				{
					Rider = RiderService.FindRiderById(Constants.AccidentRiderId),
					AutoAdd = true,
					Inbuilt = false
				}
			};
        }

        private EntityValidatorBase<PolicyDetail> _validator;

        private IList<string> _highlights;

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                // The validator is built on first read and then reused for the life of this plan
                // instance.
                return _validator ?? (_validator = new LicPlan849Validator());
            }
        }

        /// <summary>
        /// The maturity breakdown comes from the shared unit-link helper, not from the base
        /// endowment logic.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.UnitLink(this, policyDetail);
        }

        /// <summary>
        /// Six fields are marked required. SurvivalBenefitOption must be present because MaxTerm,
        /// BasicPremium and Premium2Sa all branch on it.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
			{
				new RequiredFieldRecord
				{
					Field = Field.Holder,
					Required = true
				},
				new RequiredFieldRecord
				{
					Field = Field.Term,
					Required = true
				},
				new RequiredFieldRecord
				{
					Field = Field.Sa,
					Required = true
				},
				new RequiredFieldRecord
				{
					Field = Field.SurvivalBenefitOption,
					Required = true
				},
				new RequiredFieldRecord
				{
					Field = Field.Premium,
					Required = true
				},
				new RequiredFieldRecord
				{
					Field = Field.UnitLink,
					Required = true
				}
			};
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Commission follows the shared single-premium rule; BonusCommissionRate below is
            // zero.
            return TalsaRo.Core.Helpers.Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            // No back date is suggested; the current Doc is handed back unchanged.
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            // Back-dating months are counted with the immediate-plan helper.
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string> 
			{
				"Unit Linked Endowment Plan with two options of basic sum assured to choose from",
				"Partial withdrawal facility",
				"Optional Accident benefit",
				"Extent of cover of your choice.",
				"Choice of four investment funds.",
				"Free switch over from one fund to another (four times in a year).",
				"Single Premium payment",
				"Eligibility: Age 90 days-70 years"
			};
        }

        public override string HighlightsImage
        {
            get
            {
                return "familystate.png";
            }
        }

        /// <summary>
        /// All services are passed straight to the base class.
        /// </summary>
        public LicPlan849(IBasicPremiumService basicPremiumService,
			IBonusService bonusService,
			IFabService fabService,
			ISurrenderService surrenderService,
			IRiderService riderService,
			ILoyaltyService loyaltyService,
			ISurrenderGsvService surrenderGsvService,
			ISurrenderGsvBonusService surrenderGsvBonusService)
			: base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            // The maturity installment lists are set to empty lists here.
            _maturityInstallments = new List<int>();
            _maturityInstallmentModes = new List<Mode>();
        }

        /// <summary>
        /// Returns zero when policyDetail is null. Otherwise it adds one to the whole years
        /// Helper.Age counts from Doc to calculationOn and returns zero if that exceeds Ppt. With
        /// Ppt 1, a count of 0 gives 1 and the rate is returned; a count of 1 gives 2 and the rate
        /// is zero.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal num;
            num = default(decimal);
            if (policyDetail != null)
            {
                if (TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return decimal.Zero;
                }
                // The survival benefit option enum is passed as an int and matched against 1 and 2
                // in BasicPremium.
                num = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.AccumulationTerm, policyDetail.Ppt, (int)policyDetail.SurvivalBenefitOption);
            }
            return num;
        }

        /// <summary>
        /// The rate depends only on the option: 800 for option 1, 100 for option 2, and 0 for
        /// anything else. Age, term, accumulation term and ppt are ignored.
        /// </summary>
        protected override decimal BasicPremium(int age, int term, int accumulationTerm, int ppt, int option)
        {
            decimal result;
            result = default(decimal);
            if (option == 1)
            {
                result = new decimal(800);
            }
            else if (option == 2)
            {
                result = new decimal(100);
            }
            return result;
        }

        /// <summary>
        /// Takes the base premium and zeroes it unless it is at least 100000 and an exact multiple
        /// of 10000.
        /// </summary>
        public override decimal PremiumWithoutRider(PolicyDetail policyDetail, DateTime calculationOn, decimal rate, bool round = true)
        {
            decimal basePremium = base.PremiumWithoutRider(policyDetail, calculationOn, rate, round);
            if (basePremium < new decimal(100000))
            {
                basePremium = default(decimal);
            }
            if (basePremium > decimal.Zero)
            {
                decimal hundrends = new decimal(10000);
                // The integer quotient times 10000 must give back the premium. For 125000 the
                // quotient 12.5 truncates to 12, giving 120000, so the premium becomes 0. For
                // 150000 the check passes.
                if (((int)(basePremium / hundrends)) * hundrends != basePremium)
                {
                    basePremium = default(decimal);
                }
            }
            return basePremium;
        }

        public override decimal Premium(PolicyDetail policyDetail, DateTime calculationOn, decimal rate)
        {
            // No rider premium is added, so Premium and PremiumWithoutRider give the same figure.
            return PremiumWithoutRider(policyDetail, calculationOn, rate);
        }

        public override decimal PremiumWithServiceTax(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn, decimal premium)
        {
            decimal pr = premium;
            // A zero premium argument means "work it out": the premium is recomputed with a zero
            // rate before rounding.
            if (pr == decimal.Zero)
            {
                pr = Premium(policyDetail, calculationOn, decimal.Zero);
            }
            // The tax added is fixed at 0, so the result is just the rounded premium.
            int serviceTax = 0;
            return Math.Round(pr + serviceTax);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Status comes from a shared helper. Charges stops at the first month this reports
            // Surrendered, and RiskCoverCalculation returns 0 in that state.
            return Helpers.Status.NewEndowmentPlus935(policyDetail, calculationOn);
        }

        public override System.Collections.Generic.IList<PaymentRecord> PaymentSchedule(PolicyDetail policyDetail, bool withoutExtra, bool withoutServiceTax)
        {
            // The caller's two flags are not passed on. The base schedule is always requested with
            // both set to true.
            return base.PaymentSchedule(policyDetail, true, true);
        }

        /// <summary>
        /// Replays the whole fund history through Charges on each call. It takes units from the
        /// last row dated on or before calculationOn, as closing value divided by that row's NAV,
        /// rounded to 4 decimals. If no row qualifies, the result is zero.
        /// </summary>
        public virtual decimal UnitsAsOnDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal units;
            units = default(decimal);
            System.Collections.Generic.List<UnitLinkCalculationRecord> charges = Charges(policyDetail, calculationOn);
            foreach (UnitLinkCalculationRecord charge in charges)
            {
                if (charge.Date <= calculationOn)
                {
                    units = Math.Round(charge.ClosingFundValue / charge.Nav, 4);
                }
                else
                {
                    // Rows come out in date order, because withdrawal rows are inserted before the
                    // month row they precede. The first later row therefore ends the scan.
                    break;
                }
            }
            return units;
        }

        /// <summary>
        /// The charge is the part of the premium not allocated. At an allocation rate of 0.967, a
        /// premium of 100000 gives 3300, plus 3300 times the tax rate when tax is included, rounded
        /// to a whole amount.
        /// </summary>
        public virtual decimal AllocationCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            decimal rate = AllocationRate(policyDetail, calculationOn);
            decimal allocationCharge = (decimal.One - rate) * policyDetail.Premium;
            if (includeServiceTax)
            {
                allocationCharge = allocationCharge + allocationCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }
            return Math.Round(allocationCharge);
        }

        public virtual decimal AdminCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            // No admin charge applies, so the admin deduction in MonthlyCharge and Charges is
            // always zero.
            return decimal.Zero;
        }

        public virtual DateTime RevivalValidUpto(PolicyDetail policyDetial, DateTime calculationOn)
        {
            // Revival is allowed for three years after Fup.
            return policyDetial.Fup.AddYears(3);
        }

        public virtual bool CompulsorySurrender(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Returning false keeps Fmc charging and keeps MonthlyCharge and MortalityCharge from
            // being cut short on this ground.
            return false;
        }

        /// <summary>
        /// Each withdrawal costs a flat 100. With tax included, a tax rate r makes it 100 + 100r.
        /// </summary>
        public virtual decimal WithdrawalCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            decimal wCharge = new decimal(100);
            if (includeServiceTax)
            {
                wCharge = wCharge + wCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }
            return wCharge;
        }

        /// <summary>
        /// Gives one month's total deduction for a given fund value, following the same order as
        /// the month step in Charges. The result is zero on or after maturity, before Doc, or under
        /// compulsory surrender.
        /// </summary>
        public virtual decimal MonthlyCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue)
        {
            decimal res;
            res = default(decimal);
            decimal fmc;
            fmc = default(decimal);
            decimal mc;
            mc = default(decimal);
            decimal st;
            st = default(decimal);
            decimal ac;
            ac = default(decimal);
            if (policyDetail.MaturityDate <= calculationOn || policyDetail.Doc > calculationOn || CompulsorySurrender(policyDetail, calculationOn))
            {
                return decimal.Zero;
            }
            ac = AdminCharge(policyDetail, calculationOn, false);
            res = RiderCharge(policyDetail, calculationOn, false);
            fmc = Fmc(policyDetail, calculationOn, fundValue, false);
            // Tax is charged on Fmc, admin and rider charges together. Mortality tax is added
            // separately inside MortalityCharge.
            st = (fmc + ac + res) * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            // The fund value is reduced before the mortality charge is worked out. The at-risk
            // amount is therefore measured against the fund left after the other charges.
            fundValue = fundValue - fmc - res - ac - st;
            mc = MortalityCharge(policyDetail, calculationOn, fundValue, true);
            return fmc + ac + res + mc + st;
        }

        /// <summary>
        /// Charges a monthly fund management fee of 1.35% a year divided by 12. A fund of 200000
        /// gives 200000 × 0.0135 / 12 = 225. The fee is zero under compulsory surrender, and tax is
        /// added only on request.
        /// </summary>
        public virtual decimal Fmc(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax)
        {
            decimal fmc;
            fmc = default(decimal);
            if (!CompulsorySurrender(policyDetail, calculationOn))
            {
                fmc = fundValue * new decimal(135, 0, 0, false, 4) / new decimal(12);
            }
            if (includeServiceTax)
            {
                fmc = fmc + fmc * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }
            return fmc;
        }

        /// <summary>
        /// Charges mortality only when Sa is positive, calculationOn is on or after RiskStartDate,
        /// and calculationOn is before maturity. The at-risk amount is Sa minus the fund value,
        /// floored at zero.
        /// </summary>
        public virtual decimal MortalityCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax)
        {
            decimal mc;
            mc = default(decimal);
            if (policyDetail.Sa > 0 && calculationOn >= RiskStartDate(policyDetail) && calculationOn < policyDetail.MaturityDate)
            {
                decimal rate = MortalityRate(policyDetail, calculationOn);
                decimal at_risk = Math.Max(decimal.Zero, policyDetail.Sa - fundValue);
                // Each withdrawal dated before calculationOn but within the preceding two years
                // lowers the at-risk amount further, again never below zero.
                foreach (TopupWithdrawal withdrawal in policyDetail.TopupWithdrawals)
                {
                    if (withdrawal.Date < calculationOn)
                    {
                        if (withdrawal.Date.AddYears(2) > calculationOn)
                        {
                            at_risk = Math.Max(decimal.Zero, at_risk - withdrawal.CashOut);
                        }
                    }
                }
                // The table rate is applied per 1000 of at-risk amount and split into twelfths.
                // At-risk 25000 at rate 1.00 gives 25000 × 1 / 1000 / 12 ≈ 2.08 a month.
                mc = at_risk * rate / new decimal(1000) / new decimal(12);
                if (includeServiceTax)
                {
                    mc = mc + mc * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
                }
            }
            return mc;
        }

        /// <summary>
        /// Cover starts at Doc for entry ages of 8 and above. Younger lives wait for the earlier of
        /// Doc plus 2 years and the date they turn 8. Age 3 gives Doc + 2 years, while age 7 gives
        /// Doc + 1 year. The two dates are compared by ticks.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            int age = Age(policyDetail, policyDetail.Doc);
            if (age < 8)
            {
                DateTime stop = policyDetail.Doc;
                stop = stop.AddYears(2);
                long ticks1 = stop.Ticks;
                stop = policyDetail.Doc;
                stop = stop.AddYears(8 - age);
                return new DateTime(Math.Min(ticks1, stop.Ticks));
            }
            else
            {
                return policyDetail.Doc;
            }
        }

        /// <summary>
        /// Charges only the first rider whose Id is the accident rider. Its premium is annualised
        /// for the policy mode and split into twelfths, and tax is added if asked. Without that
        /// rider the charge is zero.
        /// </summary>
        public virtual decimal RiderCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            decimal res;
            res = default(decimal);
            foreach (RiderDetail rider in policyDetail.Riders)
            {
                if (rider.Rider.Id == Constants.AccidentRiderId)
                {
                    res = rider.Rider.Premium(policyDetail, rider, calculationOn);
                    res = TalsaRo.Core.Helpers.Helper.AnnualPremium(res, policyDetail.Mode);
                    res /= new decimal(12);
                    if (includeServiceTax)
                    {
                        res = res + res * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
                    }
                    break;
                }
            }
            return res;
        }

        public override long SurvivalAmountAsPerInstallment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The per-installment amount is the full survival amount for the date.
            return SurvivalAmount(policyDetail, calculationOn);
        }

        /// <summary>
        /// Surrender is allowed only before maturity and after at least 5 completed policy years.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allow = false;
            if (calculationOn < policyDetail.MaturityDate && policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                allow = true;
            }
            return allow;
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            // The special surrender value, like the guaranteed one below, is zero.
            return 0;
        }

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long gsv;
            gsv = 0;
            return gsv;
        }

        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssv;
            ssv = 0;
            return ssv;
        }

        /// <summary>
        /// Prices the replayed units at the FutureNAV for calculationOn, rounded to a whole amount.
        /// Example: 12000.5 units at NAV 12.3 give 147606. The value is 0 whenever AllowGsv
        /// refuses.
        /// </summary>
        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long sv;
            sv = 0;
            if (AllowGsv(policyDetail, calculationOn))
            {
                decimal nav = TalsaRo.Core.Helpers.Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
                decimal units = UnitsAsOnDate(policyDetail, calculationOn);
                sv = (long)Math.Round(nav * units);
            }
            return sv;
        }

        /// <summary>
        /// Lists each withdrawal that has a positive CashOut, then one maturity row valued by
        /// SurvivalAmount at MaturityDate.
        /// </summary>
        public override System.Collections.Generic.IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            System.Collections.Generic.List<PaymentRecord> returnSchedule = new System.Collections.Generic.List<PaymentRecord>();
            DateTime originalFup = policyDetail.Fup;
            try
            {
                // SurvivalAmount at maturity is worked out with Fup moved to MaxFupPossible. The
                // finally block puts the caller's Fup back even if a call throws.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                foreach (TopupWithdrawal withdrawal in policyDetail.TopupWithdrawals)
                {
                    if (withdrawal.CashOut > 0)
                    {
                        returnSchedule.Add(new PaymentRecord { Date = withdrawal.Date, Amount = withdrawal.CashOut });
                    }
                }
                returnSchedule.Add(new PaymentRecord { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });

            }
            finally
            {
                policyDetail.Fup = originalFup;
            }
            return returnSchedule;
        }

        /// <summary>
        /// Gives 0 once Status reports Surrendered; otherwise cover starts from the fund value at
        /// FutureNAV. From RiskStartDate onward it becomes the larger of fund value and Sa, less
        /// cash-outs in the previous two years. Example: fund 90000, Sa 125000 and a 10000
        /// withdrawal a year ago give 115000.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long recd;
            recd = 0;
            if (Status(policyDetail, calculationOn) == PolicyStatus.Surrendered)
            {
                recd = 0;
            }
            else
            {
                decimal nav = TalsaRo.Core.Helpers.Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
                decimal units = UnitsAsOnDate(policyDetail, calculationOn);
                recd = (long)Math.Round(nav * units);
                if (RiskStartDate(policyDetail) <= calculationOn)
                {
                    recd = Math.Max(recd, policyDetail.Sa);
                    recd = recd - WithdrawalsWithin2Years(policyDetail, calculationOn);
                }
            }
            return recd;
        }

        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long risk;
            risk = 0;
            // Before Doc there is no cover at all. On or after Doc it is the same figure as
            // RiskCoverCalculation.
            if (calculationOn >= policyDetail.Doc)
            {
                risk = RiskCoverCalculation(policyDetail, calculationOn);
            }
            return risk;
        }

        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            // Maturity is not converted to a sum assured: the maturity comes back unchanged and
            // the returned value is 0.
            newMaturity = maturity;
            return 0;
        }

        public override decimal MinPremium(Mode mode, DateTime calculationOn)
        {
            // The minimum premium is 100000 for every mode and date, the same floor
            // PremiumWithoutRider applies.
            return new decimal(100000);
        }

        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // The paid-up value is simply the surrender value, so it is also 0 before five
            // completed years.
            return SurrenderValue(policyDetail, calculationOn);
        }

        public virtual long MaxTopupAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            // No top-ups are allowed.
            return 0;
        }

        /// <summary>
        /// Withdrawals need at least 5 completed years and the life aged 18 or more on the date.
        /// The allowed share of the surrender value grows with the policy year (completed years +
        /// 1): 15% in years 6 to 10, 20% in 11 to 15, 25% in 16 to 20, and 30% after that.
        /// </summary>
        public virtual long MaxWithdrawalAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            long allowAmount;
            allowAmount = 0;
            if (policyDetail.YearsCompleted(calculationOn) >= 5 && policyDetail.AgeOnDate(calculationOn) >= 18)
            {
                long sv = SurrenderValue(policyDetail, calculationOn);
                if (policyDetail.YearsCompleted(calculationOn) + 1 >= 6 && policyDetail.YearsCompleted(calculationOn) + 1 <= 10)
                {
                    allowAmount = (long)Math.Round(sv * new decimal(15, 0, 0, false, 2), 0);
                }
                else if (policyDetail.YearsCompleted(calculationOn) + 1 >= 11 && policyDetail.YearsCompleted(calculationOn) + 1 <= 15)
                {
                    allowAmount = (long)Math.Round(sv * new decimal(20, 0, 0, false, 2), 0);
                }
                else if (policyDetail.YearsCompleted(calculationOn) + 1 >= 16 && policyDetail.YearsCompleted(calculationOn) + 1 <= 20)
                {
                    allowAmount = (long)Math.Round(sv * new decimal(25, 0, 0, false, 2), 0);
                }
                else
                {
                    allowAmount = (long)Math.Round(sv * new decimal(30, 0, 0, false, 2), 0);
                }
                // The withdrawal may not take the surrender value below the premium, and it is
                // floored at zero. Example: sv 300000 in year 8 gives 45000, which is below 300000
                // − 100000, so 45000 stands.
                allowAmount = (long)Math.Round(Math.Min(sv - policyDetail.Premium, allowAmount), 0);
                allowAmount = Math.Max(0, allowAmount);
                // A positive requested amount caps the result. A request of 30000 against 45000
                // allowed returns 30000, and a zero request returns the full allowance.
                if (amount > decimal.Zero)
                {
                    allowAmount = Math.Min((long)amount, allowAmount);
                }
            }
            return allowAmount;
        }

        /// <summary>
        /// Four funds are offered, each starting at NAV 10, with growth of 4, 6, 8 and 10. Balanced
        /// is the default.
        /// </summary>
        public virtual System.Collections.Generic.IList<FundApplicable> FundsApplicable()
        {
            return new System.Collections.Generic.List<FundApplicable>
			{
				new FundApplicable
				{ FundType = FundType.Bond, 
					Default = false, 
					Nav = new decimal(10), 
					Growth = new decimal(4)
				},
				new FundApplicable
				{ 
					FundType = FundType.Secured, 
					Default = false, 
					Nav = new decimal(10), 
					Growth = new decimal(6)
				},
				new FundApplicable
				{ 
					FundType = FundType.Balanced, 
					Default = true, 
					Nav = new decimal(10), 
					Growth = new decimal(8)
				},
				new FundApplicable
				{ 
					FundType = FundType.Growth, 
					Default = false, 
					Nav = new decimal(10), 
					Growth = new decimal(10)
				}
			};
        }

        /// <summary>
        /// Looks up the age reached at the most recent policy anniversary (Doc plus completed
        /// years). Ages outside 2 to 84 fall to the default case, where the rate stays 0 and no
        /// mortality is charged.
        /// </summary>
        private decimal MortalityRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rate;
            rate = default(decimal);
            DateTime basedate = policyDetail.Doc.AddYears(policyDetail.YearsCompleted(calculationOn));
            switch (Age(policyDetail, basedate))
            {
                case 2:
                    // Each entry is a decimal with the given scale: 367 at scale 2 is 3.67, and 12
                    // at scale 1 is 1.2.
                    rate = new decimal(367, 0, 0, false, 2);
                    break;
                case 3:
                    rate = new decimal(276, 0, 0, false, 2);
                    break;
                case 4:
                    rate = new decimal(209, 0, 0, false, 2);
                    break;
                case 5:
                    rate = new decimal(158, 0, 0, false, 2);
                    break;
                case 6:
                    rate = new decimal(121, 0, 0, false, 2);
                    break;
                case 7:
                    rate = new decimal(93, 0, 0, false, 2);
                    break;
                case 8:
                    rate = new decimal(74, 0, 0, false, 2);
                    break;
                case 9:
                    rate = new decimal(61, 0, 0, false, 2);
                    break;
                case 10:
                    rate = new decimal(55, 0, 0, false, 2);
                    break;
                case 11:
                    rate = new decimal(54, 0, 0, false, 2);
                    break;
                case 12:
                    rate = new decimal(56, 0, 0, false, 2);
                    break;
                case 13:
                    rate = new decimal(61, 0, 0, false, 2);
                    break;
                case 14:
                    rate = new decimal(69, 0, 0, false, 2);
                    break;
                case 15:
                    rate = new decimal(77, 0, 0, false, 2);
                    break;
                case 16:
                    rate = new decimal(85, 0, 0, false, 2);
                    break;
                case 17:
                    rate = new decimal(93, 0, 0, false, 2);
                    break;
                case 18:
                    rate = decimal.One;
                    break;
                case 19:
                    rate = new decimal(106, 0, 0, false, 2);
                    break;
                case 20:
                    rate = new decimal(111, 0, 0, false, 2);
                    break;
                case 21:
                    rate = new decimal(115, 0, 0, false, 2);
                    break;
                case 22:
                    rate = new decimal(118, 0, 0, false, 2);
                    break;
                case 23:
                    rate = new decimal(12, 0, 0, false, 1);
                    break;
                case 24:
                    rate = new decimal(122, 0, 0, false, 2);
                    break;
                case 25:
                    rate = new decimal(123, 0, 0, false, 2);
                    break;
                case 26:
                    rate = new decimal(124, 0, 0, false, 2);
                    break;
                case 27:
                    rate = new decimal(125, 0, 0, false, 2);
                    break;
                case 28:
                    rate = new decimal(127, 0, 0, false, 2);
                    break;
                case 29:
                    rate = new decimal(129, 0, 0, false, 2);
                    break;
                case 30:
                    rate = new decimal(132, 0, 0, false, 2);
                    break;
                case 31:
                    rate = new decimal(135, 0, 0, false, 2);
                    break;
                case 32:
                    rate = new decimal(140, 0, 0, false, 2);
                    break;
                case 33:
                    rate = new decimal(145, 0, 0, false, 2);
                    break;
                case 34:
                    rate = new decimal(152, 0, 0, false, 2);
                    break;
                case 35:
                    rate = new decimal(160, 0, 0, false, 2);
                    break;
                case 36:
                    rate = new decimal(170, 0, 0, false, 2);
                    break;
                case 37:
                    rate = new decimal(181, 0, 0, false, 2);
                    break;
                case 38:
                    rate = new decimal(194, 0, 0, false, 2);
                    break;
                case 39:
                    rate = new decimal(208, 0, 0, false, 2);
                    break;
                case 40:
                    rate = new decimal(225, 0, 0, false, 2);
                    break;
                case 41:
                    rate = new decimal(245, 0, 0, false, 2);
                    break;
                case 42:
                    rate = new decimal(268, 0, 0, false, 2);
                    break;
                case 43:
                    rate = new decimal(294, 0, 0, false, 2);
                    break;
                case 44:
                    rate = new decimal(324, 0, 0, false, 2);
                    break;
                case 45:
                    rate = new decimal(359, 0, 0, false, 2);
                    break;
                case 46:
                    rate = new decimal(40, 0, 0, false, 1);
                    break;
                case 47:
                    rate = new decimal(446, 0, 0, false, 2);
                    break;
                case 48:
                    rate = new decimal(498, 0, 0, false, 2);
                    break;
                case 49:
                    rate = new decimal(555, 0, 0, false, 2);
                    break;
                case 50:
                    rate = new decimal(618, 0, 0, false, 2);
                    break;
                case 51:
                    rate = new decimal(685, 0, 0, false, 2);
                    break;
                case 52:
                    rate = new decimal(756, 0, 0, false, 2);
                    break;
                case 53:
                    rate = new decimal(83, 0, 0, false, 1);
                    break;
                case 54:
                    rate = new decimal(907, 0, 0, false, 2);
                    break;
                case 55:
                    rate = new decimal(986, 0, 0, false, 2);
                    break;
                case 56:
                    rate = new decimal(1068, 0, 0, false, 2);
                    break;
                case 57:
                    rate = new decimal(1153, 0, 0, false, 2);
                    break;
                case 58:
                    rate = new decimal(1243, 0, 0, false, 2);
                    break;
                case 59:
                    rate = new decimal(1339, 0, 0, false, 2);
                    break;
                case 60:
                    rate = new decimal(1442, 0, 0, false, 2);
                    break;
                case 61:
                    rate = new decimal(1554, 0, 0, false, 2);
                    break;
                case 62:
                    rate = new decimal(1677, 0, 0, false, 2);
                    break;
                case 63:
                    rate = new decimal(1812, 0, 0, false, 2);
                    break;
                case 64:
                    rate = new decimal(1961, 0, 0, false, 2);
                    break;
                case 65:
                    rate = new decimal(2126, 0, 0, false, 2);
                    break;
                case 66:
                    rate = new decimal(2308, 0, 0, false, 2);
                    break;
                case 67:
                    rate = new decimal(2508, 0, 0, false, 2);
                    break;
                case 68:
                    rate = new decimal(2727, 0, 0, false, 2);
                    break;
                case 69:
                    rate = new decimal(2968, 0, 0, false, 2);
                    break;
                case 70:
                    rate = new decimal(3232, 0, 0, false, 2);
                    break;
                case 71:
                    rate = new decimal(3520, 0, 0, false, 2);
                    break;
                case 72:
                    rate = new decimal(3834, 0, 0, false, 2);
                    break;
                case 73:
                    rate = new decimal(4177, 0, 0, false, 2);
                    break;
                case 74:
                    rate = new decimal(4549, 0, 0, false, 2);
                    break;
                case 75:
                    rate = new decimal(4955, 0, 0, false, 2);
                    break;
                case 76:
                    rate = new decimal(5395, 0, 0, false, 2);
                    break;
                case 77:
                    rate = new decimal(5874, 0, 0, false, 2);
                    break;
                case 78:
                    rate = new decimal(6394, 0, 0, false, 2);
                    break;
                case 79:
                    rate = new decimal(6958, 0, 0, false, 2);
                    break;
                case 80:
                    rate = new decimal(7570, 0, 0, false, 2);
                    break;
                case 81:
                    rate = new decimal(8234, 0, 0, false, 2);
                    break;
                case 82:
                    rate = new decimal(8954, 0, 0, false, 2);
                    break;
                case 83:
                    rate = new decimal(9734, 0, 0, false, 2);
                    break;
                case 84:
                    rate = new decimal(10581, 0, 0, false, 2);
                    break;
                default:
                    break;
            }
            return rate;
        }

        public override System.Collections.Generic.IList<string> PresentationRemark(PolicyDetail policyDetail)
        {
            // The NAV is printed to 3 decimals and the return to 2, using the invariant culture so
            // the decimal separator is always a point.
            return new System.Collections.Generic.List<string> { string.Format("Under Plan 849, Fund Type : {0}, Assumed Nav : {1}, Annual Growth : {2}% p.a.",
				policyDetail.FundType.ToString(), policyDetail.Nav.ToString("F3", CultureInfo.InvariantCulture), policyDetail.AnnualReturn.ToString("F2", CultureInfo.InvariantCulture)) };
        }

        public override System.Collections.Generic.IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Early-death cash flows come from the general helper, as do disability flows below.
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override System.Collections.Generic.IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Returns a share of the annual premium only when calculationOn falls exactly on a policy
        /// anniversary: 3% at the 6th, 4% at the 10th, 5% at the 15th, 6% at the 20th, and 7% at
        /// the 25th. Example: an annual premium of 100000 on the 10th anniversary gives 4000. Every
        /// other date gives 0.
        /// </summary>
        private long YearlyGa(PolicyDetail policyDetail, DateTime calculationOn)
        {
            DateTime calcDate = calculationOn;
            int age = TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, calcDate);
            // The loop only tests whether calculationOn equals Doc plus i years for some i up to
            // the completed age. Dates between anniversaries never match.
            for (int i = 0; i <= age; i++)
            {
                if (calculationOn == policyDetail.Doc.AddYears(i))
                {
                    switch (i)
                    {
                        case 6:
                            return (long)Math.Round(TalsaRo.Core.Helpers.Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * new decimal(3, 0, 0, false, 2));
                        case 10:
                            return (long)Math.Round(TalsaRo.Core.Helpers.Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * new decimal(4, 0, 0, false, 2));
                        case 15:
                            return (long)Math.Round(TalsaRo.Core.Helpers.Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * new decimal(5, 0, 0, false, 2));
                        case 20:
                            return (long)Math.Round(TalsaRo.Core.Helpers.Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * new decimal(6, 0, 0, false, 2));
                        case 25:
                            return (long)Math.Round(TalsaRo.Core.Helpers.Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * new decimal(7, 0, 0, false, 2));
                        default:
                            break;
                    }
                }
            }
            return 0;
        }

        private decimal AllocationRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The allocation rate is fixed at 0.967 for every date, meaning 3.3% of each premium
            // is charged.
            return new decimal(967, 0, 0, false, 3);
        }

        /// <summary>
        /// Replays the fund from Doc to calculationOn, one row per month plus extra rows for
        /// withdrawals dated between months. The fund is carried as a unit count (fundValue), and
        /// each row's money figures are units times that date's NAV.
        /// </summary>
        private System.Collections.Generic.List<UnitLinkCalculationRecord> Charges(PolicyDetail policyDetail, DateTime calculationOn)
        {
            System.Collections.Generic.List<UnitLinkCalculationRecord> charges = new System.Collections.Generic.List<UnitLinkCalculationRecord>();
            // The loop runs from month 0 (Doc) to this count inclusive, so even a same-day
            // calculation yields one row.
            int monthsToCover = TalsaRo.Core.Helpers.Helper.AgeInMonths(false, policyDetail.Doc, calculationOn);
            // A copy is used so that Fup can be stepped forward during the replay without changing
            // the caller's policy.
            PolicyDetail pdc = policyDetail.Copy(false);
            byte monthsInMode = TalsaRo.Core.Helpers.Helper.MonthsInMode(policyDetail.Mode);
            decimal fundValue;
            fundValue = default(decimal);
            // Marks the last date a withdrawal was applied, so the between-months loop never takes
            // the same withdrawal twice.
            DateTime lastFundValueUpdationDate = policyDetail.Doc;

            pdc.Fup = policyDetail.Doc;
            for (int i = 0; i <= monthsToCover; i++)
            {
                UnitLinkCalculationRecord row = new UnitLinkCalculationRecord();
                DateTime date = pdc.Doc.AddMonths(i);
                decimal nav = TalsaRo.Core.Helpers.Helper.FutureNAV(pdc.Doc, pdc.Nav, pdc.AnnualReturn, date);
                row.Date = date;
                row.Nav = nav;
                // Opening value is the units brought forward, priced at this month's NAV and
                // rounded.
                row.OpeningFundValue = Math.Round(fundValue * nav, 0);
                // A withdrawal after the last update and before this month's date gets its own
                // row. Both the cash-out and the taxed charge are removed as units at the
                // withdrawal-date NAV. Example: with NAV 12.5, a 20000 cash-out and a 118 charge
                // remove 1600 + 9.44 units.
                foreach (TopupWithdrawal withd in pdc.TopupWithdrawals)
                {
                    if (withd.Date > lastFundValueUpdationDate && withd.Date < date && withd.CashOut > 0)
                    {
                        decimal wchg = WithdrawalCharge(pdc, withd.Date, false);
                        decimal wcht = WithdrawalCharge(pdc, withd.Date, true);
                        decimal wnav = TalsaRo.Core.Helpers.Helper.FutureNAV(pdc.Doc, pdc.Nav, pdc.AnnualReturn, withd.Date);
                        var ch = new UnitLinkCalculationRecord();
                        ch.Date = withd.Date;
                        ch.Nav = wnav;
                        ch.OpeningFundValue = Math.Round(fundValue * wnav, 0);
                        ch.Withdrawal = withd.CashOut;
                        ch.WithdrawalCharge = wchg;
                        ch.Gst = ch.Gst + (wcht - wchg);
                        fundValue = fundValue - withd.CashOut / wnav - wcht / wnav;
                        ch.ClosingFundValue = fundValue * wnav;
                        lastFundValueUpdationDate = withd.Date;
                        charges.Add(ch);
                        // Once units run out, further withdrawals are not applied. The month row
                        // is still built and the outer loop then stops.
                        if (fundValue <= decimal.Zero)
                        {
                            break;
                        }
                    }
                }
                // Withdrawals dated exactly on a month date are recorded on that month's row. The
                // cash-out and the charge are both taken from units here at the month's NAV.
                foreach (TopupWithdrawal withd in pdc.TopupWithdrawals)
                {
                    if (withd.Date == date)
                    {
                        if (withd.CashOut > 0)
                        {
                            row.Withdrawal = withd.CashOut;
                        }
                        if (withd.CashOut > 0)
                        {
                            row.Withdrawal = withd.CashOut;
                            row.WithdrawalCharge = WithdrawalCharge(policyDetail, date, false);
                            decimal ch = WithdrawalCharge(policyDetail, date, true);
                            row.Gst = ch - WithdrawalCharge(policyDetail, date, false);
                            fundValue = fundValue - withd.CashOut / nav - ch / nav;
                            lastFundValueUpdationDate = date;
                        }
                    }
                }
                // The premium is credited only on a month equal to the copy's Fup (starting at
                // Doc) and before MaxFupPossible. Fup moves forward by the mode's months only
                // while the date is earlier than the caller's Fup, so credits stop once the
                // caller's Fup is reached.
                if (date == pdc.Fup && date < pdc.MaxFupPossible)
                {
                    if (date < policyDetail.Fup)
                    {
                        date = pdc.Fup;
                        pdc.Fup = date.AddMonths(monthsInMode);
                    }
                    row.Premium = pdc.Premium;
                }
                // Amounts from YearlyGa are added as units at the month's NAV. They occur only on
                // rows that fall exactly on a qualifying anniversary.
                long ga = YearlyGa(policyDetail, date);
                if (ga > 0)
                {
                    row.Ga = ga;
                    fundValue += ga / nav;
                }
                // The premium is allocated net of its allocation charge and the tax on that
                // charge. Example: 100000 at NAV 10 with no tax buys 96700 / 10 = 9670 units.
                if (row.Premium + row.Topup > decimal.Zero)
                {
                    decimal rateOfAllocation = AllocationRate(policyDetail, date);
                    decimal totalForAllocation = row.Premium + row.Topup;
                    decimal allocationCharge = totalForAllocation * (decimal.One - rateOfAllocation);
                    decimal allocationChargeGst = allocationCharge * ServiceTaxRate(policyDetail, date, date);
                    fundValue = fundValue + (totalForAllocation - allocationCharge - allocationChargeGst) / nav;
                    row.AllocationRate = rateOfAllocation;
                    row.AllocationCharge = allocationCharge;
                    row.Gst = row.Gst + allocationChargeGst;
                }
                // Fund value in money after this month's credits; the charges below are measured
                // against it.
                decimal ofv = fundValue * nav;
                // No Fmc, rider, admin or mortality charges are taken on or after maturity.
                if (date < policyDetail.MaturityDate)
                {
                    decimal ac = AdminCharge(policyDetail, date, false);
                    row.AdminCharge = ac;
                    decimal rc = RiderCharge(policyDetail, date, false);
                    row.RiderCharges = new System.Collections.Generic.List<UnitLinkCalculationRiderRecord>
                    {
                        new UnitLinkCalculationRiderRecord
                        {
                            RiderId = Constants.AccidentRiderId,
                            Charge = rc
                        }
                    };
                    decimal fmc = Fmc(policyDetail, date, ofv, false);
                    row.FmcCharge = fmc;
                    // Tax on Fmc, rider and admin charges together; the mortality tax is handled
                    // separately below.
                    decimal stt = (fmc + ac + rc) * ServiceTaxRate(policyDetail, date, calculationOn);
                    row.Gst = row.Gst + stt;
                    // Charges are taken out before mortality, so mortality is charged on the fund
                    // that remains.
                    ofv = ofv - fmc - rc - ac - stt;
                    // Mortality is computed twice: the taxed figure is deducted, the untaxed one
                    // is recorded, and the difference goes to Gst.
                    decimal mct = MortalityCharge(policyDetail, date, ofv, true);
                    decimal mc = MortalityCharge(policyDetail, date, ofv, false);
                    row.MortalityCharge = mc;
                    row.Gst = row.Gst + (mct - mc);
                    // All of this month's deductions leave the fund as units at the month's NAV.
                    fundValue -= (fmc + ac + rc + mct + stt) / nav;
                }
                row.ClosingFundValue = fundValue * nav;
                charges.Add(row);
                // The replay stops after the first month with no units left, or the first month
                // Status reports Surrendered on the copy.
                if ((fundValue <= decimal.Zero || Status(pdc, date) == PolicyStatus.Surrendered))
                {
                    break;
                }
            }
            return charges;
        }

        /// <summary>
        /// Sums positive cash-outs dated strictly after two years before calculationOn and strictly
        /// before calculationOn. A withdrawal exactly two years back, or on calculationOn itself,
        /// is not counted.
        /// </summary>
        private long WithdrawalsWithin2Years(PolicyDetail policyDetail, DateTime calculationOn)
        {
            DateTime twoYearsStop = calculationOn.AddYears(-2);
            long withdrawals = 0;
            foreach (TopupWithdrawal withd in policyDetail.TopupWithdrawals)
            {
                if (withd.Date > twoYearsStop && withd.Date < calculationOn && withd.CashOut > 0)
                {
                    withdrawals += withd.CashOut;
                }
            }
            return withdrawals;
        }

        public override long GaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // Uses the same exact-anniversary rule, so includeFractionYear has no effect and any
            // non-anniversary date gives 0.
            return YearlyGa(policyDetail, calculationOn);
        }

        /// <summary>
        /// The option names state the multiples that Premium2Sa applies: 1.25 and 10.
        /// </summary>
        public System.Collections.Generic.IList<SurvivalBenefitOptionRecord> SurvivalBenefitOptions(PolicyDetail policyDetail)
        {
            return new System.Collections.Generic.List<SurvivalBenefitOptionRecord>
			{
				new SurvivalBenefitOptionRecord
				{
					Id = SurvivalBenefitOption.Option1,
					Name = "Option 1 - 1.25 Times"
				},
				new SurvivalBenefitOptionRecord
				{
					Id = SurvivalBenefitOption.Option2,
					Name = "Option 2 - 10 Times"
				}
			};
        }

        public SurvivalBenefitOption DefaultSurvivalBenefitOption(PolicyDetail policyDetail)
        {
            // Option1 is the default; it also has the longer age-independent maximum term.
            return SurvivalBenefitOption.Option1;
        }

        public string SurvivalBenefitOptionName(SurvivalBenefitOption id)
        {
            // Labels match SurvivalBenefitOptions; any value other than the two options gets the
            // fallback text.
            if (id == SurvivalBenefitOption.Option1)
            {
                return "Option 1 - 1.25 Times";
            }
            else if (id == SurvivalBenefitOption.Option2)
            {
                return "Option 2 - 10 Times";
            }
            else
            {
                return "Not Applicable";
            }
        }

        /// <summary>
        /// Builds a rate table for one age and option. It uses a throwaway policy dated today, with
        /// the holder born exactly age years ago, and produces one row for every term Term allows
        /// and every ppt (always 1). Example: age 30 on Option2 gives 11 rows, terms 10 to 20, each
        /// at rate 100.
        /// </summary>
        public System.Collections.Generic.IList<BasicPremium> BasicPremium(int age, SurvivalBenefitOption option, Gender gender)
        {
            System.Collections.Generic.List<BasicPremium> result = new System.Collections.Generic.List<BasicPremium>();
            PolicyDetail policyDetail = new PolicyDetail { Plan = this, Doc = DateTime.Today, Holder = new Member { Name = "Holder", Dob = DateTime.Today.AddYears(-age), Gender = gender }, SurvivalBenefitOption = option };
            System.Collections.Generic.IList<int> terms = Term(policyDetail);
            foreach (int term in terms)
            {
                System.Collections.Generic.IList<int> ppts = Ppt(age, term, 0, option);
                foreach (int ppt in ppts)
                {
                    policyDetail.Term = term;
                    policyDetail.Ppt = ppt;
                    // Because Doc is today, PremiumRate counts no elapsed years and returns
                    // BasicPremium's 800 or 100.
                    result.Add(new BasicPremium { PlanId = this.Id, Term = term, Ppt = ppt, Age = age, Rate = PremiumRate(policyDetail, DateTime.Today) });
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the sum assured at 1.25 times the premium for Option1 and 10 times for Option2,
        /// rounded to whole. A premium of 200000 gives 250000 or 2000000. Any other option gives 0,
        /// and the premium is always returned unchanged.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                return (long)Math.Round(premium * new decimal(125, 0, 0, false, 2), 0);
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                newPremium = premium;
                return (long)Math.Round(premium * new decimal(10), 0);
            }
            return 0;
        }
    }
}
