/*
 * Defines plan 917 as a single-premium endowment by overriding LicPlanNew members. The fixed
 * limits are entry age 0 to 65, term 10 to 25, maturity age 75, and Sa from 50000 in steps of
 * 5000, with a one-year PPT and Single mode only. The constructor passes every service straight to
 * the base class, which calls these overrides. RiskCover is the main computed member: it picks a
 * phase from Doc, RiskStartDate and MaturityDate, then combines Sa, bonus and FabAmount, applies a
 * floor of 1.25 times the premium, and adds rider cover. Term narrows the base term list for young
 * holders, and LicPlan917Validator checks a PolicyDetail against the same limits.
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
    public class LicPlan917 : LicPlanNew, IEndowment
    {
        public LicPlan917(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }
        public override int Id
        {
            get { return 917; }
        }
        public override string No { get { return "917"; } }
        public override string Name { get { return "Single Premium Endowment Plan"; } }
        public override DateTime StartDate
        {
            get { return new DateTime(2020, 02, 01); }
        }

        public override int MinEntryAge
        {
            get { return 0; }
        }

        public override int MaxEntryAge
        {
            get { return 65; }
        }
        public override int MinTerm()
        {
            return 10;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            // int.MaxValue leaves Sa with no practical upper bound, so the Sa range rule in the
            // validator in effect checks only the 50000 minimum.
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType
        {
            get { return "917"; }
        }

        protected override string FabType
        {
            get { return "ENP"; }
        }
        public override MedicalType MedicalType
        {
            get
            {
                return MedicalType.Plan849;
            }
        }

        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 0; }
        }

        public override int PremiumRateType
        {
            get { return 817; }
        }

        /// <summary>
        /// Returns {1} when term is at least MinTerm() and entry age plus term stays within
        /// MaturityAge(); otherwise it returns an empty list, so no PPT is offered. Example: age 60
        /// with term 15 reaches 75 and yields {1}, while age 61 with term 15 reaches 76 and yields
        /// an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var lst = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
                lst.Add(1);
            return lst;
        }

        /// <summary>
        /// Only Single mode is offered, whatever ppt is passed.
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
            return decimal.Zero;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.NewSinglePremiumEndowment(policyDetail, calculationOn);
        }
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable
        {
            get { return "1"; }
        }

        protected override int GsvType
        {
            get { return 0; }
        }

        protected override int GsvBonusType
        {
            get { return 817; }
        }

        /// <summary>
        /// A loan becomes available once at least one full policy year is completed as of
        /// calculationOn.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 1;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.9m;
        }

        /// <summary>
        /// Builds a new list on each call and looks up each rider by id through RiderService. The
        /// Dab rider is marked AutoAdd, while the term rider has to be chosen.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.TermRiderNewId), AutoAdd = false, Inbuilt = false}
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // A new validator instance is created on each read.
            get { return new LicPlan917Validator(); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }


        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }
 
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>() {
                new RequiredFieldRecord{Field = Field.Holder, Required = true},
                new RequiredFieldRecord{Field = Field.Term, Required = true},
                new RequiredFieldRecord{Field = Field.Sa, Required = true}
            };
        }

        /// <summary>
        /// GSV is allowed only strictly before PolicyExpiryDate; on that date or later the result
        /// is false.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return calculationOn < PolicyExpiryDate(policyDetail);
        }
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
          
            // A result of 0 from Helper.Age(false, Doc, calculationOn) selects 0.75, and any other
            // result selects 0.9. This matches the 75% and 90% figures in GetHighlights.
            if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 == 1)
                return 75m / 100m;
            return 0.9m;
          
        
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

      

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            // Sa minus the premium without rider at Doc. For example, Sa 100000 with a premium of
            // 90000 gives 10000; the result is negative if the premium exceeds Sa.
            return policyDetail.Sa - policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc);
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
        /// Works in phases. Before Doc the result is 0, from Doc until RiskStartDate it is
        /// RiskCoverBeforeRiskDate, and on or after MaturityDate it is RiskCoverAfterMaturity. Only
        /// between those points is the Sa, bonus and FabAmount formula used.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var risk = 0L;
            if (calculationOn < policyDetail.Doc)
                return 0;
            if (calculationOn >= policyDetail.Doc && calculationOn < RiskStartDate(policyDetail))
                return RiskCoverBeforeRiskDate(policyDetail, calculationOn);
            if (calculationOn >= policyDetail.MaturityDate)
                return RiskCoverAfterMaturity(policyDetail, calculationOn);
            var originalCalculationOn = calculationOn;
            try
            {
                var completedYears = policyDetail.YearsCompleted(calculationOn);
                // When the anniversary for the completed years has been reached, calculationOn
                // moves to the next anniversary, so bonus and FabAmount are taken as of the end of
                // the current policy year.
                if (policyDetail.Doc.AddYears(completedYears) <= calculationOn)
                    calculationOn = policyDetail.Doc.AddYears(completedYears + 1);
                var bonusAmount = BonusAmount(policyDetail, calculationOn);
                var fabAmount = FabAmount(policyDetail, calculationOn);
                // DeathMultiplier still uses the original date, not the moved one. Because risk
                // starts at 0, the sum is Sa times the multiplier plus bonus plus FabAmount. For
                // example, Sa 100000 with multiplier 1, bonus 5000 and FabAmount 0 gives 105000.
                risk = (long)System.Math.Round(risk + policyDetail.Sa * DeathMultiplier(policyDetail, originalCalculationOn)
                    + bonusAmount + fabAmount);
            }
            finally
            {
                // Restores the caller's date so that the rider loop below tests rider terms
                // against the real calculationOn.
                calculationOn = originalCalculationOn;
            }
            // The cover never falls below 1.25 times the single premium. For example, a premium of
            // 90000 gives a floor of 112500, which replaces 105000.
            risk =
            (long)System.Math.Max(
                System.Math.Round(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true) * 1.25m), risk);
            // Each rider adds its own RiskCover only while calculationOn falls between Doc and Doc
            // plus that rider's Term.
            foreach (var r in policyDetail.Riders)
                if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, r.Term))
                    risk += r.Rider.RiskCover(policyDetail, r.Member, calculationOn);
            return risk;
        }

        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc)
                return 0;
            // The (long) cast drops any fractional part of the premium.
            return (long) PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
        }

        /// <summary>
        /// Uses the age at Doc. Ages 0 to 6 start risk two years after Doc, age 7 starts it one
        /// year after Doc (8 minus 7), and every other age starts it at Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = Age(policyDetail, policyDetail.Doc);
            if (age >= 0 && age <= 6)
                return policyDetail.Doc.AddYears(2);
            if (age >= 7 && age < 8)
                return policyDetail.Doc.AddYears(8-age);
            return policyDetail.Doc;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>() { "Single premium life insurance scheme that provides safety, liquidity, attractive returns and tax benefits.",
                "No Limit for Maximum Sum Assured.",
                "High Surrender Value - 75% in first year & 90% in the second year (excluding taxes & extra premium).",
                "Loan available after one year.",
            };
        }

        public override string HighlightsImage
        {
            get { return "familystate.png"; }
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return  TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var retVal = base.Term(policyDetail);
            var lb = AgeLastBirthday(policyDetail, policyDetail.Doc);
            // Walks the list backwards so that RemoveAt does not shift entries that have not been
            // checked yet. It removes each term where term plus age last birthday is under 18. For
            // example, with age 2 and a base list of 10 to 25, terms 10 to 15 are dropped and 16
            // to 25 remain.
            for (int termIndex = retVal.Count - 1; termIndex >= 0; termIndex--)
            {
                if (retVal[termIndex] + lb < 18)
                    retVal.RemoveAt(termIndex);
            }
            return retVal;
        }
    }
}
