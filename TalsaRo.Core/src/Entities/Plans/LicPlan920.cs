/*
 * Defines plan 920 as a variant of LicPlan921 with a fixed 20-year term, a 15-year PPT, entry age
 * up to 50 and its own validator; every other member is inherited. Its own logic is the survival
 * benefit. SurvivalAmount pays 20% of Sa on the 5th, 10th and 15th anniversaries of Doc, and 40%
 * of Sa plus VestedBonus and FabAmount at MaturityDate. ReturnSchedule lists those four payments,
 * and SurvivalBenefitPaid adds up the anniversary payments already due; both call SurvivalAmount
 * for each date.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Plans.Common;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan920 : LicPlan921, IMoneyback
    {
        public LicPlan920(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }
        public override int Id
        {
            get { return 920; }
        }
        public override string No { get { return "920"; } }

        public override string Name
        {
            get { return "New Money Back - 20 Years"; }
        }

        public override int MaxEntryAge
        {
            get { return 50; }
        }

        public override int MinTerm()
        {
            return 20;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }

        public override int PremiumRateType
        {
            get { return 820; }
        }

        /// <summary>
        /// Offers PPT 15 only when term reaches MinTerm() of 20 and entry age plus term is within
        /// the inherited MaturityAge(); otherwise it returns an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var lst = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
                lst.Add(15);
            return lst;
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return new LicPlan920Validator(); }
        }
        /// <summary>
        /// Pays only when calculationOn equals one of the exact dates; any other date returns 0.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            var survivalAmount = 0L;
            if ((calculationOn == Helper.AddYears(policyDetail.Doc, 5))
                || (calculationOn == Helper.AddYears(policyDetail.Doc, 10))
                || (calculationOn == Helper.AddYears(policyDetail.Doc, 15)))
            {
                // On the anniversary dates, a Lapsed, Paidup or ExtendedClaimConcession status
                // pays nothing, and every other status pays 20% of Sa. For example, Sa 100000 pays
                // 20000 at years 5, 10 and 15.
                switch (status)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        survivalAmount = 0;
                        break;
                    default:
                        survivalAmount = (long)System.Math.Round(policyDetail.Sa * 0.20);
                        break;
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // The maturity branch does not check the status. Example: Sa 100000 gives 40000
                // plus the vested bonus plus FabAmount, rounded to a whole number.
                survivalAmount = (long)System.Math.Round(policyDetail.Sa * 0.40
                                                         + VestedBonus(policyDetail, calculationOn) 
                                                         + FabAmount(policyDetail, calculationOn));
            }
            
            return survivalAmount;
        }

        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var retVal = new List<PaymentRecord>();
            var userFup = policyDetail.Fup;
            try
            {
                // The schedule is built with Fup set to MaxFupPossible. The caller's Fup is saved
                // first and put back in finally, even if SurvivalAmount throws.
                policyDetail.Fup = policyDetail.MaxFupPossible;

                // i running from 1 to 3 gives the anniversaries at 5, 10 and 15 years after Doc;
                // the maturity payment is added after the loop.
                for (int i = 1; i < 4; i++)
                {
                    var d = Helper.AddYears(policyDetail.Doc, i * 5);
                    retVal.Add(new PaymentRecord()
                    {
                        Date = d,
                        Amount = SurvivalAmount(policyDetail, d)
                    });
                }
                retVal.Add(new PaymentRecord()
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                policyDetail.Fup = userFup;
            }

            return retVal;
        }

        public override int VestingAge
        {
            get { return 18; }
        }

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Entities.Plans.Common.VestingDate.Common(policyDetail);
        }

        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var retVal = 0L;
            // Each anniversary that calculationOn has reached adds the SurvivalAmount for that
            // date, so the status on each date applies. For example, with Sa 100000 and a date
            // between years 10 and 15, the result is 40000 if neither payment was blocked by
            // status.
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 5))
                retVal += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 5));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
                retVal += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 15))
                retVal += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 15));
            return retVal;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>() { "An excellent plan with good return on reinvestment.",
                "Short term financial needs can be fulfilled.",
                "Premium to be paid till 15 yrs or death of the policy holder, whichever is earlier.",
                "A portion of Sum Assured is paid as a percentage once in every 5 years.",
                "Life risk cover for the entire sum assured even afer payment of survival benefit.",
                "Bonus is given for the full sum assured amount.",
                "Survival Benefit already paid, if any, is not deducted in case of death claim."
            };
        }

        public override string HighlightsImage
        {
            get { return "moneybackstate.png"; }
        }
    }
}
