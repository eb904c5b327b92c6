/*
 * Defines plan 821, a 25-year money-back plan: ages 13 to 45, term 25, PPT 20, minimum Sa 100000
 * in steps of 5000, and maturity age 70. SurvivalAmount pays 15% of Sa on the 5th, 10th, 15th and
 * 20th anniversaries of Doc, and 40% plus vested bonus and FAB on MaturityDate. ReturnSchedule
 * lists these payouts. SurvivalBenefitPaid totals the instalments already due, so PaidupValue and
 * GsvCalculation can deduct them from the base-class figures. Tax, rebates, commission, backdating
 * and the death and disability cash flows are delegated to shared helpers.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using System.Collections.Generic;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan821 : LicPlanNew , IMoneyback
	{
        public LicPlan821 (IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base (basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            
		}

        public override int Id
        {
            get
            {
                return 821;
            }
        }

        public override string No
        {
            get
            {
                return "821";
            }
        }

        public override string Name
        {
            get
            {
                return "New Money Back - 25 Years";
            }
        }

        /// <summary>
        /// The validator's DocLessThanPlanStartDate rule derives its lower Doc bound from this date
        /// through Helper.FinancialYearStartDate.
        /// </summary>
        public override DateTime StartDate
        {
            get
            {
                return new DateTime(2014, 1, 6);
            }
        }

        public override int MinEntryAge
        {
            get
            {
                return 13;
            }
        }

        public override int MaxEntryAge
        {
            get
            {
                return 45;
            }
        }

        public override int MinTerm ()
        {
            return 25;
        }

        public override int MaxTerm (PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa (PolicyDetail policyDetail)
        {
            return 100000;
        }

        public override int MaxSa (PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        public override int MaturityAge ()
        {
            return 70;
        }

        /// <summary>
        /// Bonus lookups use the key "820", not this plan's Id.
        /// </summary>
        protected override string BonusType
        {
            get
            {
                return "820";
            }
        }

        protected override string FabType
        {
            get
            {
                return "MBP";
            }
        }

        override protected int RiskCoverTimesOfAnnualPremium
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Premium rates are keyed by this plan's own Id, 821.
        /// </summary>
        public override int PremiumRateType
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// Offers a single PPT of 20 when term is at least MinTerm (25) and age plus term stays
        /// within MaturityAge (70); otherwise the list is empty. accumulationTerm and
        /// survivalBenefitOption are not used. For example, age 45 with term 25 gives 70 and yields
        /// [20], while age 46 yields [].
        /// </summary>
        protected override IList<int> Ppt (int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();

            if (MinTerm () <= term && (age + term) <= MaturityAge ())
            {
                ppts.Add (20);
            }

            return ppts;
        }

        /// <summary>
        /// The list is the same for every ppt. The validator's mode rule checks the chosen mode
        /// against it.
        /// </summary>
        public override IList<Mode> Mode (int ppt)
        {
            return new List<Mode>
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly,
                TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.MlyECS,
                TalsaRo.Core.Mode.SSS
            };
        }

        protected override decimal ServiceTaxRate (PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.NewEndowment(policyDetail, calculationOn);
        }

        public override int SaMultipleOf (PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable 
        {
            get
            {
                return "1";
            }
        }

        /// <summary>
        /// A loan needs at least three years of premiums paid; calculationOn plays no part.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// Maps the status on calculationOn to a factor: 0.9 for in-force or fully paid-up; 0.8 for
        /// matured paid-up, paid-up or extended claim concession; 0 for any other status, such as
        /// lapsed.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor = 0M;

            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                loanFactor = 0.9M;
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                loanFactor = 0.8M;
            }

            return loanFactor;
        }

        /// <summary>
        /// The DAB rider is auto-added; the term and CIN riders are offered but not added by
        /// default, and none is inbuilt. Each call looks the riders up again through RiderService.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            { 
                new RiderApplicable () { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false }, 
                new RiderApplicable () { Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false },
                new RiderApplicable () { Rider = RiderService.FindRiderById(Constants.CinRiderId), AutoAdd = false, Inbuilt = false }
            };
        }

        /// <summary>
        /// Each access creates a new validator instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return new LicPlan821Validator(); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields ()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord () { Field = Field.Holder, Required = true },
				new RequiredFieldRecord () { Field = Field.Mode, Required = true },
                new RequiredFieldRecord () { Field = Field.Sa, Required = true }
            };
        }

        /// <summary>
        /// Pays only on exact dates: the four anniversaries and MaturityDate. Any other
        /// calculationOn yields 0. For Sa 100000 that is 15000 four times, plus 40000 with bonus
        /// and FAB at maturity, so the guaranteed parts add up to Sa.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {

            PolicyStatus status = policyDetail.Status(calculationOn);
            long survivalAmount = 0;
            if (calculationOn == Helper.AddYears(policyDetail.Doc, 5) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 10) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 15) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 20))
            {
                // At an anniversary, a lapsed, paid-up or extended-claim-concession policy gets
                // nothing; every other status gets the 15% instalment.
                switch(status) {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
					case PolicyStatus.ExtendedClaimConcession:
                        survivalAmount = 0;
                        break;
                    default:
                        // Sa times a double is rounded to a whole amount. For Sa that passes
                        // SAMultipleOf the share is already whole, since 5000 × 0.15 = 750.
                        survivalAmount = (long)Math.Round(policyDetail.Sa * 0.15);
                        break;
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                survivalAmount = (long)Math.Round(policyDetail.Sa * 0.4 +
                           VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn));
            }
           
            return survivalAmount;

        }

		#region benefits

		#region Sur


        /// <summary>
        /// Produces five records: the instalments at years 5, 10, 15 and 20, then the maturity
        /// payout. Each is valued by SurvivalAmount on its own date.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule (PolicyDetail policyDetail)
        {
            var returnSchedule = new List<PaymentRecord>();

            var fup = policyDetail.Fup;
            try
            {
                // Each payout is evaluated with Fup set to MaxFupPossible instead of the caller's
                // value. The finally block restores the caller's Fup even if a calculation throws.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // i runs from 1 to 4, giving years 5, 10, 15 and 20; the maturity record is added
                // separately after the loop.
                for (int i = 1; i < 5; i++)
                {
                    var getDate = Helper.AddYears(policyDetail.Doc, i * 5);
                    returnSchedule.Add(new PaymentRecord()
                    {
                        Date = getDate,
                        Amount = SurvivalAmount(policyDetail, getDate)
                    });
                }
                returnSchedule.Add(new PaymentRecord()
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                policyDetail.Fup = fup;
            }

            return returnSchedule;
        }


        public override int VestingAge
        {
            get
            {
                return 18;
            }
        }

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Common(policyDetail);
        }


        /// <summary>
        /// Subtracts the survival instalments already due. For example, after the 10th anniversary
        /// of an Sa 100000 policy that was not lapsed, paid-up or under concession on either
        /// anniversary, 30000 comes off the base paid-up value.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.PaidupValue(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

        /// <summary>
        /// Adds each anniversary instalment dated on or before calculationOn. Each is valued at its
        /// own anniversary, so one that fell due while the policy was lapsed or paid-up adds 0. The
        /// maturity payout is never counted.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var benefitPaid = 0L;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 5))
            {
                benefitPaid = benefitPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 5));
            }

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
            {
                benefitPaid = benefitPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));
            }

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 15))
            {
                benefitPaid = benefitPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 15));
            }

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20))
            {
                benefitPaid = benefitPaid + SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20));
            }

            return benefitPaid;
        }

        /// <summary>
        /// Applies the same survival-benefit deduction to the base GSV.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }

		#endregion

		#endregion

        public override decimal CommissionRate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2075(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate (PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// 125% of Sa, for example 125000 for Sa 100000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return policyDetail.Sa * 1.25M;
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return TalsaRo.Core.Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        /// <summary>
        /// Fixed at 1.25 whatever the status or date.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25M;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "An excellent plan with good return on reinvestment.",
                "Short term financial needs can be fulfilled.",
                "Premium to be paid till 20 yrs or death of the policy holder, whichever is earlier.",
                "A portion of Sum Assured is paid as a percentage once in every 5 years.",
                "Life risk cover for the entire sum assured even afer payment of survival benefit.",
                "Bonus is given for the full sum assured amount.",
                "Survival Benefit already paid, if any, is not deducted in case of death claim."
            };
        }

        override public string HighlightsImage
        {
            get
            {
                return "moneybackstate.png";
            }
        }


        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2020, 1, 15);
            }
        }

        public override bool IsMaturityInstallmentsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// GSV and GSV-bonus lookups both use key 814 rather than this plan's Id.
        /// </summary>
        protected override int GsvType
        {
            get
            {
                return 814;
            }
        }

        protected override int GsvBonusType
        {
            get
            {
                return 814;
            }
        }
    }
}
