/*
 * Models the rules of a unit-linked plan. They cover eligibility, sum assured limits tied to the
 * premium, premium acceptance by mode, and a month-by-month replay of the policy's fund. Charges
 * is the core of that replay: from Doc onwards it credits premiums and guaranteed additions as
 * units at a projected NAV, takes out withdrawals, and deducts fund management, rider, admin, GST
 * and mortality charges. UnitsAsOnDate, SurrenderValue, RiskCoverCalculation, MaturityBreakup and
 * MaxWithdrawalAllowed all read their figures from that replay. Charges works on a copy of the
 * policy and advances the copy's Fup itself, while ReturnSchedule changes the caller's Fup and
 * restores it in a finally block. Premiums carry no service tax of their own; GST is raised only
 * on the deductions.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Combines the inherited plan behaviour with the unit-link and endowment contracts, overriding
    /// most premium, surrender and risk rules with fund-value based ones.
    /// </summary>
    public class LicPlan852 : LicPlanNew, IUnitLink, IEndowment
    {
        /// <summary>
        /// Created on first use by the Validator property and reused for the life of this instance.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        /// <summary>
        /// Hands every service to the base class and leaves the inherited maturity installment
        /// lists empty rather than null.
        /// </summary>
        public LicPlan852(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _maturityInstallments = new List<int>();
            _maturityInstallmentModes = new List<Mode>();
        }
        public override int Id => 852;
        public override string No => "852";
        public override string Name => "SIIP";
        public override DateTime StartDate => new DateTime(2020, 3, 2);
        public override int MinEntryAge => 0;  //minimum entry age as per plan brochure
        public override int MaxEntryAge => 65;
        /// <summary>
        /// Ppt also reads this lower bound, so raising it removes shorter terms from the premium
        /// paying term list.
        /// </summary>
        public override int MinTerm() => 10;
        /// <summary>
        /// Keeps only those base terms whose maturity age, entry age plus term, falls between 18
        /// and 85 inclusive. For example, age 5 with term 10 gives 15 and is dropped, while age 60
        /// with term 25 gives exactly 85 and is kept.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = base.Term(policyDetail);
            List<int> policyTerms = new List<int>();

            for (int i = 0; i <= terms.Count - 1; i++)
            {
                if ((terms[i] + policyDetail.Age) >= 18 && (terms[i] + policyDetail.Age) <= 85)
                {
                    policyTerms.Add(terms[i]);
                }
            }
            return policyTerms;
        }
        public override int MaxTerm(PolicyDetail policyDetail) => 25;
        /// <summary>
        /// Sets the minimum sum assured to the annualized minimum premium for the mode times 10
        /// below age 55, and times 7 from 55. For example, an annualized minimum of 40000 gives
        /// 400000 at age 30 and 280000 at age 60.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            int minSa = 280000;
            if (policyDetail.Age < 55)
            {
                minSa = Helper.AnnualPremium(MinPremium(policyDetail.Mode, policyDetail.Doc), policyDetail.Mode) * 10;
            }
            else
            {
                minSa = Helper.AnnualPremium(MinPremium(policyDetail.Mode, policyDetail.Doc), policyDetail.Mode) * 7;
            }
            return minSa;
        }
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;
        public override int MaturityAge() => 85;
        /// <summary>
        /// Empty bonus and FAB types and a premium rate type equal to the plan Id leave the
        /// inherited bonus tables out of this plan's figures.
        /// </summary>
        protected override string BonusType => "";
        protected override string FabType => "";
        public override int PremiumRateType => Id;
        protected override int RiskCoverTimesOfAnnualPremium => 10;
        /// <summary>
        /// Returns a single paying term equal to the policy term, or an empty list when the term is
        /// below MinTerm or the maturity age would pass MaturityAge. The accumulation term and
        /// survival option are not read.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
            {
                ppts.Add(term);
            }
            return ppts;
        }
        /// <summary>
        /// Offers the same four modes whatever the paying term is.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS };
        }
        /// <summary>
        /// The full tax rate is used only for GST on fund deductions; the overrides that follow
        /// make premium tax, mode rebate and SA rebate zero.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        public override decimal ServiceTax(decimal premium, PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => 0;
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => 0;
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => 0;
        /// <summary>
        /// Returns the step that the sum assured must be a multiple of, chosen by mode and by the
        /// same age-55 split as MinSa. Each value from age 55 is seven tenths of the one below 55,
        /// so monthly 30000 becomes 21000 and yearly 10000 becomes 7000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            int saMultipleOf = 10000;
            if (policyDetail.Age < 55)
            {
                if (policyDetail.Mode == TalsaRo.Core.Mode.MlyECS)
                {
                    saMultipleOf = 30000;
                }
                else if (policyDetail.Mode == TalsaRo.Core.Mode.Qly)
                {
                    saMultipleOf = 40000;
                }
                else if (policyDetail.Mode == TalsaRo.Core.Mode.Hly)
                {
                    saMultipleOf = 20000;
                }
                else
                {
                    saMultipleOf = 10000;
                }
            }
            else
            {
                if (policyDetail.Mode == TalsaRo.Core.Mode.MlyECS)
                {
                    saMultipleOf = 21000;
                }
                else if (policyDetail.Mode == TalsaRo.Core.Mode.Qly)
                {
                    saMultipleOf = 28000;
                }
                else if (policyDetail.Mode == TalsaRo.Core.Mode.Hly)
                {
                    saMultipleOf = 14000;
                }
                else
                {
                    saMultipleOf = 7000;
                }
            }
            return saMultipleOf;
        }
        /// <summary>
        /// With no surrender table, zero GSV types and loans switched off, surrender and paid-up
        /// values come only from the fund replay further down.
        /// </summary>
        protected override string SurrenderTable => "";
        protected override int GsvType => 0;
        protected override int GsvBonusType => 0;
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) => false;
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn) => 0;
        /// <summary>
        /// Offers only the accident rider, added automatically but not inbuilt. RiderCharge looks
        /// for this same id when it deducts the monthly charge from the fund.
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

        /// <summary>
        /// Builds the plan-specific validator lazily, once per plan instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                if (_validator == null)
                    _validator = new LicPlan852Validator();
                return _validator;
            }
        }

        /// <summary>
        /// Adds a mortality charges line to the generic unit-link breakup. That line is the sum of
        /// MortalityCharge over every record of a full replay to the maturity date, rounded to a
        /// whole amount, so each call runs Charges across the whole term.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            var breakup = Helpers.MaturityBreakup.UnitLink(this, policyDetail);
            var mortalityCharges = (long)Math.Round(Charges(policyDetail, policyDetail.MaturityDate).Sum(x => x.MortalityCharge));
            breakup.Add(new MaturityBreakupRecord { Type = Core.MaturityType.MortalityCharges, Amount = mortalityCharges });
            return breakup;
        }
        /// <summary>
        /// Marks the unit-link fields as required alongside sum assured and premium, because the
        /// fund replay needs NAV, growth and fund choice.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true },
                new RequiredFieldRecord {Field = Field.Term, Required = true},
                new RequiredFieldRecord {Field = Field.Mode, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true},
                new RequiredFieldRecord {Field = Field.Premium, Required = true},
                new RequiredFieldRecord {Field = Field.UnitLink, Required = true}
            };
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Plan852(policyDetail, calculationOn);
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Bonus40(policyDetail, calculationOn);
        /// <summary>
        /// Suggests no back date: the suggested date is the commencement date itself.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => policyDetail.Doc;
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Unit Linked Plan with option to choose amount of premium he/she desires to pay",
                "Guaranteed Additions as a percentage of Premium depending on years completed",
                "Partial withdrawal facility.",
                "Optional Accident benefit.",
                "Extent of cover of your choice.",
                "Choice of four investment funds.",
                "Free switch over from one fund to another (four times in a year).",
                "Premium payable in monthly (ECS), quarterly, half-yearly and yearly installments.",
                "Eligibility: Age 90 days-60 years."
            };
        }
        public override string HighlightsImage => "familystate.png";
        /// <summary>
        /// Returns a flat rate that ignores term, paying term, year and sum assured; only the
        /// age-55 threshold changes it, the same split that MinSa and SaMultipleOf use.
        /// </summary>
        protected override decimal BasicPremium(int age, int term, int accumulationTerm, int ppt, int year, long sa)
        {
            if (age < 55)
                return 100;
            return 0.1428571M;
        }

        /// <summary>
        /// Takes the base premium and returns 0 to mark it as not acceptable. That happens when it
        /// is below the minimum for its mode (the same figures as MinPremium), when the mode is
        /// none of the four offered, or when it fails the billing step check below.
        /// </summary>
        public override decimal PremiumWithoutRider(PolicyDetail policyDetail, DateTime calculationOn, decimal rate, bool round = true)
        {
            var premium = base.PremiumWithoutRider(policyDetail, calculationOn, rate, round);
            if (policyDetail.Mode == TalsaRo.Core.Mode.Yly)
            {
                if (premium < 40000) premium = 0;
            }
            else if (policyDetail.Mode == TalsaRo.Core.Mode.Hly)
            {
                if (premium < 22000) premium = 0;
            }
            else if (policyDetail.Mode == TalsaRo.Core.Mode.Qly)
            {
                if (premium < 12000) premium = 0;
            }
            else if (policyDetail.Mode == TalsaRo.Core.Mode.MlyECS)
            {
                if (premium < 4000) premium = 0;
            }
            else premium = 0;

            if (premium > 0)
            {
                // A monthly premium must be a whole multiple of 250, while the other modes are
                // checked on their annualized amount in steps of 1000.
                decimal billlingFactor = 1000; //for non-monthly modes

                if (policyDetail.Mode == TalsaRo.Core.Mode.MlyECS)
                {
                    billlingFactor = 250;

                    // The int cast drops any fraction, so 4100 gives 16 × 250 = 4000 and is
                    // rejected, while 4250 gives 17 × 250 = 4250 and is kept.
                    if (((int)(premium / billlingFactor)) * billlingFactor != premium)
                        premium = 0;
                }
                else
                {
                    // For example, an annualized 40500 gives 40 × 1000 = 40000, which differs, so
                    // the premium is set to 0.
                    int annualPrem = Helper.AnnualPremium(premium, policyDetail.Mode);
                    billlingFactor = 1000;
                    if (((int)(annualPrem / billlingFactor)) * billlingFactor != annualPrem)
                        premium = 0;
                }
            }

            return premium;
        }

        /// <summary>
        /// No rider premium is added to the installment, because RiderCharge deducts the accident
        /// rider's cost from the fund every month instead.
        /// </summary>
        public override decimal Premium(PolicyDetail policyDetail, DateTime calculationOn, decimal rate)
        {
            return PremiumWithoutRider(policyDetail, calculationOn, rate);
        }

        /// <summary>
        /// A premium of 0 means the premium should be worked out from the policy with a zero rate.
        /// Tax is fixed at 0, so the result is that premium rounded to a whole amount.
        /// </summary>
        public override decimal PremiumWithServiceTax(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn, decimal premium)
        {
            var cprem = premium;
            if (cprem == 0)
            {
                cprem = Premium(policyDetail, calculationOn, 0);
            }
            var serviceTax = 0;
            return Math.Round(cprem + serviceTax);
        }
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.Status.UnitLink(policyDetail, calculationOn);
        /// <summary>
        /// Ignores both flags and always asks the base for the schedule without extras and without
        /// service tax.
        /// </summary>
        public override IList<PaymentRecord> PaymentSchedule(PolicyDetail policyDetail, bool withoutExtra, bool withoutServiceTax)
        {
            return base.PaymentSchedule(policyDetail, true, true);
        }

        /// <summary>
        /// Replays the fund up to calculationOn and takes the units from the last record dated on
        /// or before it. Units are closing fund value divided by that record's NAV, rounded to 4
        /// places; for example, 50000 at NAV 12.5 gives 4000.0000. Returns 0 when there are no
        /// records.
        /// </summary>
        public virtual decimal UnitsAsOnDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal Units = 0;
            foreach (var item in Charges(policyDetail, calculationOn))
            {
                if (item.Date > calculationOn)
                    break;
                Units = Math.Round(item.ClosingFundValue / item.Nav, 4);
            }
            return Units;
        }

        /// <summary>
        /// The charge is the part of the premium that is not allocated. In the first policy year
        /// the allocation rate is 0.92, so a 40000 premium carries 3200, plus GST on that when
        /// requested, rounded to a whole amount.
        /// </summary>
        public virtual decimal AllocationCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            var rate = AllocationRate(policyDetail, calculationOn);
            var ac = (1 - rate) * policyDetail.Premium;
            if (includeServiceTax)
            {
                ac += ac * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }
            return Math.Round(ac);
        }

        /// <summary>
        /// Zero, yet it still goes through MonthlyCharge and Charges, so a non-zero value would at
        /// once be taxed and deducted from units.
        /// </summary>
        public virtual decimal AdminCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            return 0;
        }

        /// <summary>
        /// Revival is allowed until three years after Fup.
        /// </summary>
        public virtual DateTime RevivalValidUpto(PolicyDetail policyDetial, DateTime calculationOn)
        {
            return policyDetial.Fup.AddYears(3);
        }

        /// <summary>
        /// Returns true only when calculationOn is after Fup, before maturity, and on or after the
        /// revival limit. So a lapsed policy is treated as compulsorily surrendered from three
        /// years after Fup, and never before Fup or at or after maturity.
        /// </summary>
        public virtual bool CompulsorySurrender(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn <= policyDetail.Fup || calculationOn >= policyDetail.MaturityDate)
            {
                return false;
            }
            var revivalValidUpTo = RevivalValidUpto(policyDetail, calculationOn);

            if (calculationOn < revivalValidUpTo)
            {
                return false;
            }

            return true;
        }

        public virtual decimal WithdrawalCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {
            var wc = 100M;
            if (includeServiceTax)
            {
                wc += wc * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }
            return wc;
        }

        /// <summary>
        /// Works out one month's deductions in the same order as the Charges replay: admin, rider
        /// and fund management first, then GST on those three. Mortality is worked out on the fund
        /// left after them and includes its own tax. Returns 0 outside the term or once compulsory
        /// surrender applies.
        /// </summary>
        public virtual decimal MonthlyCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue)
        {
            decimal mRider = 0, mFmc = 0, mMortality = 0, mGst = 0, mAdmin = 0;

            if (policyDetail.MaturityDate <= calculationOn || policyDetail.Doc > calculationOn || CompulsorySurrender(policyDetail, calculationOn))
            {
                return 0;
            }

            mAdmin = AdminCharge(policyDetail, calculationOn, false);
            mRider = RiderCharge(policyDetail, calculationOn, false);
            mFmc = Fmc(policyDetail, calculationOn, fundValue, false);
            mGst = (mFmc + mAdmin + mRider) * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            fundValue = fundValue - mFmc - mRider - mAdmin - mGst;
            mMortality = MortalityCharge(policyDetail, calculationOn, fundValue, true);
            return mFmc + mAdmin + mRider + mMortality + mGst;
        }

        /// <summary>
        /// Charges 1.35% a year on the fund value, taken monthly; for example, a fund of 120000
        /// gives 120000 × 0.0135 / 12 = 135. It is zero under compulsory surrender, and tax is
        /// added only when asked for.
        /// </summary>
        public virtual decimal Fmc(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax)
        {
            decimal fmc = 0;
            if (!CompulsorySurrender(policyDetail, calculationOn))
            {
                fmc = fundValue * 0.0135M / 12;
            }

            if (includeServiceTax)
            {
                fmc += fmc * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            }

            return fmc;
        }

        /// <summary>
        /// Charged only when there is a sum assured and the date falls on or after the risk start
        /// and before maturity. The sum at risk is the sum assured less the fund, never below 0,
        /// and each cash-out in the two years before the date lowers it further. For example, sum
        /// assured 400000, fund 150000 and a withdrawal of 20000 made eight months earlier leave
        /// 230000.
        /// </summary>
        public virtual decimal MortalityCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax)
        {
            decimal mortalityCharge = 0;

            if (policyDetail.Sa > 0 && calculationOn >= this.RiskStartDate(policyDetail) && calculationOn < policyDetail.MaturityDate)
            {
                var rate = MortalityRate(policyDetail, calculationOn);
                decimal riskCover = Math.Max(0, policyDetail.Sa - fundValue);

                foreach (var tw in policyDetail.TopupWithdrawals)
                {
                    if (tw.Date < calculationOn)
                    {
                        if (tw.Date.AddYears(2) > calculationOn)
                        {
                            riskCover = Math.Max(0, riskCover - tw.CashOut);
                        }
                    }
                }
                // MortalityRate has already divided the table value by 100; the charge divides
                // again by 1000 and by 12 to give a monthly amount.
                mortalityCharge = riskCover * rate / 1000 / 12;

                if (includeServiceTax)
                {
                    mortalityCharge += mortalityCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
                }
            }
            return mortalityCharge;
        }

        /// <summary>
        /// For entry ages below 8, risk starts at whichever comes first of two years after Doc and
        /// the anniversary on which the life turns 8. Entry age 3 gives min(Doc+2, Doc+5) = Doc+2,
        /// and age 7 gives Doc+1. From age 8 on, risk starts at Doc.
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
        /// Finds the first accident rider on the policy, annualizes its installment premium and
        /// spreads it over 12 months, adding tax only when asked. Any other rider is ignored, and 0
        /// is returned when there is no accident rider.
        /// </summary>
        public virtual decimal RiderCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax)
        {

            decimal riderCharge = 0;
            foreach (var se in policyDetail.Riders)
            {
                if (se.Rider.Id == Constants.AccidentRiderId)
                {
                    riderCharge = se.Rider.Premium(policyDetail, se, calculationOn);
                    riderCharge = Helper.AnnualPremium(riderCharge, policyDetail.Mode);
                    riderCharge /= 12;
                    if (includeServiceTax)
                    {
                        riderCharge += riderCharge * ServiceTaxRate(policyDetail, calculationOn, calculationOn);
                    }
                    break;
                }
            }
            return riderCharge;
        }

        public override long SurvivalAmountAsPerInstallment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SurvivalAmount(policyDetail, calculationOn);
        }
        /// <summary>
        /// A surrender value is allowed only after five completed years and before maturity.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allowGsv = false;
            if (calculationOn < policyDetail.MaturityDate && policyDetail.YearsCompleted(calculationOn) >= 5)
                allowGsv = true;
            return allowGsv;
        }
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => 0;

        /// <summary>
        /// Guaranteed and special surrender values are fixed at 0, so SurrenderValue depends only
        /// on the fund.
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
        /// Values the units held at calculationOn at the NAV projected for that exact date, rounded
        /// to a whole amount. Before five completed years, or at or after maturity, the value is 0.
        /// </summary>
        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long surrenderValue = 0;

            if (AllowGsv(policyDetail, calculationOn))
            {
                var nav = Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
                var Units = UnitsAsOnDate(policyDetail, calculationOn);
                surrenderValue = (long)Math.Round(nav * Units);
            }
            return surrenderValue;
        }
        /// <summary>
        /// Sets the caller's Fup to MaxFupPossible for the duration, so that SurvivalAmount assumes
        /// every premium is paid. The finally block puts the original Fup back even if something
        /// throws. The list holds each positive cash-out followed by the maturity amount.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var list = new List<PaymentRecord>();
            var fup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                foreach (var withdrawal in policyDetail.TopupWithdrawals)
                {
                    if (withdrawal.CashOut > 0)
                        list.Add(new PaymentRecord { Date = withdrawal.Date, Amount = withdrawal.CashOut });
                }

                list.Add(new PaymentRecord { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });
            }
            finally
            {
                policyDetail.Fup = fup;
            }

            return list;
        }

        /// <summary>
        /// A surrendered policy has no cover. Otherwise cover starts at the fund value, and from
        /// the risk start date it becomes the larger of fund and sum assured, less cash-outs in the
        /// last two years. For example, fund 300000, sum assured 400000 and withdrawals of 50000
        /// give 350000. Before risk starts only the fund value counts.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long risk = 0;
            if (Status(policyDetail, calculationOn) == PolicyStatus.Surrendered)
            {
                risk = 0;
            }
            else
            {
                var nav = Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, calculationOn);
                var Units = UnitsAsOnDate(policyDetail, calculationOn);
                risk = (long)Math.Round(nav * Units);
                if (RiskStartDate(policyDetail) <= calculationOn)
                {
                    risk = Math.Max(risk, policyDetail.Sa);
                    risk -= WithdrawalsWithin2Years(policyDetail, calculationOn);
                }
            }
            return risk;
        }

        /// <summary>
        /// Returns 0 before commencement and otherwise the same fund-based cover as
        /// RiskCoverCalculation.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long risk = 0;
            if (calculationOn >= policyDetail.Doc)
            {
                risk = RiskCoverCalculation(policyDetail, calculationOn);
            }
            return risk;
        }

        /// <summary>
        /// None of the maturity amount is treated as sum assured; the whole amount is passed back
        /// unchanged.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            newMaturity = maturity;
            return 0;
        }

        /// <summary>
        /// Gives the minimum installment for each mode; calculationOn is not read. Any other mode
        /// gives 0, and MinSa multiplies the annualized form of this figure.
        /// </summary>
        public override decimal MinPremium(Mode mode, DateTime calculationOn)
        {
            if (mode == TalsaRo.Core.Mode.Yly)
                return 40000;

            if (mode == TalsaRo.Core.Mode.Hly)
                return 22000;

            if (mode == TalsaRo.Core.Mode.Qly)
                return 12000;

            if (mode == TalsaRo.Core.Mode.MlyECS)
                return 4000;

            return 0;
        }

        /// <summary>
        /// The paid-up value is the fund-based surrender value.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return SurrenderValue(policyDetail, calculationOn);
        }

        public virtual long MaxTopupAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            long maxTopupAllowed = 0;


            return maxTopupAllowed;
        }

        /// <summary>
        /// A withdrawal needs five completed years and the life aged 18 or more. The limit is a
        /// share of the surrender value that rises with the current policy year, which is completed
        /// years plus 1.
        /// </summary>
        public virtual long MaxWithdrawalAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount)
        {
            long maxWithdrawalAllowed = 0;

            if (policyDetail.YearsCompleted(calculationOn) >= 5 && policyDetail.AgeOnDate(calculationOn) >= 18)
            {
                var surrenderValue = SurrenderValue(policyDetail, calculationOn);

                // Policy years 6 to 10 allow 20%, 11 to 15 allow 25%, 16 to 20 allow 30%, and
                // anything later 35%. Year 6 is the first year that can reach here.
                if (policyDetail.YearsCompleted(calculationOn) + 1 >= 6 && policyDetail.YearsCompleted(calculationOn) + 1 <= 10)
                    maxWithdrawalAllowed = (long)Math.Round(surrenderValue * 0.2M, 0);
                else if (policyDetail.YearsCompleted(calculationOn) + 1 >= 11 && policyDetail.YearsCompleted(calculationOn) + 1 <= 15)
                    maxWithdrawalAllowed = (long)Math.Round(surrenderValue * 0.25M, 0);
                else if (policyDetail.YearsCompleted(calculationOn) + 1 >= 16 && policyDetail.YearsCompleted(calculationOn) + 1 <= 20)
                    maxWithdrawalAllowed = (long)Math.Round(surrenderValue * 0.3M, 0);
                else
                    maxWithdrawalAllowed = (long)Math.Round(surrenderValue * 0.35M, 0);

                // What remains after the withdrawal must be at least three annualized premiums.
                // For example, a surrender value of 140000 in year 7 gives 28000, but 140000 −
                // 28000 = 112000 is below 3 × 40000, so the limit falls to 20000.
                if (surrenderValue - maxWithdrawalAllowed < (Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 3))
                {
                    maxWithdrawalAllowed = surrenderValue - (Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 3);
                }

                // The floor at 0 covers funds already below three annual premiums. A positive
                // requested amount then caps the result.
                maxWithdrawalAllowed = Math.Max(0, maxWithdrawalAllowed);

                if (amount > 0)
                {
                    maxWithdrawalAllowed = Math.Min((long)amount, maxWithdrawalAllowed);
                }
            }
            return maxWithdrawalAllowed;
        }

        /// <summary>
        /// Lists four funds that all start at NAV 10 and differ in their growth figures; the
        /// balanced fund is the default.
        /// </summary>
        public virtual IList<FundApplicable> FundsApplicable()
        {
            return new List<FundApplicable>
            {
                new FundApplicable
                {
                    FundType= FundType.Bond,
                    Default=false,
                    Nav=10,
                    Growth =4
                },
                new FundApplicable
                {
                    FundType= FundType.Secured,
                    Default=false,
                    Nav=10,
                    Growth =6
                },
                 new FundApplicable
                {
                    FundType= FundType.Balanced,
                    Default=true,
                    Nav=10,
                    Growth =8
                },
                  new FundApplicable
                {
                    FundType= FundType.Growth,
                    Default=false,
                    Nav=10,
                    Growth =10
                }
            };
        }

        /// <summary>
        /// Looks up the rate by the age at the latest policy anniversary, so the rate stays fixed
        /// through each policy year. The table value is divided by 100; for example, age 30 gives
        /// 0.0132. Ages not in the table, below 2 or above 84, give 0, and so no mortality charge.
        /// </summary>
        private decimal MortalityRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal r = 0;
            // Doc plus completed years is the last anniversary on or before calculationOn.
            var on = policyDetail.Doc.AddYears(policyDetail.YearsCompleted(calculationOn));
            switch (Age(policyDetail, on))
            {
                case 2:
                    r = 3.67M / 100;
                    break;
                case 3:
                    r = 2.76M / 100;
                    break;
                case 4:
                    r = 2.09M / 100;
                    break;
                case 5:
                    r = 1.58M / 100;
                    break;
                case 6:
                    r = 1.21M / 100;
                    break;
                case 7:
                    r = .93M / 100;
                    break;
                case 8:
                    r = .74M / 100;
                    break;
                case 9:
                    r = .61M / 100;
                    break;
                case 10:
                    r = .55M / 100;
                    break;
                case 11:
                    r = .54M / 100;
                    break;
                case 12:
                    r = .56M / 100;
                    break;
                case 13:
                    r = .61M / 100;
                    break;
                case 14:
                    r = .69M / 100;
                    break;
                case 15:
                    r = .77M / 100;
                    break;
                case 16:
                    r = .85M / 100;
                    break;
                case 17:
                    r = .93M / 100;
                    break;
                case 18:
                    r = 1.0M / 100;
                    break;
                case 19:
                    r = 1.06M / 100;
                    break;
                case 20:
                    r = 1.11M / 100;
                    break;
                case 21:
                    r = 1.15M / 100;
                    break;
                case 22:
                    r = 1.18M / 100;
                    break;
                case 23:
                    r = 1.2M / 100;
                    break;
                case 24:
                    r = 1.22M / 100;
                    break;
                case 25:
                    r = 1.23M / 100;
                    break;
                case 26:
                    r = 1.24M / 100;
                    break;
                case 27:
                    r = 1.25M / 100;
                    break;
                case 28:
                    r = 1.27M / 100;
                    break;
                case 29:
                    r = 1.29M / 100;
                    break;
                case 30:
                    r = 1.32M / 100;
                    break;
                case 31:
                    r = 1.35M / 100;
                    break;
                case 32:
                    r = 1.4M / 100;
                    break;
                case 33:
                    r = 1.45M / 100;
                    break;
                case 34:
                    r = 1.52M / 100;
                    break;
                case 35:
                    r = 1.6M / 100;
                    break;
                case 36:
                    r = 1.7M / 100;
                    break;
                case 37:
                    r = 1.81M / 100;
                    break;
                case 38:
                    r = 1.94M / 100;
                    break;
                case 39:
                    r = 2.08M / 100;
                    break;
                case 40:
                    r = 2.25M / 100;
                    break;
                case 41:
                    r = 2.45M / 100;
                    break;
                case 42:
                    r = 2.68M / 100;
                    break;
                case 43:
                    r = 2.94M / 100;
                    break;
                case 44:
                    r = 3.24M / 100;
                    break;
                case 45:
                    r = 3.59M / 100;
                    break;
                case 46:
                    r = 4.0M / 100;
                    break;
                case 47:
                    r = 4.46M / 100;
                    break;
                case 48:
                    r = 4.98M / 100;
                    break;
                case 49:
                    r = 5.55M / 100;
                    break;
                case 50:
                    r = 6.18M / 100;
                    break;
                case 51:
                    r = 6.85M / 100;
                    break;
                case 52:
                    r = 7.56M / 100;
                    break;
                case 53:
                    r = 8.3M / 100;
                    break;
                case 54:
                    r = 9.07M / 100;
                    break;
                case 55:
                    r = 9.86M / 100;
                    break;
                case 56:
                    r = 10.68M / 100;
                    break;
                case 57:
                    r = 11.53M / 100;
                    break;
                case 58:
                    r = 12.43M / 100;
                    break;
                case 59:
                    r = 13.39M / 100;
                    break;
                case 60:
                    r = 14.42M / 100;
                    break;
                case 61:
                    r = 15.54M / 100;
                    break;
                case 62:
                    r = 16.77M / 100;
                    break;
                case 63:
                    r = 18.12M / 100;
                    break;
                case 64:
                    r = 19.61M / 100;
                    break;
                case 65:
                    r = 21.26M / 100;
                    break;
                case 66:
                    r = 23.08M / 100;
                    break;
                case 67:
                    r = 25.08M / 100;
                    break;
                case 68:
                    r = 27.27M / 100;
                    break;
                case 69:
                    r = 29.68M / 100;
                    break;
                case 70:
                    r = 32.32M / 100;
                    break;
                case 71:
                    r = 35.2M / 100;
                    break;
                case 72:
                    r = 38.34M / 100;
                    break;
                case 73:
                    r = 41.77M / 100;
                    break;
                case 74:
                    r = 45.49M / 100;
                    break;
                case 75:
                    r = 49.55M / 100;
                    break;
                case 76:
                    r = 53.95M / 100;
                    break;
                case 77:
                    r = 58.74M / 100;
                    break;
                case 78:
                    r = 63.94M / 100;
                    break;
                case 79:
                    r = 69.58M / 100;
                    break;
                case 80:
                    r = 75.7M / 100;
                    break;
                case 81:
                    r = 82.34M / 100;
                    break;
                case 82:
                    r = 89.54M / 100;
                    break;
                case 83:
                    r = 97.34M / 100;
                    break;
                case 84:
                    r = 105.81M / 100;
                    break;
            }
            return r;
        }

        /// <summary>
        /// Formats NAV to three decimals and growth to two with the invariant culture, so the
        /// decimal separator is a point whatever the locale.
        /// </summary>
        public override IList<string> PresentationRemark(PolicyDetail policyDetail)
        {
            return new List<string>
            {
                string.Format("Under Plan 852, Fund Type : {0}, Assumed Nav : {1}, Annual Growth : {2}% p.a.",policyDetail.FundType.ToString(),policyDetail.Nav.ToString("F3",CultureInfo.InvariantCulture),policyDetail.AnnualReturn.ToString("F2",CultureInfo.InvariantCulture))
            };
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
        /// Pays a guaranteed addition only when calculationOn falls exactly on the 6th, 10th, 15th,
        /// 20th or 25th anniversary. It is 5% to 25% of the annualized premium; for example, 40000
        /// a year gives 4000 on the 10th anniversary. Any other date returns 0.
        /// </summary>
        private long YearlyGa(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Anniversaries are counted only up to the earlier of calculationOn and Fup, so once
            // premiums stop, later anniversaries no longer match and earn nothing.
            var date = new DateTime(Math.Min(calculationOn.Ticks, policyDetail.Fup.Ticks));
            var completedYear = Helper.Age(false, policyDetail.Doc, date);

            for (int i = 0; i <= completedYear; i++)
            {
                if (calculationOn == policyDetail.Doc.AddYears(i))
                {
                    switch (i)
                    {
                        case 6:
                            return (long)Math.Round(Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 0.05M);
                        case 10:
                            return (long)Math.Round(Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 0.10M);
                        case 15:
                            return (long)Math.Round(Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 0.15M);
                        case 20:
                            return (long)Math.Round(Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 0.20M);
                        case 25:
                            return (long)Math.Round(Helper.AnnualPremium(policyDetail.Premium, policyDetail.Mode) * 0.25M);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Chooses the allocation rate by completed policy years: 0.92 in the first year, 0.945 in
        /// years 2 to 5, and 0.97 after that.
        /// </summary>
        private decimal AllocationRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int age = Helper.Age(false, policyDetail.Doc, calculationOn);
            decimal allocRate = 0;
            if (age == 0)
                allocRate = 0.92M;
            else if (age >= 1 && age <= 4)
                allocRate = 0.945M;
            else
                allocRate = 0.97M;
            return allocRate;
        }

        /// <summary>
        /// Replays the fund from commencement, one record per monthly date up to calculationOn,
        /// plus extra records for withdrawals that fall between monthly dates. Units carry from one
        /// step to the next and are valued at the NAV projected for each date. The replay stops
        /// early when units run out or the working copy reads as surrendered.
        /// </summary>
        private List<UnitLinkCalculationRecord> Charges(PolicyDetail policyDetail, DateTime calculationOn)
        {
            List<UnitLinkCalculationRecord> charges = new List<UnitLinkCalculationRecord>();
            // The loop runs from month 0, the commencement date itself, through this count
            // inclusive.
            var months = Helper.AgeInMonths(false, policyDetail.Doc, calculationOn);
            // The replay moves Fup on a copy, so the caller's policy is left as it was.
            var pd = policyDetail.Copy(false);
            var monthCount = Helper.MonthsInMode(policyDetail.Mode);

            decimal openingUnits = 0;
            DateTime previousDate = policyDetail.Doc;

            // Fup starts at Doc so that the first monthly record collects the first premium; each
            // collected premium then moves it on by one mode period.
            pd.Fup = policyDetail.Doc;

            for (int month = 0; month <= months; month++)
            {
                UnitLinkCalculationRecord ulc = new UnitLinkCalculationRecord();
                var calDate = pd.Doc.AddMonths(month);
                var tNav = Helper.FutureNAV(pd.Doc, pd.Nav, pd.AnnualReturn, calDate);
                ulc.Date = calDate;
                ulc.Nav = tNav;
                ulc.OpeningFundValue = Math.Round(openingUnits * tNav, 0);

                // A withdrawal strictly between the previous processed date and this monthly date
                // gets its own record at its own NAV. Units fall by the cash-out plus the taxed
                // withdrawal charge.
                foreach (var tw in pd.TopupWithdrawals)
                {
                    if (tw.Date > previousDate && tw.Date < calDate && tw.CashOut > 0)
                    {
                        var withdrawalCharge = WithdrawalCharge(pd, tw.Date, false);
                        var withdrawalChargeServiceTax = WithdrawalCharge(pd, tw.Date, true);
                        var twNav = Helper.FutureNAV(pd.Doc, pd.Nav, pd.AnnualReturn, tw.Date);
                        var extraLine = new UnitLinkCalculationRecord();
                        extraLine.Date = tw.Date;
                        extraLine.Nav = twNav;
                        extraLine.OpeningFundValue = Math.Round(openingUnits * twNav, 0);
                        extraLine.Withdrawal = tw.CashOut;
                        extraLine.WithdrawalCharge = withdrawalCharge;
                        extraLine.Gst += (withdrawalChargeServiceTax - withdrawalCharge);

                        openingUnits -= (tw.CashOut / twNav) + (withdrawalChargeServiceTax / twNav);
                        extraLine.ClosingFundValue = openingUnits * twNav;
                        previousDate = tw.Date;
                        charges.Add(extraLine);
                        // This break leaves only the withdrawal loop; the check at the end of the
                        // month ends the replay.
                        if (openingUnits <= 0)
                            break;
                    }
                }

                // For a withdrawal falling on the monthly date, the withdrawn amount and the
                // charge are taken from units here.
                foreach (var tw in pd.TopupWithdrawals)
                {
                    if (tw.Date == calDate)
                    {
                        if (tw.CashOut > 0)
                            ulc.Withdrawal = tw.CashOut;

                        if (tw.CashOut > 0)
                        {
                            ulc.Withdrawal = tw.CashOut;
                            ulc.WithdrawalCharge = WithdrawalCharge(policyDetail, calDate, false);
                            var withdrawalChargeWithServiceTax = WithdrawalCharge(policyDetail, calDate, true);
                            ulc.Gst = (withdrawalChargeWithServiceTax - WithdrawalCharge(policyDetail, calDate, false));

                            openingUnits -= (tw.CashOut / tNav) + (withdrawalChargeWithServiceTax / tNav);
                            // Moving previousDate on means the next month's scan starts after this
                            // date.
                            previousDate = calDate;
                        }
                    }
                }

                // A premium is credited when the month reaches the copy's Fup and that is before
                // MaxFupPossible. Fup moves on by monthCount months only while it is still before
                // the policy's own Fup. So the installment dated at the policy's Fup is still
                // credited, after which the copy's Fup stays fixed and no further premium is
                // added.
                if (calDate == pd.Fup && calDate < pd.MaxFupPossible)
                {
                    if (calDate < policyDetail.Fup)
                    {
                        pd.Fup = pd.Doc.AddMonths(month + monthCount);
                    }
                    ulc.Premium = pd.Premium;
                }

                // A guaranteed addition becomes units at this month's NAV with no allocation
                // charge.
                var ga1 = YearlyGa(policyDetail, calDate);
                if (ga1 > 0)
                {
                    ulc.Ga = ga1;
                    openingUnits += ga1 / tNav;
                }

                // The allocation charge and the GST on it are kept back before units are bought.
                // For example, a first-year premium of 40000 has 3200 kept back, and 36800 less
                // GST buys units.
                if (ulc.Premium + ulc.Topup > 0)
                {
                    var premiumAllocation = AllocationRate(policyDetail, calDate);
                    var prem = ulc.Premium + ulc.Topup;
                    var ac = prem * (1 - premiumAllocation);
                    var serviceTax = ac * ServiceTaxRate(policyDetail, calDate, calDate);
                    openingUnits += (prem - ac - serviceTax) / tNav;
                    ulc.AllocationRate = premiumAllocation;
                    ulc.AllocationCharge = ac;
                    ulc.Gst += serviceTax;
                }

                // The fund value before charges; the deductions below are applied to it only
                // before maturity.
                var closingFund = openingUnits * tNav;
                if (calDate < policyDetail.MaturityDate)
                {
                    var admin = AdminCharge(policyDetail, calDate, false);
                    ulc.AdminCharge = admin;
                    var accident = RiderCharge(policyDetail, calDate, false);
                    ulc.RiderCharges = new List<UnitLinkCalculationRiderRecord> { new UnitLinkCalculationRiderRecord { RiderId = Constants.AccidentRiderId, Charge = accident } };
                    var fmc1 = Fmc(policyDetail, calDate, closingFund, false);
                    ulc.FmcCharge = fmc1;
                    // GST here covers fund management, admin and rider charges. Mortality is then
                    // worked out on the fund left after them, both with and without tax, so the
                    // record can show the mortality charge and its GST apart.
                    var gst = (fmc1 + admin + accident) * ServiceTaxRate(policyDetail, calDate, calculationOn);
                    ulc.Gst += gst;
                    closingFund = closingFund - fmc1 - accident - admin - gst;
                    var mc1 = MortalityCharge(policyDetail, calDate, closingFund, true);
                    var mc0 = MortalityCharge(policyDetail, calDate, closingFund, false);
                    ulc.MortalityCharge = mc0;
                    ulc.Gst += (mc1 - mc0);
                    // All of this month's deductions, tax included, come out of units at this
                    // month's NAV.
                    openingUnits -= (fmc1 + admin + accident + mc1 + gst) / tNav;
                }

                ulc.ClosingFundValue = openingUnits * tNav;
                charges.Add(ulc);

                // Stopping when units reach zero or after surrender keeps later months from
                // carrying a negative or closed fund.
                if (openingUnits <= 0 || Status(pd, calDate) == PolicyStatus.Surrendered)
                    break;
            }

            return charges;
        }

        /// <summary>
        /// Adds up the cash-outs dated strictly after two years before calculationOn and strictly
        /// before calculationOn. A withdrawal made on calculationOn itself is not counted.
        /// </summary>
        private long WithdrawalsWithin2Years(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var thisDate = calculationOn.AddYears(-2);
            long withdrawalsValue = 0;
            foreach (var tw in policyDetail.TopupWithdrawals)
            {
                if (tw.Date > thisDate && tw.Date < calculationOn && tw.CashOut > 0)
                {
                    withdrawalsValue += tw.CashOut;
                }
            }
            return withdrawalsValue;
        }

        /// <summary>
        /// Non-zero only on the qualifying anniversaries picked out by YearlyGa;
        /// includeFractionYear is not read.
        /// </summary>
        public override long GaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return YearlyGa(policyDetail, calculationOn);
        }
    }
}
