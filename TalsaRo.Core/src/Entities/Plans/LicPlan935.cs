/*
 * Models a unit-linked endowment plan with id 935 on top of LicPlanNew: fixed eligibility limits,
 * modes, riders and required fields, plus a month-by-month unit account that drives surrender,
 * paid-up, withdrawal and risk-cover values. UnitsAsOnDate replays each month from Doc. It buys
 * units with each due premium net of AllocationCharge, cancels units for MonthlyCharge
 * (AdminCharge, Fmc, RiderCharge, service tax and MortalityCharge), and cancels units for
 * cash-outs. SurrenderValue and RiskCoverCalculation multiply those units by the projected NAV on
 * the same date, and PaidupValue and MaxWithdrawalAllowed build on SurrenderValue.
 * CompulsorySurrender, built on RevivalValidUpto, turns the monthly charges to zero once a lapse
 * runs past the revival window.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using Math = System.Math;
using Bm = TalsaRo.Core.Mode;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Bonus, FAB, surrender-table, GSV and loan hooks are overridden with empty strings, zeros or
    /// false, so the values this class reports come from its own unit account.
    /// </summary>
    public class LicPlan935 : LicPlanNew, IUnitLink, IEndowment
    {

        /// <summary>
        /// Created on first read of Validator and reused for the life of this instance.
        /// </summary>
        private Entities.Rules.EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        /// <summary>
        /// Passes every service straight to the base class; this plan keeps no state of its own
        /// beyond the lazily built validator.
        /// </summary>
        public LicPlan935(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            
        }

        public override int Id => 935;
        public override string No => "935";
        public override string Name => "New Endowment Plus";
        public override DateTime StartDate => new DateTime(2020, 2, 1);
        public override int MinEntryAge => 0;
        public override int MaxEntryAge => 50;
        /// <summary>
        /// Together with MaxTerm of 20 and MaturityAge of 60, this bounds the terms that Ppt will
        /// accept.
        /// </summary>
        public override int MinTerm()
        {
            return 10;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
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
            return 60;
        }

        /// <summary>
        /// These table names, SurrenderTable, GsvType and GsvBonusType are empty or zero, because
        /// surrender values here are computed from units, not looked up.
        /// </summary>
        protected override string BonusType => "";
        protected override string FabType => "";
        /// <summary>
        /// The premium rate type is the plan id itself, 935.
        /// </summary>
        public override int PremiumRateType => Id;
        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// Gives a single paying term equal to the policy term, so premiums are paid throughout.
        /// For example, age 45 with term 15 gives [15], but age 45 with term 20 reaches 65 &gt; 60
        /// and gives an empty list. The MaxTerm limit is not checked here.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var p = new List<int>();
	        if (MinTerm() <= term && (age + term <= MaturityAge()))
            {
                p.Add(term);
            }
            return p;
        }

        /// <summary>
        /// The same four modes are offered whatever ppt is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>{Bm.Yly, Bm.Hly, Bm.Qly, Bm.MlyECS};
        }

        /// <summary>
        /// The full rate is applied inside the fund to each charge called with includeServiceTax.
        /// ServiceTax below returns 0, so no tax is added on top of the premium itself.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        public override decimal ServiceTax(decimal premium, PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return 0;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// Monthly-type modes (MlyECS, SSS, Mly) need a sum assured in steps of 30000. All other
        /// modes use steps of 10000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            var multipleOf = 10000;
            if (policyDetail.Mode == Bm.MlyECS || policyDetail.Mode == Bm.SSS || policyDetail.Mode == Bm.Mly)
            {
                multipleOf = 30000;
            }
            return multipleOf;
        }

        protected override string SurrenderTable => "";
        protected override int GsvType => 0;
        protected override int GsvBonusType => 0;

        /// <summary>
        /// Loans are never allowed on this plan, and LoanFactor is therefore zero.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }
        
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// The accident rider is added automatically but is not inbuilt. RiderCharge later looks
        /// for this same rider id to deduct its cost from the fund.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
	        var riders = new List<RiderApplicable>
	        {
		        new RiderApplicable
		        {
			        Rider = RiderService.FindRiderById(Constants.AccidentRiderId),
			        AutoAdd = true,
			        Inbuilt = false
		        }
	        };
	        return riders;
        }

        /// <summary>
        /// Built on first access and cached in _validator.
        /// </summary>
        public override Entities.Rules.EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan935Validator());

        /// <summary>
        /// The maturity breakup comes from the unit-link helper rather than from bonus tables.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
	        return Helpers.MaturityBreakup.UnitLink(this, policyDetail);
        }
        /// <summary>
        /// The premium is a required input, alongside the unit-link details. BasicPremium below
        /// does not derive it from the sum assured.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{Field = Field.Holder, Required = true},
                new RequiredFieldRecord{Field = Field.Term, Required = true},
                new RequiredFieldRecord{Field = Field.Mode, Required = true},
                new RequiredFieldRecord{Field = Field.Sa, Required = true},
                new RequiredFieldRecord{Field = Field.Premium, Required = true},
                new RequiredFieldRecord{Field = Field.UnitLink, Required = true}
            };
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
	        return Commission.RateEndowmentPlus(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
	        return Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Returns Doc unchanged, so no earlier commencement date is suggested.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
	        return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
	        return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Unit Linked Endowment Plan with option to select Term from 10 to 20 years.",
                "Partial withdrawal facility.",
                "Optional Accident benefit.",
                "Extent of cover of your choice.",
                "Choice of four investment funds.",
                "Free switch over from one fund to another (four times in a year).",
                "Premium payable in monthly (ECS), quarterly, half-yearly and yearly installments.",
                "Eligibility: Age 90 days-50 years."
            };
        }

        public override string HighlightsImage => "familystate.png";
        /// <summary>
        /// A flat 100 whatever the age, term or sum assured; the actual premium is taken from the
        /// required Premium field.
        /// </summary>
        protected override decimal BasicPremium(int age, int term, int accumulationTerm, int ppt, int year, long sa)
        {
            return 100;
        }

        /// <summary>
        /// Delegates to the base premium without riders, with its last argument set to true.
        /// </summary>
        public override decimal Premium(PolicyDetail policyDetail, DateTime calculationOn, decimal rate)
        {
            return PremiumWithoutRider(policyDetail, calculationOn, rate, true);
        }

        /// <summary>
        /// A zero premium argument means the premium is recomputed with a zero rate. The tax term
        /// is fixed at zero. Math.Round on a decimal rounds halves to even, so 100.5 becomes 100.
        /// </summary>
        public override decimal PremiumWithServiceTax(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn, decimal premium)
        {
            var p = premium;
            if (p == 0)
            {
                p = Premium(policyDetail, calculationOn, 0);
            }
            var serviceTax = 0;
            return Math.Round(p + serviceTax);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.NewEndowmentPlus935(policyDetail, calculationOn);
        }

        /// <summary>
        /// Ignores the caller's flags and always asks the base schedule to leave out extras and
        /// service tax.
        /// </summary>
        public override IList<PaymentRecord> PaymentSchedule(PolicyDetail policyDetail, bool withoutExtra = false, bool withoutServiceTax = false)
        {
            return base.PaymentSchedule(policyDetail, true, true);
        }

        /// <summary>
        /// Replays the unit account from Doc to calculationOn and returns the units held, never
        /// below zero. SurrenderValue and RiskCoverCalculation convert the result to money with the
        /// NAV for the same date.
        /// </summary>
        public virtual decimal UnitsAsOnDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The loop runs i = 0 through months inclusive, so the month at Doc itself is
            // processed and the last step is the month of calculationOn.
            var months = Helper.AgeInMonths(false, policyDetail.Doc, calculationOn);
            var policy = policyDetail.Copy(); //To avoid side-effect on passed policy, all amt field is changed
            var monthsInMode = Helper.MonthsInMode(policyDetail.Mode);
            var units = 0.0m;

            // Records the date of the last cash-out already deducted. Every month rescans the full
            // TopupWithdrawals list, and this filter keeps each withdrawal from being charged more
            // than once.
            var afterDatetime = policyDetail.Doc;
            // The copy's Fup restarts at Doc so the replay finds the first premium due on Doc and
            // then steps forward one mode interval at a time.
            policy.Fup = policyDetail.Doc;
            for (var i = 0; i <= months; i++)
            {
                var t = policy.Doc.AddMonths(i);

                var currentNav = Helper.FutureNAV(policy.Doc, policy.Nav, policy.AnnualReturn, t);
                // Units are bought only when t lands exactly on the copy's next due date, and only
                // before MaxFupPossible.
                if (t == policy.Fup && t < policy.MaxFupPossible) //Premium Charge
                {
                    var acCharge = AllocationCharge(policyDetail, t, true);
                    // The premium net of the allocation charge (tax included) buys units at this
                    // month's NAV. For example, a 20000 premium with a 1500 charge at NAV 10 buys
                    // 1850 units.
                    units = units + ((policy.Premium - acCharge) / currentNav);
                    // The copy's Fup stops advancing once it reaches the real policyDetail.Fup, so
                    // no premium due after that date is allocated.
                    if (t < policyDetail.Fup)
                    {
                        policy.Fup = policy.Doc.AddMonths(i + monthsInMode);
                    }
                }

                // Charges are computed on the fund value at this month's NAV and cancelled as
                // units at the same NAV.
                var fundValue = units * currentNav;
                var monthlyCharges = MonthlyCharge(policy, t, fundValue);
                units = units - (monthlyCharges / currentNav);


                // Processes each cash-out dated after the last one handled and on or before t. It
                // cancels the cash-out plus the flat withdrawal charge (with tax) in units. The
                // break here only leaves this inner loop; the check below ends the replay.
                foreach (var tw in policy.TopupWithdrawals)
                {
                    if (tw.Date > afterDatetime && tw.Date <= t)
                    {
                        if (tw.CashOut > 0)
                        {
                            afterDatetime = tw.Date;
                            var wCharge = WithdrawalCharge(policy, t, true);
                            units = units - tw.CashOut / currentNav - (wCharge / currentNav);
                            if (units <= 0)
                            {
                                break;
                            }
                        }
                    }
                }

                // Stops once the units are used up or Status reports the copy as surrendered at t,
                // so later months add no premiums and take no charges.
                if (units <= 0 || Status(policy, t) == PolicyStatus.Surrendered)
                {
                    break;
                }
            }
            return  Math.Max(0, units);
        }

        /// <summary>
        /// The rate depends on the policy year, taken from Helper.Age between Doc and
        /// calculationOn. Year 0 takes 7.5% of the premium, years 1 to 4 take 5%, and later years
        /// take 3%. For example, a 20000 premium in year 2 gives (1 - 0.95) × 20000 = 1000, plus
        /// tax when asked, then rounded half to even.
        /// </summary>
        public virtual decimal AllocationCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax = false)
        {
            var age = Helper.Age(false, policyDetail.Doc, calculationOn);
            var ac = 0.0m;
            if (age == 0)
            {
                ac = 0.925m;
            }
            else if (age >= 1 && age <= 4)
            {
                ac = 0.95m;
            }
            else
            {
                ac = 0.97m;
            }
            ac = (1 - ac) * policyDetail.Premium;
            if (includeServiceTax)
            {
                // Both date arguments of the tax rate are calculationOn.
                ac = ac + ac * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }
            return Math.Round(ac);
        }

        /// <summary>
        /// The monthly policy admin charge. It is zero before Doc, once CompulsorySurrender holds,
        /// and from Doc + Term on. AdminChargeFactor scales the percentage part for the payment
        /// mode.
        /// </summary>
        public virtual decimal AdminCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax = false)
        {
            var ac = 0.0m;
            if (calculationOn >= policyDetail.Doc && !CompulsorySurrender(policyDetail, calculationOn))
            {
                if (policyDetail.Doc.AddYears(policyDetail.Term) > calculationOn)
                {
                    var years = policyDetail.YearsCompleted(calculationOn);
                    if (policyDetail.YearsCompleted(calculationOn) == 0)
                    {
                        // For example, a yearly premium of 20000 gives 20000 × 0.35% × 1 = 70 in
                        // year 0, which is under the 100 cap, and min(70, 50) = 50 in year 1.
                        ac = Math.Min(100, (policyDetail.Premium * 0.35m / 100) * AdminChargeFactor(policyDetail.Mode));
                    }
                    else if (policyDetail.YearsCompleted(calculationOn) == 1)
                    {
                        ac = Math.Min(70, (policyDetail.Premium * 0.25m / 100) * AdminChargeFactor(policyDetail.Mode));
                    }
                    else if (policyDetail.YearsCompleted(calculationOn) >= 2 && policyDetail.YearsCompleted(calculationOn) <= 4)
                    {
                        // Years 2 to 4 escalate the year-1 figure by 3% a year: for year 2, 50 ×
                        // 1.03 = 51.5. Math.Pow works in double and is cast back to decimal.
                        ac = Math.Min(70, (policyDetail.Premium * 0.25m / 100) * AdminChargeFactor(policyDetail.Mode));
                        ac *= (decimal)(Math.Pow(1.03, years - 1));
                    }
                    else
                    {
                        // From year 5 on, the charge is a fixed 52.17 grown by 3% a year: year 5
                        // gives 52.17 and year 6 gives 53.7351.
                        ac = (decimal)Math.Pow(1.03, years - 5);
                        ac *= 52.17m;
                    }

                    if (includeServiceTax)
                    {
                        ac = ac + (ac * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
                    }
                }
            }
            return ac;
        }

        /// <summary>
        /// Multiplies the admin percentage for the mode: Yly 1, Hly 1.6, Qly 2.6, MlyECS 7. Any
        /// other mode, such as SSS or Mly, falls back to 1.
        /// </summary>
        private decimal AdminChargeFactor(Mode mode)
        {
            var factor = 1.0m;
            if (mode == Bm.Yly)
            {
                factor = 1;
            }
            else if (Bm.Hly == mode)
            {
                factor = 1.6m;
            }
            else if (Bm.Qly == mode)
            {
                factor = 2.6m;
            }
            else if (Bm.MlyECS == mode)
            {
                factor = 7;
            }

            return factor;
        }

        /// <summary>
        /// The revival limit is the earlier of Fup + 3 years and the maturity date, less one day.
        /// </summary>
        public virtual DateTime RevivalValidUpto(PolicyDetail policyDetial, DateTime calculationOn)
        {
            var vupto = policyDetial.Fup;
            vupto = new DateTime(Math.Min(policyDetial.Fup.AddYears(3).Ticks,
                        policyDetial.MaturityDate.Ticks))
                .AddDays(-1);
            return vupto;
        }

        /// <summary>
        /// True only for a policy in lapse (past Fup, before maturity) once the revival window has
        /// closed and at least five years have run since Doc. For example, with Fup at Doc + 2
        /// years, the window ends at Doc + 5 years - 1 day, so the flag turns on from Doc + 5
        /// years.
        /// </summary>
        public virtual bool CompulsorySurrender(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var suo = false;
            if (calculationOn > policyDetail.Fup && calculationOn < policyDetail.MaturityDate)
            {
                var validUp = RevivalValidUpto(policyDetail, calculationOn);
                if (calculationOn >= validUp)
                {
					if(calculationOn >= policyDetail.Doc.AddYears(5))
						suo = true;
                }
            }
            return suo;
        }

        /// <summary>
        /// A flat 100 for each withdrawal, plus tax at the full rate when asked.
        /// </summary>
        public virtual decimal WithdrawalCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax = false)
        {
            var charge = 100.0m;
            if (includeServiceTax)
            {
                charge = charge + charge * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }
            return charge;
        }

        /// <summary>
        /// Charges for one month in a fixed order. Admin, rider and fund management charges are
        /// taken first without tax, and tax is applied once to their sum. The fund is then reduced
        /// by all of these before MortalityCharge, because its sum at risk is Sa minus the
        /// remaining fund.
        /// </summary>
        public virtual decimal MonthlyCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue)
        {
            var mortalityCharge = 0.0m; var serviceTax = 0.0m; var fmc = 0.0m; var riderCharge = 0.0m; var ac = 0.0m;
            // Outside the Doc-to-maturity window, or after compulsory surrender, nothing is
            // deducted.
            if (policyDetail.MaturityDate <= calculationOn || policyDetail.Doc > calculationOn || CompulsorySurrender(policyDetail, calculationOn))
            {
                return 0;
            }
            ac = AdminCharge(policyDetail, calculationOn);
            riderCharge = RiderCharge(policyDetail, calculationOn);
            fmc = Fmc(policyDetail, calculationOn, fundValue);
            serviceTax = (fmc + ac + riderCharge) * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            fundValue = fundValue - fmc - riderCharge - ac - serviceTax;
            mortalityCharge = MortalityCharge(policyDetail, calculationOn, fundValue, true);
            return fmc + ac + riderCharge + mortalityCharge + serviceTax;
        }

        /// <summary>
        /// The fund management charge is 0.7% a year taken monthly: a fund of 100000 gives 100000 ×
        /// 0.007 / 12 ≈ 58.33. It is zero after compulsory surrender.
        /// </summary>
        public virtual decimal Fmc(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax = false)
        {
            var fmc = 0.0m;
            if (!CompulsorySurrender(policyDetail, calculationOn))
            {
                fmc = fundValue * 0.007m / 12;
            }

            if (includeServiceTax)
            {
                fmc = fmc + (fmc * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
            }
            return fmc;
        }

        /// <summary>
        /// Applies only when Sa &gt; 0, from RiskStartDate up to maturity. The sum at risk is Sa
        /// minus the fund, floored at zero. The rate is per 1000 a year, divided by 12.
        /// </summary>
        public virtual decimal MortalityCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax = false)
        {
            var mortalityCharge = 0.0m;
            if (policyDetail.Sa > 0 && calculationOn >= RiskStartDate(policyDetail) && calculationOn < policyDetail.MaturityDate)
            {
                var mortalityRate = MortalityRate(policyDetail, calculationOn);
                var netAmount = Math.Max(0, policyDetail.Sa - fundValue);
                // Cash-outs dated in the two years before calculationOn reduce the sum at risk
                // further, still floored at zero.
                foreach (var twd in policyDetail.TopupWithdrawals)
                {
                    if (twd.Date < calculationOn)
                    {
                        if (twd.Date.AddYears(2) > calculationOn)
                        {
                            netAmount = Math.Max(0, netAmount - twd.CashOut);
                        }
                    }
                }
                // For example, Sa 500000 and fund 100000 give 400000 at rate 1.00, so 400000 ×
                // 1.00 / 1000 / 12 ≈ 33.33 a month.
                mortalityCharge = ((netAmount * mortalityRate) / 1000) / 12;
                if (includeServiceTax)
                {
                    mortalityCharge = mortalityCharge +
                                      (mortalityCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
                }
            }
            return mortalityCharge;
        }

        /// <summary>
        /// For entry ages under 8, risk starts at the earlier of Doc + 2 years and Doc + (8 - age)
        /// years. Entry age 3 gives Doc + 2, and entry age 7 gives Doc + 1. From age 8 on, risk
        /// starts at Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = Age(policyDetail, policyDetail.Doc);
            if (age < 8)
            {
                return new DateTime(Math.Min(policyDetail.Doc.AddYears(2).Ticks, policyDetail.Doc.AddYears(8 - age).Ticks));
            }
            return policyDetail.Doc;
        }

        /// <summary>
        /// Only the first accident rider found counts. Its modal premium is annualised for the mode
        /// and spread over 12 months. With no such rider the charge is zero.
        /// </summary>
        public virtual decimal RiderCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax = false)
        {
            var riderCharge = 0.0m;
            foreach (var r in policyDetail.Riders)
            {
                if (r.Rider.Id == Constants.AccidentRiderId)
                {
                    riderCharge = r.Rider.Premium(policyDetail, r, calculationOn);
                    riderCharge = Helper.AnnualPremium(riderCharge, policyDetail.Mode);
                    riderCharge = riderCharge / 12;
                    if (includeServiceTax)
                    {
                        riderCharge = riderCharge +
                                      (riderCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
                    }
                    break;
                }
            }

            return riderCharge;
        }

        /// <summary>
        /// Surrender is allowed from five completed years until the maturity date, and not on or
        /// after it.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allowGsv = false;
            if (calculationOn < policyDetail.MaturityDate)
            {
                var years = policyDetail.YearsCompleted(calculationOn);
                if (years >= 5)
                {
                    allowGsv = true;
                }
            }
            
            return allowGsv;
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
	        return 5;
        }
        /// <summary>
        /// Guaranteed and special surrender values are zero. SurrenderValue below computes the
        /// value from units instead.
        /// </summary>
        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
	        return 0;
        }

        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
	        return 0;
        }

        /// <summary>
        /// The fund value is the projected NAV times the replayed units, rounded to a whole amount.
        /// It is zero whenever AllowGsv is false.
        /// </summary>
        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
	        var sv = 0L;

			if (AllowGsv(policyDetail, calculationOn))
			{
				var nav = Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
				var units = UnitsAsOnDate(policyDetail, calculationOn);

				sv = (long) Math.Round(nav * units);
			}

            return sv;
        }

        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var retSchedule = new List<PaymentRecord>();

            //Withdrawal Amount : Premature Withdrawal can be taken once in a policy year only. 
            //When backdate following the rule of only one withdrawal in a policy year becomes the issue, 
            //we use max date fup to calculation withdrawal schedule.
            var fup = policyDetail.Fup;
            // The caller's Fup is raised to MaxFupPossible so that SurvivalAmount sees a fully
            // paid policy. The finally block restores it even if a call throws.
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                foreach (var tw in policyDetail.TopupWithdrawals)
                {
                    // Cash-outs are listed in TopupWithdrawals order, followed by the maturity
                    // amount at MaturityDate.
                    if (tw.CashOut > 0) retSchedule.Add(new PaymentRecord { Date = tw.Date, Amount = tw.CashOut });
                }
                
                retSchedule.Add(new PaymentRecord{Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)});
            }
            finally
            {
                policyDetail.Fup = fup;
            }
            
            return retSchedule;
        }

        /// <summary>
        /// A surrendered policy has no cover. Otherwise the cover is the fund value, and once risk
        /// has started it is at least Sa. For example, Sa 500000 with a fund of 620000 gives
        /// 620000, and with a fund of 300000 it gives 500000.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = 0L;
            if (Status(policyDetail, calculationOn) == PolicyStatus.Surrendered)
            {
                riskCover = 0;
            }
            else
            {
                var nav = Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
                var units = UnitsAsOnDate(policyDetail, calculationOn);

                riskCover = (long)Math.Round(nav * units);
                if (RiskStartDate(policyDetail) <= calculationOn)
                {
                    riskCover = Math.Max(riskCover, policyDetail.Sa);
                }
                else
                {
                    riskCover = riskCover;
                }
            }
            return riskCover;
        }

        /// <summary>
        /// Before Doc the cover is zero; from Doc on it is the full RiskCoverCalculation result.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = 0L;

			if (calculationOn >= policyDetail.Doc)
            {
                riskCover = RiskCoverCalculation(policyDetail, calculationOn);
            }
            return riskCover;
        }

        /// <summary>
        /// No part of the maturity amount is reported as sum assured; the maturity passes through
        /// unchanged.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
	        newMaturity = maturity;
	        return 0;
        }

        /// <summary>
        /// Minimum premium for each allowed mode. Any other mode gets 0.
        /// </summary>
        public override decimal MinPremium(Mode mode, DateTime calculationOn)
        {
            if(mode == Bm.Yly) return 20000;
            if(mode == Bm.Hly) return 13000;
            if(mode == Bm.Qly) return 8000;
            if(mode == Bm.MlyECS) return 3000;

            return 0;
        }
        /// <summary>
        /// The paid-up value is the same unit-based value as surrender.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
	        return SurrenderValue(policyDetail, calculationOn);
        }

        /// <summary>
        /// Top-ups are never allowed.
        /// </summary>
        public virtual long MaxTopupAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            return 0;
        }
        
        /// <summary>
        /// A withdrawal is possible only after five completed years and at attained age 18 or more.
        /// The amount is the surrender value minus a portion that must stay in the fund.
        /// </summary>
        public virtual long MaxWithdrawalAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            long amt = 0L;
	        var years = policyDetail.YearsCompleted(calculationOn);
	        if (years >= 5)
	        {
                if (policyDetail.AgeOnDate(calculationOn) >= 18)
                {
                    var sv = SurrenderValue(policyDetail, calculationOn);
                    // With 5 to 9 years of premiums paid, the amount kept is the larger of half
                    // the surrender value and three annual premiums; otherwise it is the larger of
                    // a quarter and three annual premiums. For example, with sv 300000 and an
                    // annual premium of 20000, six years paid keeps 150000 and frees 150000, while
                    // twelve years paid keeps 75000 and frees 225000.
                    if (policyDetail.PremiumPaidInYears >= 5 && policyDetail.PremiumPaidInYears <= 9)
                    {
                        amt = (long)(sv - Math.Max(sv * 0.5m, Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 3));
                    }
                    else
                    {
                        amt = (long)(sv - Math.Max(sv * 0.25m, Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 3));
                    }
                    amt = Math.Max(0, amt);

                    // A positive requested amount caps the result. Zero returns the maximum.
                    if (amount > 0) //If 0 then Max is required.
                    {
                        amt = Math.Min((long)amount, amt);
                    }
                }
	        }
	        return amt;
        }

        /// <summary>
        /// Four funds all start at NAV 10 with assumed growth of 4, 6, 8 and 10; Balanced is the
        /// default.
        /// </summary>
        public virtual IList<FundApplicable> FundsApplicable()
        {
            return new List<FundApplicable>
            {
                new FundApplicable{ FundType = FundType.Bond, Default = false, Nav = 10.0m, Growth = 4},
                new FundApplicable{ FundType = FundType.Secured, Default = false, Nav = 10.0m, Growth = 6},
                new FundApplicable{ FundType = FundType.Balanced, Default = true, Nav = 10.0m, Growth = 8},
                new FundApplicable{ FundType = FundType.Growth, Default = false, Nav = 10.0m, Growth = 10}
            };
        }

        /// <summary>
        /// Keeps only the entry for the policy's own mode. The loop runs backwards so RemoveAt does
        /// not skip the element that shifts into the freed slot.
        /// </summary>
        public override IList<ModePremium> ModeWithPremium(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            var mp = base.ModeWithPremium(policyDetail, calculationOn, includeServiceTax);
            for (var i = mp.Count - 1; i >= 0; i--)
            {
                if (mp[i].Mode != policyDetail.Mode)
                {
                    mp.RemoveAt(i);
                }
            }
            return mp;
        }

        /// <summary>
        /// Looks up a rate per 1000 sum at risk for the age at the last completed policy
        /// anniversary. The table runs from age 2 to 59, and any other age leaves the rate at 0. An
        /// entry age of 0 starts risk at Doc + 2, at attained age 2, and maturity at 60 keeps
        /// attained ages at 59 or below.
        /// </summary>
        private decimal MortalityRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // 	The mortality rate against the attained age
            System.DateTime attained = policyDetail.Doc.AddYears(policyDetail.YearsCompleted(calculationOn));
            var mortalityRate = 0.0m;
            switch (Age(policyDetail, attained))
            {
                case 2:
                    mortalityRate = 3.67m;
                    break;
                case 3:
                    mortalityRate = 2.76m;
                    break;
                case 4:
                    mortalityRate = 2.09m;
                    break;
                case 5:
                    mortalityRate = 1.58m;
                    break;
                case 6:
                    mortalityRate = 1.21m;
                    break;
                case 7:
                    mortalityRate = 0.93m;
                    break;
                case 8:
                    mortalityRate = 0.74m;
                    break;
                case 9:
                    mortalityRate = 0.61m;
                    break;
                case 10:
                    mortalityRate = 0.55m;
                    break;
                case 11:
                    mortalityRate = 0.54m;
                    break;
                case 12:
                    mortalityRate = 0.56m;
                    break;
                case 13:
                    mortalityRate = 0.61m;
                    break;
                case 14:
                    mortalityRate = 0.69m;
                    break;
                case 15:
                    mortalityRate = 0.77m;
                    break;
                case 16:
                    mortalityRate = 0.85m;
                    break;
                case 17:
                    mortalityRate = 0.93m;
                    break;
                case 18:
                    mortalityRate = 1.0m;
                    break;
                case 19:
                    mortalityRate = 1.06m;
                    break;
                case 20:
                    mortalityRate = 1.11m;
                    break;
                case 21:
                    mortalityRate = 1.15m;
                    break;
                case 22:
                    mortalityRate = 1.18m;
                    break;
                case 23:
                    mortalityRate = 1.20m;
                    break;
                case 24:
                    mortalityRate = 1.22m;
                    break;
                case 25:
                    mortalityRate = 1.23m;
                    break;
                case 26:
                    mortalityRate = 1.24m;
                    break;
                case 27:
                    mortalityRate = 1.25m;
                    break;
                case 28:
                    mortalityRate = 1.27m;
                    break;
                case 29:
                    mortalityRate = 1.29m;
                    break;
                case 30:
                    mortalityRate = 1.32m;
                    break;
                case 31:
                    mortalityRate = 1.35m;
                    break;
                case 32:
                    mortalityRate = 1.40m;
                    break;
                case 33:
                    mortalityRate = 1.45m;
                    break;
                case 34:
                    mortalityRate = 1.52m;
                    break;
                case 35:
                    mortalityRate = 1.60m;
                    break;
                case 36:
                    mortalityRate = 1.70m;
                    break;
                case 37:
                    mortalityRate = 1.81m;
                    break;
                case 38:
                    mortalityRate = 1.94m;
                    break;
                case 39:
                    mortalityRate = 2.08m;
                    break;
                case 40:
                    mortalityRate = 2.25m;
                    break;
                case 41:
                    mortalityRate = 2.45m;
                    break;
                case 42:
                    mortalityRate = 2.68m;
                    break;
                case 43:
                    mortalityRate = 2.94m;
                    break;
                case 44:
                    mortalityRate = 3.24m;
                    break;
                case 45:
                    mortalityRate = 3.59m;
                    break;
                case 46:
                    mortalityRate = 4.00m;
                    break;
                case 47:
                    mortalityRate = 4.46m;
                    break;
                case 48:
                    mortalityRate = 4.98m;
                    break;
                case 49:
                    mortalityRate = 5.55m;
                    break;
                case 50:
                    mortalityRate = 6.18m;
                    break;
                case 51:
                    mortalityRate = 6.85m;
                    break;
                case 52:
                    mortalityRate = 7.56m;
                    break;
                case 53:
                    mortalityRate = 8.30m;
                    break;
                case 54:
                    mortalityRate = 9.07m;
                    break;
                case 55:
                    mortalityRate = 9.86m;
                    break;
                case 56:
                    mortalityRate = 10.68m;
                    break;
                case 57:
                    mortalityRate = 11.53m;
                    break;
                case 58:
                    mortalityRate = 12.43m;
                    break;
                case 59:
                    mortalityRate = 13.39m;
                    break;
            }
            return mortalityRate;
        }

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator whatever the locale, with the NAV
        /// to three places and growth to two.
        /// </summary>
        public override IList<string> PresentationRemark(PolicyDetail policyDetail)
        {
            return new List<string>
            {
                $"Under Plan 935, Fund Type : {policyDetail.FundType.ToString()}, Assumed Nav : {policyDetail.Nav.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)}, Annual Growth : {policyDetail.AnnualReturn.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}% p.a."
            };
        }
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail,
	        DateTime calculationOn)
        {
	        return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// The amount for each instalment is the same as the plain survival amount on that date.
        /// </summary>
        public override long SurvivalAmountAsPerInstallment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SurvivalAmount(policyDetail, calculationOn);
        }

        /// <summary>
        /// Expiry is Doc plus the term in years, worked out by Helper.AddYears.
        /// </summary>
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            return Helper.AddYears(policyDetail.Doc, policyDetail.Term);
        }
    }
}
