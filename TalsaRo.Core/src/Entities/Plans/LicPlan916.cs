/*
 * Defines a plan with Id 916 on top of LicPlanNew, together with its validator. The fixed limits
 * are entry ages 15 to 50, terms of 9, 12 or 15, a ppt of 1, a single mode and Sa in steps of
 * 5000; Term, Ppt and MinSa publish these, and the validator checks them. The value methods build
 * on one another. SurvivalAmount prices each payout date, while ReturnSchedule and
 * SurvivalBenefitPaid walk the three-year anniversaries through it, and GsvCalculation subtracts
 * what SurvivalBenefitPaid reports from the base result. ReturnSchedule briefly changes the
 * caller's PolicyDetail.Fup and restores it afterwards.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan916 : LicPlanNew, IMoneyback
    {
        /// <summary>
        /// All eight services pass to the base constructor unchanged, and the class keeps no fields
        /// of its own. RiderService and LoyaltyService, used below, come from the base.
        /// </summary>
        public LicPlan916(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {

        }

        public override int Id => 916;

        public override string No => "916";

        public override string Name => "New Bima Bachat";

        /// <summary>
        /// The validator does not compare Doc with this date directly. It compares Doc with the
        /// date that Helper.FinancialYearStartDate derives from it.
        /// </summary>
        public override DateTime StartDate => new DateTime(2020, 2, 1);

        /// <summary>
        /// MinEntryAge and MaxEntryAge are read by the validator's AgeBetweenMinAgeAndMaxAge rule
        /// through x.Plan.
        /// </summary>
        public override int MinEntryAge => 15;

        public override int MaxEntryAge => 50;

        public override int MinTerm()
        {
            return 9;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 15;
        }

        /// <summary>
        /// The minimum Sa depends on the term: 9 gives 35000, 12 gives 50000, and 15 or any other
        /// term gives 70000. The validator's SAWithinRange rule reads this through Plan.MinSa.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            if (policyDetail.Term == 9)
            {
                return 35000;
            }
            else if (policyDetail.Term == 12)
            {
                return 50000;
            }
            else if (policyDetail.Term == 15)
            {
                return 70000;
            }
            else
            {
                return 70000;
            }
        }

        /// <summary>
        /// Returning int.MaxValue leaves the upper bound in SAWithinRange open for any int Sa.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// This is the upper limit on age plus term, which Ppt applies. The validator's
        /// MaturityUptoAge rule repeats 65 as a literal.
        /// </summary>
        public override int MaturityAge()
        {
            return 65;
        }

        protected override string BonusType => "";

        protected override string FabType => "";

        protected override int RiskCoverTimesOfAnnualPremium => 7;

        public override int PremiumRateType => 816;

        /// <summary>
        /// Only Single is returned, whatever ppt is passed. The validator also accepts Mode.All
        /// besides the entries in this list.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { TalsaRo.Core.Mode.Single };
        }

       
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// The rebate is a negative amount: a percentage of the basic premium, chosen by term and
        /// Sa band. An Sa below a term's first band, any term other than 9, 12 or 15, or a null
        /// policyDetail gives 0. For example, term 12 with Sa 200000 takes the -6% branch, so a
        /// basic premium of 50000 yields -3000.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal returnValue = 0;

            if (policyDetail != null)
            {
                // The basic premium is computed once before the branches, and whichever band
                // matches reuses it.
                decimal basicPremium = BasicPremium(policyDetail.Age, policyDetail.Term, 0, policyDetail.Ppt, 1, policyDetail.Sa);

                if (policyDetail.Term == 9)
                {
                    if (policyDetail.Sa >= 75000 && policyDetail.Sa < 150000)
                    {
                        returnValue = basicPremium * -0.06M;
                    }
                    else if (policyDetail.Sa >= 150000)
                    {
                        returnValue = basicPremium * -0.08M;
                    }
                }
                else if (policyDetail.Term == 12)
                {
                    if (policyDetail.Sa >= 100000 && policyDetail.Sa < 200000)
                    {
                        returnValue = basicPremium * -0.04M;
                    }
                    else if (policyDetail.Sa >= 200000)
                    {
                        returnValue = basicPremium * -0.06M;
                    }
                }
                else if (policyDetail.Term == 15)
                {
                    if (policyDetail.Sa >= 150000 && policyDetail.Sa < 300000)
                    {
                        returnValue = basicPremium * -0.03M;
                    }
                    else if (policyDetail.Sa >= 300000)
                    {
                        returnValue = basicPremium * -0.05M;
                    }
                }
            }

            return returnValue;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable => "";

        protected override int GsvType => 0;

        protected override int GsvBonusType => 0;

        /// <summary>
        /// A loan needs at least one completed policy year, and LoanFactor fixes the ratio at 0.9
        /// whatever the date.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 1;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.9M;
        }

        /// <summary>
        /// The DAB rider is added automatically and the term rider is optional; neither is inbuilt.
        /// Both are looked up through RiderService, so each call builds a new list.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>() {
                new RiderApplicable(){
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false
                },
                new RiderApplicable(){
                    Rider = RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt = false
                },
            };
        }

        /// <summary>
        /// Each read of this property creates a new validator instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan916Validator();

        /// <summary>
        /// The maturity breakup is built by the PremiumWithLoyalty helper, which receives this plan
        /// object.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.PremiumWithLoyalty(this, policyDetail);
        }

        /// <summary>
        /// Holder, Term, Sa and Loyalty are the inputs marked as required.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord { Field = Field.Holder, Required = true},
                new RequiredFieldRecord { Field = Field.Term, Required = true},
                new RequiredFieldRecord { Field = Field.Sa, Required = true},
                new RequiredFieldRecord { Field = Field.Loyalty, Required = true},
            };
        }

        /// <summary>
        /// Gsv is allowed on any date from Doc up to, but not including, MaturityDate.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool returnValue = false;

            if (calculationOn < policyDetail.MaturityDate && calculationOn >= policyDetail.Doc && policyDetail.YearsCompleted(calculationOn) >= 0)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// The factor is 0.75 when Helper.Age from Doc to calculationOn returns 0, so that the +1
        /// gives 1; any other result gives 0.9.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 == 1)
            {
                return 0.75M;
            }
            else
            {
                return 0.9M;
            }
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        /// <summary>
        /// Two loyalty bases are offered for selection, each with an id and a display name: yearly
        /// Sa and one-time Sa.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>()
        {
            new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)"},
            new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)"},
        };

        /// <summary>
        /// The result ignores calculationOn and includeFractionYear. It is always the rider-free
        /// premium priced at Doc, truncated to long.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return (long)PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
        }

        /// <summary>
        /// SsvCalculation is returned only when Doc &lt;= calculationOn &lt; MaturityDate. Outside
        /// that window, including on MaturityDate itself, the result is 0.
        /// </summary>
        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long returnValue = 0;

            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
                var premium = policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);

                returnValue = SsvCalculation(policyDetail, calculationOn, includeFractionYear);
            }
            else
            {
                returnValue = 0;
            }

            return returnValue;
        }

        /// <summary>
        /// The percentage factor is looked up by policy duration, rounded down to whole quarters.
        /// DateTimeSpan.CompareDates splits the gap into years and months, and the months are cut
        /// to a multiple of 3. For example, 2 years 7 months gives schedule 2, so totalMonths is 24
        /// + 6 = 30 and the factor is 97.75.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var dts = DateTimeSpan.CompareDates(policyDetail.Doc, calculationOn);
            var schedule = dts.Months / 3;
            var totalMonths = dts.Years * 12 + (schedule * 3);

            // The first year stays at 70. After that, the factor rises each quarter within a
            // three-year block and drops back at 36, 72, 108 and 144 months. A duration of 180
            // months or more falls to default and gives 0.
            switch (totalMonths)
            {
                case 0:
                    return 70;
                case 3:
                    return 70;
                case 6:
                    return 70;
                case 9: return 70;
                case 12: return 90.25M;
                case 15: return 91.50M;
                case 18: return 92.75M;
                case 21: return 94.00M;
                case 24: return 95.25M;
                case 27: return 96.50M;
                case 30: return 97.75M;
                case 33: return 99.00M;
                case 36: return 84.00M;
                case 39: return 85.25M;
                case 42: return 86.5M;
                case 45: return 87.75M;
                case 48: return 89.00M;
                case 51: return 90.25M;
                case 54: return 91.50M;
                case 57: return 92.75M;
                case 60: return 94.00M;
                case 63: return 95.25M;
                case 66: return 96.50M;
                case 69: return 97.75M;
                case 72: return 83.00M;
                case 75: return 84.25M;
                case 78: return 85.50M;
                case 81: return 86.75M;
                case 84: return 88.00M;
                case 87: return 89.25M;
                case 90: return 90.50M;
                case 93: return 91.75M;
                case 96: return 93.00M;
                case 99: return 94.25M;
                case 102: return 95.50M;
                case 105: return 96.75M;
                case 108: return 82.00M;
                case 111: return 83.00M;
                case 114: return 84.00M;
                case 117: return 85.00M;
                case 120: return 86.00M;
                case 123: return 87.00M;
                case 126: return 88.00M;
                case 129: return 89.00M;
                case 132: return 90.25M;
                case 135: return 91.50M;
                case 138: return 92.75M;
                case 141: return 94.00M;
                case 144: return 81.00M;
                case 147: return 82.50M;
                case 150: return 84.00M;
                case 153: return 85.50M;
                case 156: return 87.00M;
                case 159: return 88.50M;
                case 162: return 90.00M;
                case 165: return 91.50M;
                case 168: return 93.00M;
                case 171: return 94.50M;
                case 174: return 96.00M;
                case 177: return 97.50M;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// For each anniversary of Doc at years 3, 6, 9 and 12 already reached by calculationOn,
        /// this adds SurvivalAmount evaluated on that anniversary. Whether a payout counts
        /// therefore depends on the status at that date, not at calculationOn.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long returnValue = 0;

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 3))
            {
                returnValue += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 3));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 6))
            {
                returnValue += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 6));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 9))
            {
                returnValue += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 9));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 12))
            {
                returnValue += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 12));
            }

            return returnValue;
        }

        /// <summary>
        /// The base Gsv is reduced by the survival payouts due up to calculationOn. For example, a
        /// base of 90000 after two payouts of 15000 gives 60000.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Builds the payout timeline: each third anniversary before MaturityDate, then the
        /// maturity payout. Term 9 gives years 3 and 6 plus maturity, term 12 gives 3, 6 and 9 plus
        /// maturity, and term 15 gives 3, 6, 9 and 12 plus maturity, because the loop stops after
        /// schedule 4.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            List<PaymentRecord> returnValue = new List<PaymentRecord>();

            var originalFup = policyDetail.Fup;

            try
            {
                // SurvivalAmount gates each payment on policyDetail.Status, so Fup is set to
                // MaxFupPossible for this projection. The finally block puts the caller's value
                // back even if a call throws, because this object belongs to the caller.
                policyDetail.Fup = policyDetail.MaxFupPossible;

                for (int schedule = 1; schedule < 5; schedule++)
                {
                    var vestingDate = Helper.AddYears(policyDetail.Doc, schedule * 3);

                    // An anniversary on or after maturity is left to the separate maturity entry
                    // added after the loop, so that date is not listed twice.
                    if (vestingDate >= policyDetail.MaturityDate)
                    {
                        break;
                    }

                    returnValue.Add(new PaymentRecord()
                    {
                        Date = vestingDate,
                        Amount = SurvivalAmount(policyDetail, vestingDate)
                    });
                }

                returnValue.Add(new PaymentRecord()
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                policyDetail.Fup = originalFup;
            }
            return returnValue;
        }

        /// <summary>
        /// The candidates are 9, 12 and 15, in steps of 3, and each is kept only where IsTermValid
        /// accepts it for this policy.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            List<int> returnValue = new List<int>();

            for (int i = 9; i <= 15; i += 3)
            {
                if (IsTermValid(policyDetail, i))
                {
                    returnValue.Add(i);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A ppt of 1 is the only option, and it is offered only when term &gt;= MinTerm and age +
        /// term &lt;= MaturityAge. For example, age 52 with term 15 gives 67, which exceeds 65, so
        /// the list is empty. accumulationTerm and survivalBenefitOption are not read.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> returnValue = new List<int>();

            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                returnValue.Add(1);
            }

            return returnValue;
        }

        /// <summary>
        /// Commission comes from the shared single-premium helper, and BonusCommissionRate below is
        /// always 0.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        public override MedicalType MedicalType => MedicalType.Plan849;

        /// <summary>
        /// The result is Sa minus the rider-free premium priced at Doc. For example, Sa 100000 with
        /// a premium of 80000 gives 20000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return policyDetail.Sa - policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
        }

        /// <summary>
        /// Computes the payout for one date. The Lapsed, Paidup and ExtendedClaimConcession
        /// statuses pay 0. Otherwise, maturity pays the premium at Doc plus LaAmount, and the
        /// anniversaries at years 3, 6, 9 and 12 each pay 15% of Sa, rounded; for example, Sa
        /// 200000 gives 30000. Any other date gives 0, so callers must pass the exact payout dates.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            long returnValue = 0;

            switch (status)
            {
                case PolicyStatus.Lapsed:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    returnValue = 0;
                    break;
                default:
                    // Maturity is checked first, so an anniversary that falls on MaturityDate is
                    // paid as maturity rather than as a 15% payout.
                    if (calculationOn == policyDetail.MaturityDate)
                    {
                        returnValue = (long)(PremiumWithoutRider(policyDetail, policyDetail.Doc,0, true)) + LaAmount(policyDetail, policyDetail.MaturityDate, false);
                    }
                    else if (
                        calculationOn == Helper.AddYears(policyDetail.Doc, 3) ||
                        calculationOn == Helper.AddYears(policyDetail.Doc, 6) ||
                        calculationOn == Helper.AddYears(policyDetail.Doc, 9) ||
                        calculationOn == Helper.AddYears(policyDetail.Doc, 12)
                        )
                    {
                        returnValue = (long)Math.Round(policyDetail.Sa * 0.15);
                    }
                    break;
            }

            return returnValue;
        }


        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateOthers(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// The result is 0 before Doc, and from maturity on it is whatever RiskCoverAfterMaturity
        /// returns. Between those dates it is Sa times DeathMultiplier, plus LaAmount once 5 years
        /// are completed. That total is raised to at least 125% of the premium at Doc, and cover is
        /// then added for each rider still within its own term.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long returnValue = 0;

            if (calculationOn < policyDetail.Doc)
            {
                return 0;
            }

            if (calculationOn >= policyDetail.MaturityDate)
            {
                return RiskCoverAfterMaturity(policyDetail, calculationOn);
            }

            long la = 0;

            if (policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                la = LaAmount(policyDetail, calculationOn, true);
            }

            returnValue = (long)(Math.Round((returnValue + policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn) + la), 0));

            // For example, a premium of 80000 gives a floor of 100000, which replaces any smaller
            // computed cover.
            decimal paidUpValue = Math.Round(policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true) * 1.25M);

            returnValue = Math.Max(returnValue, (long)paidUpValue);

            // Rider cover is added after the floor is applied, so the floor never absorbs it.
            foreach (var rider in policyDetail.Riders)
            {
                if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, rider.Term))
                {
                    returnValue += rider.Rider.RiskCover(policyDetail, rider.Member, calculationOn);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// On death, loyalty needs 5 completed years. Otherwise it is allowed only when
        /// calculationOn is exactly MaturityDate.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if (death)
            {
                if (policyDetail.YearsCompleted(calculationOn) >= 5)
                {
                    return true;
                }

                return false;
            }
            else
            {
                if (policyDetail.MaturityDate == calculationOn)
                {
                    return true;
                }

                return false;
            }
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Single Premium Money Back Plan",
                "Short term financial needs can be fulfilled.",
                "A portion of Sum Assured is paid as a percentage once in every 3 years.",
                "Life risk cover for the entire sum assured even after payment of survival benefit.",
                "Loyalty Addition Payable if any.",
                "Survival Benefit already paid, if any, is not deducted in case of death claim."
            };
        }

        public override string HighlightsImage => "moneybackstate.png";
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// The age passed on is the duration from Doc given by Helper.Age. Inforce, FullyPaidup,
        /// ExtendedClaimConcession and Matured measure it to calculationOn, and on death add one
        /// when calculationOn &gt;= Doc.AddYears(age1); every other status measures it to Fup. The
        /// value is capped at Term, so 16 with term 15 looks up 15.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            int age = 0;

            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    var age1 = Helper.Age(false, policyDetail.Doc, calculationOn);
                    if (death)
                    {
                        if (calculationOn >= policyDetail.Doc.AddYears(age1))
                        {
                            age1++;
                        }
                    }

                    age = age1;
                    break;
                default:
                    age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                    break;
            }

            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));

        }
        /// <summary>
        /// Five years is the same threshold that RiskCover and LoyaltyAllowed use before loyalty
        /// counts on death.
        /// </summary>
        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
    }

    /// <summary>
    /// Each rule is registered under a key, with a Specification predicate, a message and the field
    /// it reports against. Several rules ask the plan for its limits, while others repeat 15 and 65
    /// as literals.
    /// </summary>
    public class LicPlan916Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan916Validator() : base()
        {
            // A Doc equal to DateTime.MinValue fails this rule.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date",
                "Plan"));
            // This checks AgeLastBirthday separately, next to the Age range rule below.
            AddValidation("AgeMoreThan15LB",
                new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 15),
                "Minimum Age must be >= 15 years last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 15 years completed and 50 near birthday", "HolederDob"));
            // This repeats MaturityAge's 65 as a literal, measured with Age.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 65),
                "Max Maturity Age must be 65 years (near birthday)", "Term"));
            // The Term and Ppt rules pass when the value appears in the plan's own allowed list,
            // so they follow Term() and Ppt() rather than fixed numbers.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0),
               "Term must be 9, 12 or 15", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                "PPT must be 1", "Ppt"));
            // Mode.All is accepted in addition to the modes the plan returns for the chosen ppt.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                "Sum Assured should be >= 35,000 for term 9, 50,000 for term 12 and 70000 for term 15", "Sa"));
            // Sa must be an exact multiple of SaMultipleOf. The message formats a literal 5000
            // rather than reading the plan.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                string.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }
    }
}
