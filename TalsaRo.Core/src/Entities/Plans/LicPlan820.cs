/*
 * Defines a 20-year money-back plan built on LicPlan821, keeping that plan's rules except those
 * overridden here. Premiums run for 15 years. Survival amounts fall on exactly the 5th, 10th and
 * 15th anniversaries of Doc and on the maturity date. ReturnSchedule and SurvivalBenefitPaid both
 * build on SurvivalAmount at those exact dates, so the three methods must agree on the same dates.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan820 : LicPlan821, IMoneyback
    {
        #region Constructors

        public LicPlan820(IBasicPremiumService basicPremiumService, IBonusService bonusService,
                          IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
                          ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, 
                          ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, 
                   surrenderGsvService, surrenderGsvBonusService)
        {
        }

        #endregion

        #region Plan Overrides

        public override int Id { get { return 820; } }

        public override string No { get { return "820"; } }

        public override string Name { get { return "New Money Back - 20 Years"; } }

        public override int MaxEntryAge { get { return 50; } }

        public override int MinTerm() { return 20; }

        public override int MaxTerm(PolicyDetail policyDetail) { return 20; }

        public override int PremiumRateType { get { return Id; } }

        /// <summary>
        /// Offers PPT 15 only. The term must be at least MinTerm (20) and age + term must not
        /// exceed the inherited MaturityAge; otherwise the list is empty.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
                result.Add(15);
            return result;
        }

        public override Rules.EntityValidatorBase<PolicyDetail> Validator
        {
            // Each read builds a new validator; no instance is cached.
            get { return new LicPlan820Validator(); }
        }

        /// <summary>
        /// Gives a non-zero amount only when calculationOn exactly equals one of the payment dates;
        /// any other date gives 0.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyStatus = policyDetail.Status(calculationOn);
            var survivalBenefitValue = 0L;

            // Each installment is 20% of Sa, so Sa 100000 pays 20000 at each of the three
            // anniversaries. Nothing is paid if the status on that date is lapsed, paid-up or
            // extended claim concession.
            if (calculationOn == Helper.AddYears(policyDetail.Doc, 5) || calculationOn == Helper.AddYears(policyDetail.Doc, 10) || calculationOn == Helper.AddYears(policyDetail.Doc, 15))
            {
                switch (policyStatus)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        survivalBenefitValue = 0L;
                        break;
                    default:
                        survivalBenefitValue = (long)Math.Round(policyDetail.Sa * 0.20);
                        break;
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // At maturity the payment is 40% of Sa plus vested bonus and FAB, with no status
                // check. For Sa 100000 that is 40000 plus the additions.
                survivalBenefitValue =  (long)Math.Round(policyDetail.Sa * 0.40 + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn));
            }
            return survivalBenefitValue;
        }

        /// <summary>
        /// Temporarily sets Fup to MaxFupPossible so every installment is valued as fully paid. The
        /// finally block restores the caller's Fup.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var result = new List<PaymentRecord>();
            var previousFup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // The loop runs for i = 1, 2 and 3, giving the 5th, 10th and 15th anniversaries.
                // The maturity record follows, so the schedule always has four entries.
                for (int i = 1; i < 4; i++)
                {
                    var dateOfPayment = Helper.AddYears(policyDetail.Doc, i * 5);
                    result.Add(new PaymentRecord()
                               {
                                   Date = dateOfPayment,
                                   Amount = SurvivalAmount(policyDetail, dateOfPayment)
                               });
                }
                result.Add(new PaymentRecord()
                           {
                               Date = policyDetail.MaturityDate,
                               Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                           });
            }
            finally { policyDetail.Fup = previousFup; }
            return result;
        }

        public override int VestingAge { get { return 18; } }

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Entities.Plans.Common.VestingDate.Common(policyDetail);
        }

        #region Calculations

        /// <summary>
        /// Adds the installments whose date is on or before calculationOn, each valued with the
        /// status on its own date. The maturity payment is never included.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var result = 0L;

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 5))
                result += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 5));

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
                result += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 10));

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 15))
                result += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 15));

            return result;
        }

        #endregion

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "An excellent plan with good return on reinvestment.",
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
            get
            {
                return "moneybackstate.png";
            }
        }

        public override DateTime EndDate { get { return new DateTime(2020, 1, 31); } }

        #endregion
    }
}
