/*
 * Models a limited-premium money-back plan that pays two survival installments before maturity and
 * the rest at maturity, with premiums due for term minus four years. SurvivalAmount holds the
 * payout rules. ReturnSchedule and SurvivalBenefitPaid call it, and through SurvivalBenefitPaid so
 * do GsvCalculation and SsvCalculation, so surrender values are reduced by installments already
 * paid. Death cover, paid-up values and loyalty dates read the same PolicyDetail and share
 * MaturitySA, GaAmount and LaAmount. ReturnSchedule and RiskCoverCalculation change
 * policyDetail.Fup for a moment and restore it in finally blocks, so the caller's object comes
 * back as it was even when an exception is thrown.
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
    /// <summary>
    /// Overrides LicPlanNew hooks with this plan's constants and its money-back payout, surrender,
    /// loan and loyalty rules.
    /// </summary>
    public class LicPlan848 : LicPlanNew, IMoneyback
    {
        /// <summary>
        /// Separate reference to the surrender service, used by SurrenderValueFactor to look up
        /// factors in this plan's own table.
        /// </summary>
        readonly ISurrenderService _surrenderService;
        public LicPlan848(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            // The same service instance is also passed to the base constructor, so both share it.
            _surrenderService = surrenderService;
        }


        public override int Id => 848;
        public override string No => "848";
        public override string Name => "Bima Shree";
        public override DateTime StartDate => new DateTime(2018, 3, 16);
        public override int MinEntryAge => 8;
        public override int MaxEntryAge => 55;
        public override int MinTerm() => 14;
        public override int MaxTerm(PolicyDetail policyDetail) => 20;
        /// <summary>
        /// Together with SaMultipleOf, valid sums start at 1,000,000 and rise in steps of 100,000,
        /// for example 1,000,000 then 1,100,000.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail) => 1000000;
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;
        /// <summary>
        /// Ppt uses this ceiling: age plus term must not exceed 69.
        /// </summary>
        public override int MaturityAge() => 69;
        protected override string BonusType => "";
        protected override string FabType => "";
        public override int PremiumRateType => Id;
        /// <summary>
        /// Ten times the annual premium is also the floor that RiskCoverCalculation and SAOnDeath
        /// apply to the death sum.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// The same five modes are offered for every premium paying term, because ppt is ignored.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                Core.Mode.Yly,
                Core.Mode.Hly,
                Core.Mode.Qly,
                Core.Mode.MlyECS,
                Core.Mode.SSS
            };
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
            return Helpers.SaRebate.BimaShree(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 100000;
        }


        protected override int GsvType => 848;
        protected override int GsvBonusType => 848;


        /// <summary>
        /// The maturity breakup comes from the shared guaranteed-addition helper, so it uses this
        /// class's GaRate.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.Proposer, Required = true},
                new RequiredFieldRecord {Field = Field.Mode, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true},
                new RequiredFieldRecord {Field = Field.Loyalty, Required = true},
                new RequiredFieldRecord {Field = Field.PayPremiumForYears, Required = true},

            };
        }

        /// <summary>
        /// Returns the installment due exactly on calculationOn, or 0 on any other date or for a
        /// term outside 14, 16, 18 and 20. Each term pays two equal shares of Sa two years apart
        /// and the remaining share at maturity, and the three add up to 100% (14: 30+30+40, 16:
        /// 35+35+30, 18: 40+40+20, 20: 45+45+10). Paid-up policies get a share reduced by premiums
        /// paid over total premiums. Lapsed policies get nothing.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Status is taken on the installment date itself, so a policy that later becomes paid
            // up is still valued by its status on that day.
            var status = policyDetail.Status(calculationOn);
            long amount = 0;
            if (policyDetail.Term == 14)
            {
                // The dates are compared for exact equality, so callers must pass the anniversary
                // date produced by Helper.AddYears.
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 10) || calculationOn == Helper.AddYears(policyDetail.Doc, 12))
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        // Reduced share, evaluated left to right. Example: Sa 1,000,000, 10
                        // premiums due, 6 paid gives 300,000 / 10 * 6 = 180,000.
                        amount = (long)Math.Round((policyDetail.Sa * 0.3) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        amount = (long)Math.Round(policyDetail.Sa * 0.3);
                    }
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        // Paid-up maturity value is MaturitySA scaled by premiums paid, plus
                        // guaranteed additions and loyalty addition. The true flag is passed to
                        // GaAmount and false to LaAmount.
                        amount = (long)Math.Round(((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        // In force or fully paid: the 40% maturity share plus accrued guaranteed
                        // and loyalty additions. For example, Sa 1,000,000 gives 400,000 plus the
                        // additions.
                        amount = (long)Math.Round((policyDetail.Sa * 0.4) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                }
            }
            else if (policyDetail.Term == 16)
            {
                // For a 16-year term the installments fall at years 12 and 14, which is term minus
                // 4 and term minus 2, as for the other terms.
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 12) || calculationOn == Helper.AddYears(policyDetail.Doc, 14))
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        amount = (long)Math.Round((policyDetail.Sa * 0.35) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        amount = (long)Math.Round(policyDetail.Sa * 0.35);
                    }
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        amount = (long)Math.Round(((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        amount = (long)Math.Round((policyDetail.Sa * 0.3) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                }
            }
            else if (policyDetail.Term == 18)
            {
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 14) || calculationOn == Helper.AddYears(policyDetail.Doc, 16))
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        amount = (long)Math.Round((policyDetail.Sa * 0.4) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        amount = (long)Math.Round(policyDetail.Sa * 0.4);
                    }
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        amount = (long)Math.Round(((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        amount = (long)Math.Round((policyDetail.Sa * 0.2) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                }
            }
            else if (policyDetail.Term == 20)
            {
                if (calculationOn == Helper.AddYears(policyDetail.Doc, 16) || calculationOn == Helper.AddYears(policyDetail.Doc, 18))
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        amount = (long)Math.Round((policyDetail.Sa * 0.45) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        amount = (long)Math.Round(policyDetail.Sa * 0.45);
                    }
                }
                else if (calculationOn == policyDetail.MaturityDate)
                {
                    if (status == PolicyStatus.Paidup)
                    {
                        amount = (long)Math.Round(((MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                    else if (status == PolicyStatus.Lapsed)
                    {
                        amount = 0;
                    }
                    else
                    {
                        // For a 20-year term only 10% of Sa remains at maturity, because 45% was
                        // already paid at each of years 16 and 18.
                        amount = (long)Math.Round((policyDetail.Sa * 0.1) + GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, false));
                    }
                }
            }
            return amount;
        }

        /// <summary>
        /// Builds the three-row payout table: term minus 2, term minus 4, and maturity, sorted by
        /// date.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var ver = new List<PaymentRecord>();
            // The caller's first unpaid premium date is saved here, because the loop below works
            // on a modified copy of that field.
            var fup = policyDetail.Fup;
            try
            {
                // Fup is set to MaxFupPossible so that SurvivalAmount judges status as if premiums
                // were paid to the end. The finally block restores the original Fup, even when
                // SurvivalAmount throws.
                policyDetail.Fup = policyDetail.MaxFupPossible;

                for (var i = 1; i <= 2; i++)
                {
                    // With i equal to 1 and then 2 this gives Doc plus term minus 2, then plus
                    // term minus 4. For term 14 that is year 12, then year 10, so the list is
                    // built out of date order.
                    var x = Helper.AddYears(policyDetail.Doc, policyDetail.Term - (i * 2));
                    ver.Add(new PaymentRecord { Date = x, Amount = SurvivalAmount(policyDetail, x) });
                }

                ver.Add(new PaymentRecord { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });

            }
            finally
            {
                policyDetail.Fup = fup;
            }

            if (ver.Count > 0)
            {
                // Sorting puts the rows in date order, for example years 10, 12 and then maturity
                // for a 14-year term.
                ver = ver.OrderBy(x => x.Date).ToList();
            }

            return ver;
        }

        /// <summary>
        /// Totals the installments already due on or before calculationOn. Each one is recomputed
        /// through SurvivalAmount at its own anniversary. Example: term 16 and calculationOn at
        /// year 13 adds only the year-12 installment. Terms outside the four supported values give
        /// 0.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long sum = 0;
            if (policyDetail.Term == 14)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
                }
            }
            else if (policyDetail.Term == 16)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
                }
            }
            else if (policyDetail.Term == 18)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 14))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 14));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
                }
            }
            else if (policyDetail.Term == 20)
            {
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 16))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 16));
                }
                if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18))
                {
                    sum += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18));
                }
            }
            return sum;
        }


        /// <summary>
        /// GSV is reduced by survival benefits already paid, because those installments have
        /// already returned part of the value. The result is not floored at zero here.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }


        /// <summary>
        /// Offers each term whose age limit the entrant meets: 55 for 14, 51 for 16, 48 for 18 and
        /// 45 for 20. Example: age 50 gives [14, 16]; age 56 gives an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var ver = new List<int>();
            if (policyDetail.Age <= 55)
            {
                ver.Add(14);
            }
            if (policyDetail.Age <= 51)
            {
                ver.Add(16);
            }
            if (policyDetail.Age <= 48)
            {
                ver.Add(18);
            }
            if (policyDetail.Age <= 45)
            {
                ver.Add(20);
            }
            ver.Sort();
            return ver;
        }

        /// <summary>
        /// Allows a single premium paying term of term minus 4, and only when the term is at least
        /// MinTerm and maturity age stays within 69. Example: age 50 with term 18 gives 68 and
        /// returns [14]; age 55 with term 16 gives 71 and returns an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {

            var ver = new List<int>();

            if (MinTerm() <= term)
            {
                if (age + term <= MaturityAge())
                {
                    ver.Add(term - 4);
                }
            }


            return ver;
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

        /// <summary>
        /// This 1.25 multiple of Sa sets the death sum in RiskCoverCalculation and SAOnDeath.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25m;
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
            // Loyalty addition starts at the fifth policy anniversary. LoyaltyAllowed and
            // LaApplicableAfterYears use the same five years.
            return policyDetail.Doc.AddYears(5);
        }

        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            // Both conditions must hold: the date has reached the fifth anniversary, and premiums
            // have been paid for at least five years.
            return LaStartDate(policyDetail) <= calculationOn && !(policyDetail.PremiumPaidInYears < 5);
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
        {
            new LoyaltyBasedOnRecord {Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)"},
            new LoyaltyBasedOnRecord {Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)"},

        };

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs at least two years of premiums and a date strictly before maturity.
            return policyDetail.PremiumPaidInYears >= 2 && calculationOn < policyDetail.MaturityDate;
        }

        /// <summary>
        /// Gives 0.9 for in-force, fully paid, and matured statuses, and 0.8 for paid-up, matured
        /// paid-up, and extended claim concession statuses. Any other status, such as lapsed, keeps
        /// the starting value of 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            var status = policyDetail.Status(calculationOn);
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.Matured:
                    factor = 0.9m;
                    break;
                case PolicyStatus.MaturedPaidup:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    factor = 0.8m;
                    break;
            }
            return factor;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},                
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false},

            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan848Validator();

        protected override IList<string> GetHighlights()
        {
            return new List<string>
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

        public override string HighlightsImage => "moneybackstate.png";


        public override bool IsGaApplicable => true;

        /// <summary>
        /// Guaranteed addition per thousand Sa by completed policy years: 50 for years 0 to 4, 55
        /// for years 5 to 19, and 0 otherwise, including negative values. Example: Sa 1,000,000 in
        /// year 6 accrues 55 * 1,000 = 55,000 for that year.
        /// </summary>
        public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal gaRatePerThousand;
            var yc = policyDetail.YearsCompleted(calculationOn);
            if (yc >= 0 && yc <= 4)
            {
                gaRatePerThousand = 50;
            }
            else if (yc >= 5 && yc <= 19)
            {
                gaRatePerThousand = 55;
            }
            else
            {
                gaRatePerThousand = 0;
            }

            return gaRatePerThousand;
        }

        protected override bool BonusUptoTerm => false;

        /// <summary>
        /// GSV applies only before maturity, after at least one completed year, and with at least
        /// two years of premiums paid.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var valid = false;
            if (calculationOn < policyDetail.MaturityDate)
            {
                if (policyDetail.YearsCompleted(calculationOn) >= 1 && policyDetail.PremiumPaidInYears >= 2)
                {
                    valid = true;
                }
            }
            return valid;
        }
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }
        public override MedicalType MedicalType => MedicalType.Plan849;

        /// <summary>
        /// The value returned is 1.25 times Sa, the same multiple as DeathMultiplier.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail) => policyDetail.Sa * 1.25m;

        protected override string SurrenderTable => "BS";


        /// <summary>
        /// Looks up the factor in table BS by policy term and by Helper.AgeHalfYear measured from
        /// Doc to calculationOn. SsvCalculation divides the result by 100.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int term = policyDetail.Term;
            int age = policyDetail.AgeOnDate(calculationOn);
            var age2 = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            return _surrenderService.SurrenderFactor(SurrenderTable, term, age2);
        }


        /// <summary>
        /// With at least two years of premiums, the paid-up value is MaturitySA scaled by premiums
        /// paid. Example: term 16, Sa 1,000,000 gives MaturitySA 300,000, and with 12 premiums due
        /// and 3 paid the value is 75,000. Otherwise it is 0.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long value = 0;
            decimal yearsCompleted = 0;
            if (policyDetail.MaxFupPossible > policyDetail.Fup)
            {
                yearsCompleted = policyDetail.PremiumPaidInYears;
            }
            else
            {
                yearsCompleted = policyDetail.YearsCompleted(calculationOn);
            }
            if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
            {
                value = (long)Math.Round(MaturitySA(policyDetail) / policyDetail.TotalNoOfPremiums * policyDetail.NoOfPremiumPaid);
            }
            return value;
        }

        /// <summary>
        /// Share of Sa left for maturity after both survival installments: 40%, 30%, 20% or 10% for
        /// terms 14, 16, 18 and 20. Any other term gives 0.
        /// </summary>
        decimal MaturitySA(PolicyDetail policyDetail)
        {
            decimal sa = 0;
            if (policyDetail.Term == 14)
            {
                sa = policyDetail.Sa * 0.4m;
            }
            else if (policyDetail.Term == 16)
            {
                sa = policyDetail.Sa * 0.3m;
            }
            else if (policyDetail.Term == 18)
            {
                sa = policyDetail.Sa * 0.2m;
            }
            else if (policyDetail.Term == 20)
            {
                sa = policyDetail.Sa * 0.1m;
            }
            return sa;
        }
        /// <summary>
        /// Special surrender value is ((paid-up value + GA) * factor / 100, truncated) plus LA,
        /// minus survival benefits paid, floored at 0. It calls base.PaidupValue, not this class's
        /// override. Example: paid-up 200,000, GA 150,000 and factor 60 give 210,000; adding LA
        /// 20,000 gives 230,000; subtracting 300,000 already paid gives 0.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long unit = 0;
            if (policyDetail.PremiumPaidInYears >= 2)
            {
                var paidupValue = base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
                var factor = SurrenderValueFactor(policyDetail, calculationOn);
                var gaAmount = GaAmount(policyDetail, calculationOn, includeFractionYear);
                var laAmount = LaAmount(policyDetail, calculationOn, false);
                var survivalPaid = SurvivalBenefitPaid(policyDetail, calculationOn);
                unit = Math.Max(((long)(((paidupValue + gaAmount) * factor) / 100) + laAmount) - survivalPaid, 0);
            }
            return unit;
        }

        /// <summary>
        /// Death sum: lapsed or paid-up policies get the reduced death value with additions. Other
        /// statuses get the higher of 1.25 times Sa and ten annual premiums, plus bonus, FAB, GA
        /// and LA, plus cover from each rider still within its term.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {

            long sum = 0;
            var onStatus = Status(policyDetail, calculationOn);
            if (onStatus == PolicyStatus.Lapsed || onStatus == PolicyStatus.Paidup)
            {
                sum = DeathPaidupValue(policyDetail, calculationOn, true);
                if (sum > 0)
                {
                    // Additions are added only when the reduced death value is positive, so
                    // policies with under two years of premiums stay at 0.
                    sum += GaAmount(policyDetail, calculationOn, true) + LaAmount(policyDetail, calculationOn, true);
                }
            }
            else
            {
                var fup = policyDetail.Fup;
                // Holds the caller's date. Loyalty and the death multiplier use this original
                // date, while bonus, FAB and GA use the date as shifted below.
                var cOn = calculationOn;


                try
                {
                    if (onStatus == PolicyStatus.Inforce && policyDetail.Fup <= policyDetail.MaxFupPossible)
                    {
                        var yearsCompleted = policyDetail.PremiumPaidInYears;
                        // When Fup is beyond Doc plus the years already paid, Fup is pulled back
                        // to Doc plus one more year than paid.
                        if (policyDetail.Doc.AddYears(yearsCompleted) < policyDetail.Fup)
                        {
                            policyDetail.Fup = policyDetail.Doc.AddYears(yearsCompleted + 1);
                        }

                        if (calculationOn < policyDetail.Fup)
                        {
                            // Moves the accrual date forward to the premium already paid for, so
                            // additions count that paid period.
                            calculationOn = policyDetail.Fup;
                        }

                    }
                    else if (onStatus == PolicyStatus.FullyPaidup)
                    {
                        var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
                        if (calculationOn < policyDetail.MaturityDate)
                        {
                            // A fully paid policy before maturity accrues additions up to the next
                            // policy anniversary.
                            calculationOn = policyDetail.Doc.AddYears(yearsCompleted + 1);
                        }
                    }
                    var bonus = BonusAmount(policyDetail, calculationOn);
                    var fab = FabAmount(policyDetail, calculationOn);
                    var ga = GaAmount(policyDetail, calculationOn, true);
                    var la = LaAmount(policyDetail, cOn, true);
                    sum = (long)Math.Round(sum + (policyDetail.Sa * DeathMultiplier(policyDetail, cOn)), 0);

                    if (policyDetail.Ppt != 1)
                    {
                        // The ten-annual-premium floor uses the premium without riders at Doc and
                        // applies only when Ppt is not 1. Example: Sa 1,000,000 gives 1,250,000,
                        // but an annual premium of 150,000 raises it to 1,500,000.
                        var am1 = Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true), policyDetail.Mode) * 10;
                        sum = Math.Max(sum, am1);
                    }

                    sum += bonus + fab + ga + la;

                }
                finally
                {
                    policyDetail.Fup = fup;
                    // Fup and the calculation date are restored before the rider loop, so rider
                    // cover uses the caller's real date.
                    calculationOn = cOn;
                }

                foreach (var rider in policyDetail.Riders)
                {
                    // A rider counts only from Doc up to, but not including, Doc plus its own
                    // term.
                    if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, rider.Term))
                    {
                        sum += rider.Rider.RiskCover(policyDetail, rider.Member, calculationOn);
                    }
                }

            }
            return sum;

        }

        /// <summary>
        /// The reduced death value is SAOnDeath scaled by premiums paid over total premiums, and it
        /// needs at least two years of premiums. Example: 1,500,000 with 4 of 12 premiums paid
        /// gives 500,000.
        /// </summary>
        long DeathPaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long value = 0;
            if (policyDetail.PremiumPaidInYears >= 2)
            {
                value = (long)Math.Round(((decimal)SAOnDeath(policyDetail, calculationOn) / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid, 0);
            }
            return value;
        }

        /// <summary>
        /// Returns the larger of Sa times the death multiplier, truncated to a whole number, and
        /// ten annual premiums without riders. This floor is applied without checking Ppt.
        /// </summary>
        long SAOnDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var am2 = (long)(policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn));
            var am1 = Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true), policyDetail.Mode) * 10;
            return Math.Max(am2, am1);
        }

        /// <summary>
        /// Chooses the date up to which loyalty addition accrues. Fully paid or matured policies
        /// use a policy anniversary, one year later when death is true, and never past maturity.
        /// In-force policies use the later of Fup and calculationOn for death, and otherwise the
        /// earlier of the two.
        /// </summary>
        protected override DateTime LaUpto(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var laCalculationOn = calculationOn;
            var onStatus = policyDetail.Status(calculationOn);
            if (onStatus == PolicyStatus.FullyPaidup || onStatus == PolicyStatus.Matured)
            {
                laCalculationOn = calculationOn;
                var age = 0;
                if (death)
                {
                    age = Helper.Age(false, policyDetail.Doc, laCalculationOn) + 1;
                }
                else
                {
                    age = Helper.Age(false, policyDetail.Doc, laCalculationOn);
                }
                // Example: calculationOn at 7.5 policy years gives Doc plus 7 years, or Doc plus 8
                // years for death, then capped at MaturityDate by the next line.
                laCalculationOn = policyDetail.Doc.AddYears(age);
                laCalculationOn = new DateTime(Math.Min(laCalculationOn.Ticks, policyDetail.MaturityDate.Ticks));
            }
            else if (onStatus == PolicyStatus.Inforce)
            {
                if (death)
                {
                    laCalculationOn = new DateTime(Math.Max(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
                else
                {
                    laCalculationOn = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
            }
            else
            {
                if (death)
                {
                    laCalculationOn = new DateTime(Math.Max(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
                // For these other statuses the result is the earlier of Fup and calculationOn.
                laCalculationOn = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));

            }
            return laCalculationOn;
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.PaidupInTwoYear(policyDetail, calculationOn);
        }


        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Vesting834(policyDetail);
        }

        public override bool IsMaturityInstallmentsAvailable => true;

        public override DateTime EndDate => new DateTime(2020, 1, 31);

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }

        /// <summary>
        /// Finds the policy year used to look up the loyalty rate. Active or matured statuses count
        /// years from Doc to calculationOn, with one more year for death once that anniversary is
        /// reached. Other statuses count years to Fup, which freezes the year at the last premium
        /// paid.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var onStatus = Status(policyDetail, calculationOn);
            int age = 0;
            if (onStatus == PolicyStatus.Inforce
                || onStatus == PolicyStatus.FullyPaidup
                || onStatus == PolicyStatus.ExtendedClaimConcession
                || onStatus == PolicyStatus.Matured)
            {
                age = Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                {
                    if (calculationOn >= policyDetail.Doc.AddYears(age))
                    {
                        age++;
                    }
                }
            }
            else
            {
                age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            }


            // The year is capped at the term. Example: 16 years on a 14-year term looks up the
            // rate for 14.
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));


        }


    }
}
