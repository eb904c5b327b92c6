/*
 * Defines one unit-linked endowment plan for the plan framework: the overrides fix its entry
 * limits, terms, modes, riders, commission and highlights, and the rest value the policy by
 * tracking units. UnitsAsOnDate replays the policy month by month from Doc. It buys units with
 * each premium net of AllocationCharge, takes MonthlyCharge (admin, rider, fund management,
 * mortality and tax) and takes partial withdrawals. SurrenderValue, RiskCoverCalculation,
 * SurvivalAmountAsPerInstallment and MaxWithdrawalAllowed then price those units at the NAV
 * projected for the date. CompulsorySurrender and RevivalValidUpto decide when charges stop, and
 * ReturnSchedule briefly changes the caller's Fup.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Besides the base plan behaviour, the class adds its own unit, charge and withdrawal methods.
    /// They are virtual, so a derived plan can replace single charge rules without rewriting the
    /// monthly replay.
    /// </summary>
    public class LicPlan835 : LicPlanNew, IUnitLink, IEndowment
    {
        #region Constructor

        /// <summary>
        /// All services go straight to the base class; this plan keeps no state of its own apart
        /// from the cached validator.
        /// </summary>
        public LicPlan835(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// PremiumRateType returns this value, so premium rate lookups in the base class are keyed
        /// by the plan id.
        /// </summary>
        public override int Id => 835;

        public override string No => "835";

        public override string Name => "New Endowment Plus";

        public override DateTime StartDate => new DateTime(2015, 8, 19);

        public override DateTime EndDate => new DateTime(2020, 1, 31);

        public override int MinEntryAge => 0;

        public override int MaxEntryAge => 50;

        /// <summary>
        /// The lower term bound is also enforced in Ppt, which offers no paying term below it.
        /// </summary>
        public override int MinTerm()
        {
            return 10;
        }

        /// <summary>
        /// The upper term bound does not depend on the policy; Ppt does not check it, so term
        /// limits above the entry-age rule are left to this method and the validator.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 200000;
        }

        /// <summary>
        /// int.MaxValue means there is no practical upper limit on the sum assured; only MinSa and
        /// SaMultipleOf restrict it.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Ppt uses this maturity age: entry age plus term may not exceed it.
        /// </summary>
        public override int MaturityAge()
        {
            return 60;
        }

        protected override string BonusType => "";

        protected override string FabType => "";

        public override int PremiumRateType => Id;

        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// The premium paying term always equals the term, so the list holds that one value or is
        /// empty. Example: age 45, term 15 gives 45 + 15 = 60 and returns [15]; term 20 gives 65
        /// and returns an empty list. accumulationTerm and survivalBenefitOption play no part.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var list = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                list.Add(term);
            }
            return list;
        }

        /// <summary>
        /// The same four modes are offered whatever the paying term.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS
            };
        }

        /// <summary>
        /// Full tax rate used by the charge methods (allocation, admin, fund management, mortality,
        /// rider, withdrawal). Tax in this plan is levied on charges taken from the fund, not on
        /// the premium.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        /// <summary>
        /// Premium itself carries no tax here, so callers asking for tax on a premium get 0; the
        /// tax is in the charges instead.
        /// </summary>
        public override decimal ServiceTax(decimal premium, PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// This plan gives no mode rebate and no sum assured rebate, so the base premium rules see
        /// zero discounts.
        /// </summary>
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// Sum assured must be a multiple of this amount, on top of the MinSa floor.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }

        #endregion Properties

        #region Private Declaration

        /// <summary>
        /// Holds the validator once Validator has first built it, so later reads reuse the same
        /// instance.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;

        private IList<string> _highlights;

        #endregion Private Declaration

        #region Protected & Internal Declarations

        /// <summary>
        /// Empty table name and zero GSV types stop any table-based surrender value; SurrenderValue
        /// below works from units instead.
        /// </summary>
        protected override string SurrenderTable => "";

        protected override int GsvType => 0;

        protected override int GsvBonusType => 0;

        /// <summary>
        /// No policy loan is offered, so the loan factor is never needed and stays 0.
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
        /// The only rider is the accident benefit rider, added automatically but not inbuilt.
        /// RiderCharge takes its cost from the fund each month.
        /// </summary>
        protected override IList<NavigationEntities.RiderApplicable> GetRiders()
        {
            return new List<NavigationEntities.RiderApplicable>
            {
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false,
                }
            };
        }

        /// <summary>
        /// Builds the plan's validator the first time it is read and returns that cached instance
        /// on later reads.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return _validator ?? (_validator = new LicPlan835Validator()); }
        }

        /// <summary>
        /// Maturity breakup uses the shared unit-linked helper rather than the bonus-based breakup
        /// of traditional plans.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.UnitLink(this, policyDetail);
        }

        #endregion Protected & Internal Declarations

        #region Required Fields for Sales Illustration

        /// <summary>
        /// Six inputs are marked required for an illustration, including the unit-link details
        /// (fund, NAV, return) that the unit methods read from PolicyDetail.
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
                    Field = Field.Mode,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Sa,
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

        #endregion Required Fields for Sales Illustration

        #region Commission Declaration

        /// <summary>
        /// Commission rates come from the shared Commission helpers.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.RateEndowmentPlus(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        #endregion Commission Declaration

        #region Back Dating Declaration

        /// <summary>
        /// No earlier date is suggested; the current date of commencement is returned unchanged.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        /// <summary>
        /// Months of back-dating are counted by the immediate-plan rule in the BackDating helper.
        /// </summary>
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        #endregion Back Dating Declaration

        #region Product Highlights

        /// <summary>
        /// Fixed marketing lines shown with the plan; they are not checked against the rules coded
        /// here.
        /// </summary>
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

        #endregion Product Highlights

        #region Basic Premium & Rebates Declaration

        /// <summary>
        /// The base rate is fixed and does not depend on age, term, year or sum assured; the actual
        /// premium comes from PolicyDetail.Premium in the unit methods.
        /// </summary>
        protected override decimal BasicPremium(int age, int term, int accumulationTerm, int ppt, int year, long sa)
        {
            return 100;
        }

        /// <summary>
        /// The incoming rate is passed through to the base PremiumWithoutRider along with a fixed
        /// true flag; no rider premium is added here.
        /// </summary>
        public override decimal Premium(PolicyDetail policyDetail, DateTime calculationOn, decimal rate)
        {
            return PremiumWithoutRider(policyDetail, calculationOn, rate, true);
        }

        /// <summary>
        /// When the caller passes 0, the premium is computed fresh through Premium. The result is
        /// rounded to a whole amount with Math.Round, which on decimal rounds midpoints to the
        /// nearest even number.
        /// </summary>
        public override decimal PremiumWithServiceTax(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn, decimal premium)
        {
            var premiumWithoutRider = premium;
            if (premiumWithoutRider == 0)
            {
                premiumWithoutRider = Premium(policyDetail, calculationOn, 0);
            }
            int riderServiceTax = 0;

            return Math.Round(premiumWithoutRider + riderServiceTax);
        }

        #endregion Basic Premium & Rebates Declaration

        #region Status

        /// <summary>
        /// Status comes from the unit-linked status helper. UnitsAsOnDate and RiskCoverCalculation
        /// stop or zero out once it reports Surrendered.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.UnitLink(policyDetail, calculationOn);
        }

        /// <summary>
        /// The caller's flags are ignored: the schedule is always built without extras and without
        /// service tax, which matches ServiceTax returning 0.
        /// </summary>
        public override IList<PaymentRecord> PaymentSchedule(PolicyDetail policyDetail, bool withoutExtra, bool withoutServiceTax)
        {
            return base.PaymentSchedule(policyDetail, true, true);
        }

        #endregion Status

        #region Declaration for UNIT & NAV

        /// <summary>
        /// Replays the policy one month at a time from Doc up to calculationOn and returns the
        /// units held then, never below zero. It works on a copy whose Fup starts at Doc and moves
        /// forward one mode period per premium credited, so the caller's policy is not touched.
        /// </summary>
        public virtual decimal UnitsAsOnDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Counts whole months from Doc to calculationOn; the loop runs for month 0 up to and
            // including that count.
            var totalMonthsOnDate = Helpers.Helper.AgeInMonths(false, policyDetail.Doc, calculationOn);
            var policyDetailCopy = policyDetail.Copy(false);
            // Months between premiums for the mode, such as 12 for yearly. It advances the
            // simulated Fup after each premium.
            var monthsInMode = Helpers.Helper.MonthsInMode(policyDetail.Mode);

            decimal isUnits = 0;
            // Marks the latest withdrawal already deducted. Starting at Doc means a withdrawal
            // dated on Doc itself is never deducted.
            var cashOutDate = policyDetail.Doc;
            policyDetailCopy.Fup = policyDetail.Doc;

            for (int i = 0; i <= totalMonthsOnDate; i++)
            {
                var dueDate = policyDetailCopy.Doc.AddMonths(i);
                // NAV for this month is projected from the policy's starting Nav and AnnualReturn
                // by the FutureNAV helper. Units are bought and sold at this price.
                var nav = Helpers.Helper.FutureNAV(policyDetailCopy.Doc, policyDetailCopy.Nav, policyDetailCopy.AnnualReturn, dueDate);

                // A premium is credited only when this month is the simulated due date and the
                // date is still before MaxFupPossible, so no premium is credited from that point
                // on.
                if (dueDate == policyDetailCopy.Fup && dueDate < policyDetailCopy.MaxFupPossible)
                {
                    // ADD PREMIUM AND REDUCE ALLOCATION CHARGE ON PAYMENT OF PREMIUM
                    decimal allocationCharge = AllocationCharge(policyDetail, dueDate, true);
                    // Units bought equal the premium net of charge divided by NAV. Example:
                    // premium 20000, first-year charge 1500 before tax, NAV 10 gives 1850 units.
                    isUnits += (policyDetailCopy.Premium - allocationCharge) / nav;
                    // Fup moves on only while this due date is before the real policy's Fup. The
                    // premium due on the real Fup is therefore never credited, and the replay
                    // stops buying units at the first unpaid premium.
                    if (dueDate < policyDetail.Fup)
                    {
                        policyDetailCopy.Fup = policyDetailCopy.Doc.AddMonths(i + monthsInMode);
                    }
                }

                // The month's charges are priced on the fund value after any premium just
                // credited, then turned back into units at the same NAV.
                var fundValue = isUnits * nav;
                // The copy is passed because its simulated Fup decides whether CompulsorySurrender
                // stops the charges for this month.
                var monthlyCharge = MonthlyCharge(policyDetailCopy, dueDate, fundValue);
                isUnits = isUnits - (monthlyCharge / nav);

                // REDUCE UNITS ON ACCOUNT OF WITHDRAWAL & WITHDRAWAL CHARGE
                foreach (var topupWithdrawal in policyDetailCopy.TopupWithdrawals)
                {
                    // Each withdrawal is taken once: it must be later than the last one deducted,
                    // on or before this month's date, and have a positive CashOut. Topups (zero
                    // CashOut) are not processed here.
                    if (topupWithdrawal.Date > cashOutDate
                        && topupWithdrawal.Date <= dueDate
                        && topupWithdrawal.CashOut > 0)
                    {
                        cashOutDate = topupWithdrawal.Date;
                        var withdrawalCharge = WithdrawalCharge(policyDetailCopy, dueDate, true);
                        // Both the cash taken and the withdrawal charge are removed as units at
                        // this month's NAV.
                        isUnits = isUnits - (topupWithdrawal.CashOut / nav) - (withdrawalCharge / nav);

                        if (isUnits <= 0)
                        {
                            // This leaves only the withdrawal loop; the check below then ends the
                            // month loop as well.
                            break;
                        }
                    }
                }

                // The replay stops once the fund is used up or the simulated policy is
                // surrendered, so later months take no further charges.
                if (isUnits <= 0 || Status(policyDetailCopy, dueDate) == PolicyStatus.Surrendered)
                {
                    break;
                }
            }

            // Clamped so that charges or withdrawals larger than the fund never produce negative
            // units.
            return Math.Max(0, isUnits);
        }

        #endregion Declaration for UNIT & NAV

        #region Charges

        /// <summary>
        /// Charge deducted from a premium before it buys units, set by the completed policy years
        /// at the charge date. Policy year 0 keeps 92.5% of the premium, years 1 to 4 keep 95% and
        /// later years keep 97%. Example: premium 20000 in year 0 gives (1 - 0.925) x 20000 = 1500
        /// before tax.
        /// </summary>
        public virtual decimal AllocationCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            var ageOnCalculationDate = Helpers.Helper.Age(false, policyDetail.Doc, calculationOn);

            decimal allocationCharge = 0;
            if (ageOnCalculationDate == 0)
            {
                allocationCharge = 0.925m;
            }
            else if (ageOnCalculationDate >= 1 && ageOnCalculationDate <= 4)
            {
                allocationCharge = 95m / 100;
            }
            else
            {
                allocationCharge = 97m / 100;
            }

            allocationCharge = (1M - allocationCharge) * policyDetail.Premium;
            if (includeServiceTax)
            {
                // Tax is added on the charge itself at the full rate for calculationOn.
                allocationCharge = allocationCharge + (allocationCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
            }
            // Rounded to a whole amount, with midpoints going to the nearest even number.
            return Math.Round(allocationCharge);
        }

        /// <summary>
        /// Monthly administration charge, 0 before Doc, after term end or under compulsory
        /// surrender. It is capped at 100 in year 0 and at 70 from year 1, and from year 2 grows by
        /// 3% a year. From year 5 it is a fixed 52.17 grown by 3% a year. Example: yearly premium
        /// 20000 in year 0 gives 20000 x 0.35 / 100 x 1 = 70.
        /// </summary>
        public virtual decimal AdminCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            decimal adminCharge = 0;
            if (calculationOn >= policyDetail.Doc && !CompulsorySurrender(policyDetail, calculationOn))
            {
                if (policyDetail.Doc.AddYears(policyDetail.Term) > calculationOn)
                {
                    var yearsCompleted = policyDetail.YearsCompleted(calculationOn);

                    if (policyDetail.YearsCompleted(calculationOn) == 0)
                    {
                        // Example for monthly ECS: premium 3000 x 0.35 / 100 x 7 = 73.5, below the
                        // cap of 100, so 73.5.
                        adminCharge = Math.Min(100, policyDetail.Premium * 0.35m / 100 * AdminChargeFactor(policyDetail.Mode));
                    }
                    else if (policyDetail.YearsCompleted(calculationOn) == 1)
                    {
                        adminCharge = Math.Min(70, policyDetail.Premium * 0.25m / 100 * AdminChargeFactor(policyDetail.Mode));
                    }
                    else if (policyDetail.YearsCompleted(calculationOn) >= 2 && policyDetail.YearsCompleted(calculationOn) <= 4)
                    {
                        adminCharge = Math.Min(70, policyDetail.Premium * 0.25m / 100 * AdminChargeFactor(policyDetail.Mode));
                        // The capped year-1 amount grows 3% for each year after the first.
                        // Example: a base of 50 at two completed years gives 50 x 1.03 = 51.5.
                        adminCharge = adminCharge * (decimal)Math.Pow(1.03, yearsCompleted - 1);
                    }
                    else
                    {
                        // From five completed years the charge no longer depends on the premium:
                        // at exactly five years it is 52.17, at six it is 52.17 x 1.03 = 53.74.
                        adminCharge = (decimal)Math.Pow(1.03, yearsCompleted - 5);
                        adminCharge = adminCharge * 52.17m;
                    }

                    if (includeServiceTax)
                    {
                        adminCharge = adminCharge + (adminCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
                    }
                }
            }
            return adminCharge;
        }

        /// <summary>
        /// Multiplier for the mode that turns the premium-based admin charge into a comparable
        /// amount. Any mode not listed keeps the factor 1.
        /// </summary>
        private decimal AdminChargeFactor(Core.Mode mode)
        {
            decimal adminChargeFactor = 1;

            if (mode == Core.Mode.Yly)
            {
                adminChargeFactor = 1.0m;
            }
            else if (Core.Mode.Hly == mode)
            {
                adminChargeFactor = 1.6m;
            }
            else if (Core.Mode.Qly == mode)
            {
                adminChargeFactor = 2.6m;
            }
            else if (Core.Mode.MlyECS == mode)
            {
                adminChargeFactor = 7.0m;
            }

            return adminChargeFactor;
        }

        /// <summary>
        /// Last date by which a lapsed policy can still be revived. Under five completed years it
        /// is 45 days after Fup for monthly ECS and 60 days otherwise. From five years it is the
        /// day before the earlier of Fup plus two years and the maturity date.
        /// </summary>
        public virtual DateTime RevivalValidUpto(PolicyDetail policyDetial, DateTime calculationOn)
        {
            DateTime revivalValidUpto = policyDetial.Fup;
            if (policyDetial.YearsCompleted(calculationOn) < 5)
            {
                if (policyDetial.Mode == Core.Mode.MlyECS)
                {
                    revivalValidUpto = policyDetial.Fup.AddDays(45);
                }
                else
                {
                    revivalValidUpto = policyDetial.Fup.AddDays(60);
                }
            }
            else
            {
                // Comparing Ticks picks the earlier date. Example: if Fup plus two years falls
                // after maturity, the limit becomes the day before maturity.
                revivalValidUpto = new DateTime(Math.Min(policyDetial.Fup.AddYears(2).Ticks, policyDetial.MaturityDate.Ticks));
                revivalValidUpto = revivalValidUpto.AddDays(-1);
            }
            return revivalValidUpto;
        }

        /// <summary>
        /// True only while premiums are overdue (after Fup), maturity has not come, and the revival
        /// limit has passed. It switches off admin, fund management and all monthly charges.
        /// </summary>
        public virtual bool CompulsorySurrender(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var compulsorySurrender = false;
            if (calculationOn > policyDetail.Fup && calculationOn < policyDetail.MaturityDate)
            {
                var revivalValidUpto = RevivalValidUpto(policyDetail, calculationOn);
                if (calculationOn >= revivalValidUpto)
                {
                    compulsorySurrender = true;
                }
            }

            return compulsorySurrender;
        }

        /// <summary>
        /// Flat charge of 100 per withdrawal, with tax on it when asked. UnitsAsOnDate deducts it
        /// in units together with the cash taken.
        /// </summary>
        public virtual decimal WithdrawalCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            var withdrawalChanrge = 100m;
            if (includeServiceTax)
            {
                withdrawalChanrge = withdrawalChanrge + (withdrawalChanrge * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
            }
            return withdrawalChanrge;
        }

        /// <summary>
        /// Total deducted from the fund for one month, in money; UnitsAsOnDate divides it by NAV.
        /// It is 0 on or after maturity, before Doc, or under compulsory surrender.
        /// </summary>
        public virtual decimal MonthlyCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue)
        {
            decimal monthlyCharge = 0;
            decimal fmc = 0, mortalityCharge = 0, riderPremium = 0, serviceTax = 0, adminCharge = 0;

            if (policyDetail.MaturityDate <= calculationOn || policyDetail.Doc > calculationOn || CompulsorySurrender(policyDetail, calculationOn))
            {
                return 0;
            }

            // Admin, rider and fund management charges are taken without their own tax, so tax can
            // be added once on their sum in the next step.
            adminCharge = AdminCharge(policyDetail, calculationOn, false);
            riderPremium = RiderCharge(policyDetail, calculationOn, false);
            fmc = Fmc(policyDetail, calculationOn, fundValue, false);
            serviceTax = (fmc + adminCharge + riderPremium) * ServiceTaxRate(policyDetail, calculationOn, calculationOn);

            // The mortality charge is worked out on the fund after the other charges and their
            // tax. A smaller fund means a larger sum at risk and a slightly higher mortality
            // charge.
            fundValue = fundValue - fmc - riderPremium - adminCharge - serviceTax;
            // Unlike the other charges, the mortality charge carries its own tax, so it is left
            // out of the serviceTax sum above.
            mortalityCharge = MortalityCharge(policyDetail, calculationOn, fundValue, true);
            monthlyCharge = fmc + adminCharge + riderPremium + mortalityCharge + serviceTax;

            return monthlyCharge;
        }

        /// <summary>
        /// Monthly fund management charge of 0.7% a year spread over twelve months. Example: fund
        /// 100000 gives 100000 x 0.7 / 1200 = 58.33. It is 0 under compulsory surrender.
        /// </summary>
        public virtual decimal Fmc(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax)
        {
            decimal fmc = 0;
            if (!CompulsorySurrender(policyDetail, calculationOn))
            {
                fmc = fundValue * 0.7m / 1200m;
            }

            if (includeServiceTax)
            {
                fmc = fmc + (fmc * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
            }
            return fmc;
        }

        /// <summary>
        /// Monthly cost of cover for the sum at risk, charged only from the risk start date and
        /// before maturity, and only when Sa is positive.
        /// </summary>
        public virtual decimal MortalityCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax)
        {
            decimal mortalityCharge = 0;

            if (policyDetail.Sa > 0 && calculationOn >= RiskStartDate(policyDetail) && calculationOn < policyDetail.MaturityDate)
            {
                decimal rate = MortalityRate(policyDetail, calculationOn);
                // Sum at risk is Sa less the fund value, never below zero. Once the fund exceeds
                // Sa, no mortality charge is made.
                var sa = Math.Max(0, policyDetail.Sa - fundValue);
                // Withdrawals made before this date and less than two years earlier reduce the sum
                // at risk further, again not below zero.
                foreach (var topupWithdrawal in policyDetail.TopupWithdrawals)
                {
                    if (topupWithdrawal.Date < calculationOn)
                    {
                        if (topupWithdrawal.Date.AddYears(2) > calculationOn)
                        {
                            sa = Math.Max(0, sa - topupWithdrawal.CashOut);
                        }
                    }
                }

                // The rate is per thousand of sum at risk per year, taken monthly. Example: sum at
                // risk 400000 at rate 1.0 gives 400000 x 1 / 1000 / 12 = 33.33.
                mortalityCharge = sa * rate / 1000 / 12;

                if (includeServiceTax)
                {
                    mortalityCharge = mortalityCharge + (mortalityCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
                }
            }
            return mortalityCharge;
        }

        /// <summary>
        /// Cover starts at Doc for an entry age of 8 or more. Below that it starts at the earlier
        /// of the second anniversary and the date the life reaches age 8. Example: entry age 7
        /// starts after one year; entry age 5 or 0 starts after two years.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var entryAge = Age(policyDetail, policyDetail.Doc);
            if (entryAge < 8)
            {
                // Policies for proposers with Next Birthday entry age below 08 for 10 Yearsterm will be
                // commenced on the 2nd Policy anniversary for proposers with Next Birthday entry age
                DateTime twoYearsAnniversaryDate = new DateTime(policyDetail.Doc.Ticks).AddYears(2);
                DateTime birthDayCompleteDate = new DateTime(policyDetail.Doc.Ticks).AddYears(8 - entryAge);
                return new DateTime(Math.Min(twoYearsAnniversaryDate.Ticks, birthDayCompleteDate.Ticks));
            }
            else
            {
                return policyDetail.Doc;
            }
        }

        /// <summary>
        /// Monthly cost of the accident benefit rider, turned from the mode premium into an annual
        /// amount and divided by 12. Only the first matching rider is charged; other riders add
        /// nothing, and no such rider gives 0.
        /// </summary>
        public virtual decimal RiderCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            var riderCharge = 0m;
            foreach (RiderDetail riderDetail in policyDetail.Riders)
            {
                if (riderDetail.Rider.Id == Constants.DabRiderId)
                {
                    riderCharge = riderDetail.Rider.Premium(policyDetail, riderDetail, calculationOn);
                    riderCharge = TalsaRo.Core.Helpers.Helper.AnnualPremium(riderCharge, policyDetail.Mode);
                    riderCharge = riderCharge / 12;
                    if (includeServiceTax)
                    {
                        riderCharge = riderCharge + (riderCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn));
                    }
                    break;
                }
            }

            return riderCharge;
        }

        #endregion Charges

        #region Benefits

        /// <summary>
        /// When benefits are paid in installments (Installment above 1), the units held at maturity
        /// are paid out in equal parts over Installment years. Any other case uses the base
        /// SurvivalAmount.
        /// </summary>
        public override long SurvivalAmountAsPerInstallment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long survivalAmount = 0;
            if (policyDetail.Installment > 1)
            {
                var monthsInMode = Helpers.Helper.MonthsInMode(policyDetail.InstallmentMode);
                // Total number of payouts. Example: Installment 5 with a six-month InstallmentMode
                // gives 5 x (12 / 6) = 10 payments.
                var totalInstallment = policyDetail.Installment * (12 / monthsInMode);
                if (calculationOn >= policyDetail.MaturityDate)
                {
                    // Installment payouts apply only from maturity up to, but not including,
                    // maturity plus Installment years; after that the base rule applies again.
                    if (calculationOn < policyDetail.MaturityDate.AddYears(policyDetail.Installment))
                    {
                        // Units are fixed at maturity, so every installment gets the same share of
                        // units. The money paid differs only with the NAV on each due date.
                        var unitsAtMaturity = UnitsAsOnDate(policyDetail, policyDetail.MaturityDate);
                        for (int i = 0; i < totalInstallment; i++)
                        {
                            var installmentDueDate = Helper.AddMonths(policyDetail.MaturityDate, monthsInMode * i);
                            // Only an exact installment due date pays anything; any other date
                            // inside the installment window returns 0.
                            if (installmentDueDate == calculationOn)
                            {
                                var nav = Helpers.Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, installmentDueDate);
                                // Example: 10000 units over 10 installments at NAV 12 pays 1000 x
                                // 12 = 12000, rounded to a whole amount.
                                survivalAmount = (long)Math.Round(unitsAtMaturity / totalInstallment * nav);
                                break;
                            }
                        }
                    }
                    else
                    {
                        survivalAmount = SurvivalAmount(policyDetail, calculationOn);
                    }
                }
                else
                {
                    survivalAmount = SurvivalAmount(policyDetail, calculationOn);
                }
            }
            else
            {
                survivalAmount = SurvivalAmount(policyDetail, calculationOn);
            }

            return survivalAmount;
        }

        #endregion Benefits

        #region Surrender Value

        /// <summary>
        /// Surrender is allowed only before maturity and after five completed policy years;
        /// SurrenderValue returns 0 outside that window.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allowGsv = false;
            if (calculationOn < policyDetail.MaturityDate && policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                allowGsv = true;
            }
            return allowGsv;
        }

        /// <summary>
        /// Special surrender value rules start from year five; both guaranteed and special values
        /// below are 0 for this plan.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 5;
        }

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0;
        }

        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0;
        }

        /// <summary>
        /// Surrender value is the units held on the date times the NAV projected for that date,
        /// rounded. It is 0 while AllowGsv is false.
        /// </summary>
        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long surrenderValue = 0;
            if (AllowGsv(policyDetail, calculationOn))
            {
                var nav = Helpers.Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
                var units = UnitsAsOnDate(policyDetail, calculationOn);
                surrenderValue = (long)Math.Round(nav * units);
            }

            return surrenderValue;
        }

        #endregion Surrender Value

        #region Declaration for Return

        /// <summary>
        /// Lists cash coming back to the holder: each withdrawal with positive CashOut, then the
        /// maturity amount. Fup is set to MaxFupPossible so the maturity amount assumes every
        /// premium is paid.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var paymentRecordList = new List<PaymentRecord>();
            var fup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                foreach (TopupWithdrawal topupWithdrawal in policyDetail.TopupWithdrawals)
                {
                    if (topupWithdrawal.CashOut > 0)
                    {
                        paymentRecordList.Add(new PaymentRecord() { Date = topupWithdrawal.Date, Amount = topupWithdrawal.CashOut });
                    }
                }
                paymentRecordList.Add(new PaymentRecord() { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });
            }
            finally
            {
                // Restores the caller's Fup even when a calculation throws, since the object
                // passed in is changed while the schedule is built.
                policyDetail.Fup = fup;
            }
            return paymentRecordList;
        }

        #endregion Declaration for Return

        #region Risk Coverage

        /// <summary>
        /// Cover is the fund value (units times projected NAV), raised to at least Sa once cover
        /// has started. It is 0 once the policy is surrendered, and before the risk start date only
        /// the fund value is paid.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;
            if (Status(policyDetail, calculationOn) == PolicyStatus.Surrendered)
            {
                riskCover = 0;
            }
            else
            {
                var nav = Helpers.Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
                var units = UnitsAsOnDate(policyDetail, calculationOn);
                riskCover = (long)Math.Round(nav * units);
                if (RiskStartDate(policyDetail) <= calculationOn)
                {
                    riskCover = Math.Max(riskCover, policyDetail.Sa);
                }
            }
            return riskCover;
        }

        /// <summary>
        /// Returns 0 before Doc; from Doc on it uses the same rule as RiskCoverCalculation, which
        /// already limits cover to the fund value before the risk start date.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;
            if (calculationOn >= policyDetail.Doc)
            {
                riskCover = RiskCoverCalculation(policyDetail, calculationOn);
            }
            return riskCover;
        }

        #endregion Risk Coverage

        #region Guaranteed Maturity & Maturity Containing Reversionary Bonus

        /// <summary>
        /// No part of the maturity is treated as sum assured: 0 is returned and newMaturity keeps
        /// the whole maturity amount.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            newMaturity = maturity;
            return 0;
        }

        #endregion Guaranteed Maturity & Maturity Containing Reversionary Bonus

        #region Limits of Premium & Sum Assured

        /// <summary>
        /// Minimum premium for each of the four offered modes; any other mode returns 0, meaning no
        /// minimum applies.
        /// </summary>
        public override decimal MinPremium(Mode mode, DateTime calculationOn)
        {
            if (mode == Core.Mode.Yly)
            {
                return 20000;
            }
            else if (mode == Core.Mode.Hly)
            {
                return 13000;
            }
            else if (mode == Core.Mode.Qly)
            {
                return 08000;
            }
            else if (mode == Core.Mode.MlyECS)
            {
                return 3000;
            }

            return 0;
        }

        /// <summary>
        /// The paid-up value equals the surrender value, so it too is 0 before five completed
        /// years.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return SurrenderValue(policyDetail, calculationOn);
        }

        #endregion Limits of Premium & Sum Assured

        #region Topup Withdrawal

        /// <summary>
        /// Topups are not offered; the maximum is always 0.
        /// </summary>
        public virtual long MaxTopupAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            return 0;
        }

        /// <summary>
        /// Withdrawals need five completed years and the life to be 18 or older on the date. After
        /// a withdrawal a floor must stay in the fund: the larger of a share of the surrender value
        /// and three annual premiums. The share is half when 5 to 9 years of premium are paid and a
        /// quarter otherwise.
        /// </summary>
        public virtual long MaxWithdrawalAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            long maxWithdrawableAmount = 0;
            if (policyDetail.YearsCompleted(calculationOn) >= 5 && policyDetail.AgeOnDate(calculationOn) >= 18)
            {
                var surrenderValue = SurrenderValue(policyDetail, calculationOn);
                if (policyDetail.PremiumPaidInYears >= 5 && policyDetail.PremiumPaidInYears <= 9) // 5,6,7,8,9
                {
                    // Example: surrender value 300000 and annual premium 20000 keep max(150000,
                    // 60000) = 150000, so 150000 may be withdrawn.
                    maxWithdrawableAmount = (long)(surrenderValue - Math.Max(surrenderValue * 0.5m, Helpers.Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 3));
                }
                else  // Greater than 9
                {
                    // Same example on this branch keeps max(75000, 60000) = 75000, so 225000 may
                    // be withdrawn. Any PremiumPaidInYears outside 5 to 9 takes this branch.
                    maxWithdrawableAmount = (long)(surrenderValue - Math.Max(surrenderValue * 0.25m, Helpers.Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 3));
                }

                // When the floor exceeds the surrender value the result is clamped to 0. A
                // positive requested amount then caps the result.
                maxWithdrawableAmount = Math.Max(0, maxWithdrawableAmount);
                if (amount > 0)
                    maxWithdrawableAmount = Math.Min((long)amount, maxWithdrawableAmount);
            }

            return maxWithdrawableAmount;
        }

        #endregion Topup Withdrawal

        #region Funds Applicable

        /// <summary>
        /// Four funds can be chosen, each starting at NAV 10, with the balanced fund as the
        /// default. Growth is the assumed yearly return for an illustration.
        /// </summary>
        public virtual IList<FundApplicable> FundsApplicable()
        {
            return new List<FundApplicable>
            {
                new FundApplicable
                {
                    FundType = FundType.Bond,
                    Default = false,
                    Nav = 10,
                    Growth = 4
                },
                new FundApplicable
                {
                    FundType = FundType.Secured,
                    Default = false,
                    Nav = 10,
                    Growth = 6
                },
                new FundApplicable
                {
                    FundType = FundType.Balanced,
                    Default = true,
                    Nav = 10,
                    Growth = 8
                },
                new FundApplicable
                {
                    FundType = FundType.Growth,
                    Default = false,
                    Nav = 10,
                    Growth = 10
                }
            };
        }

        #endregion Funds Applicable

        #region Mode With Premium

        /// <summary>
        /// Keeps only the entry for the policy's own mode from the base list. The loop runs
        /// backwards so RemoveAt does not skip items, and the result is empty if the base list has
        /// no such mode.
        /// </summary>
        public override IList<ModePremium> ModeWithPremium(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            IList<ModePremium> isModePremium = base.ModeWithPremium(policyDetail, calculationOn, includeServiceTax);

            for (int i = isModePremium.Count - 1; i >= 0; i--)
            {
                if (isModePremium[i].Mode != policyDetail.Mode)
                {
                    isModePremium.RemoveAt(i);
                }
            }
            return isModePremium;
        }

        #endregion Mode With Premium

        #region Specific for Mortality Calculations

        /// <summary>
        /// Yearly rate per thousand of sum at risk, looked up by the age at the last completed
        /// policy anniversary. Ages not listed, including below 2 and 60 or above, return 0, so no
        /// mortality charge is made at those ages.
        /// </summary>
        private decimal MortalityRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal mortalityRate = 0;
            var fullCompletedPolicyYearsOnCalculationDate = policyDetail.Doc.AddYears(policyDetail.YearsCompleted(calculationOn));
            switch (Age(policyDetail, fullCompletedPolicyYearsOnCalculationDate))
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
                    mortalityRate = 4.0m;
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
                    mortalityRate = 8.3m;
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

        #endregion Specific for Mortality Calculations

        #region Presentation Remark

        /// <summary>
        /// Returns one line naming the fund type with the assumed NAV at three decimals and the
        /// annual return at two. The invariant culture keeps a dot as the decimal sign whatever the
        /// machine's locale.
        /// </summary>
        public override IList<string> PresentationRemark(PolicyDetail policyDetail)
        {
            return new List<string>
            {
                string.Format("Under Plan 835, Fund Type : {0}, Assumed Nav : {1}, Annual Growth : {2}% p.a.",
                policyDetail.FundType.ToString(), policyDetail.Nav.ToString("F3", CultureInfo.InvariantCulture),
                policyDetail.AnnualReturn.ToString("F2", CultureInfo.InvariantCulture))
            };
        }

        #endregion Presentation Remark

        #region Register Appendix-III

        /// <summary>
        /// Early death and permanent disability cash flows use the general helpers, not any
        /// unit-linked rule of this plan.
        /// </summary>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        #endregion Register Appendix-III
    }
}
