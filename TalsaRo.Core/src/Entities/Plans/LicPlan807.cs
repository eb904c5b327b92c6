/*
 * Defines plan 807 as a LicPlan that is also an IEndowment, taken by a parent for a child: allowed
 * terms depend on ChildAge as well as the holder's age. Each valid term can be paid either with
 * regular premiums over the full term or as a single premium (ppt 1). Loans are never allowed.
 * Surrender eligibility, paid-up value, SUC amount and SSV start year all branch on whether ppt is
 * 1. LaRate picks a count of policy years based on status, then hands the rate lookup to
 * LaRateHelper with LoyaltyService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using Math = System.Math;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan807 : LicPlan, IEndowment
    {
        public LicPlan807(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 807;
        public override string No => "807";
        public override string Name => "Jeevan Ankur";

        public override DateTime StartDate => new DateTime(2012, 1, 23);
        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 50;

        public override int MinTerm()
        {
            return 8;
        }

        /// <summary>
        /// The latest maturity is when the child reaches 25. Example: ChildAge 5 allows terms up to
        /// 20.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return (byte) ( 25 - policyDetail.ChildAge);
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {

            return Int32.MaxValue;
        }

        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType => "";
        protected override string FabType => "";

        public override int PremiumRateType => Id;
        /// <summary>
        /// Monthly mode is only offered through ECS, and Single is added for the one-premium
        /// option. The list does not depend on ppt.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly,
                TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.MlyECS,
                TalsaRo.Core.Mode.SSS,
                TalsaRo.Core.Mode.Single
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
            return SaRebate.JeevanAnkur(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable => "1";

        /// <summary>
        /// Loans are refused at every date and for every premium option.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        /// <summary>
        /// There is no term rider. The accident rider is auto-added, and the two CI riders are
        /// optional.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable{Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                new RiderApplicable{Rider = RiderService.FindRiderById(Constants.CiRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable{Rider = RiderService.FindRiderById(Constants.CiPwbRiderId), AutoAdd = false, Inbuilt = false}
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan807Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        /// <summary>
        /// Child age, term and ppt vary under this plan, so unlike fixed-term plans they must be
        /// supplied.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{Field = Field.Holder, Required = true},
                new RequiredFieldRecord{Field = Field.ChildAge, Required = true},
                new RequiredFieldRecord{Field = Field.Term, Required = true},
                new RequiredFieldRecord{Field = Field.Ppt, Required = true},
                new RequiredFieldRecord{Field = Field.Mode, Required = true},
                new RequiredFieldRecord{Field = Field.Sa, Required = true}
            };
        }

        /// <summary>
        /// Loyalty can be shown either as a sum-assured amount or as a percentage.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
        {
            new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.Sa,Name = "Sum Assured"},
            new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.Percentage,Name = "Percentage"},
        };

        /// <summary>
        /// A valid term (at least 8, and age + term ≤ 75) gets two premium-term choices: regular
        /// payment over the whole term, or 1 for single premium. Example: age 30 and term 15 give
        /// [15, 1]. An invalid term gives an empty list, so 1 is never offered alone.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            IList<int> ppts = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(term);
            }
            if (ppts.Count > 0)
            {
                ppts.Add(1);
            }
            return ppts;
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.JeevanAnkur(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
           return Commission.Bonus40(policyDetail, calculationOn);
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateOthers(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Plan specially designed to meet the educational & other needs of the child.",
                "Policy is to be taken by father / mother whereas child is nominee.",
                "Even after death of the parent (policy holder) policy continues.",
                "No premium liability in case of death of parent (policy holder).",
                "In case of death of parent, sum assured is paid immediately & 10% of the Sum Assured is paid to child every year till maturity, On Maturity Sum Assured + Loyalty Benefit is paid.",
                "Surrender Available after premium payment of 3 full years.",
                "Policy Matures between 18 - 25 yrs of the child.",
                "Accident, Critical Illness & Critical Illness Premium waiver Benefit available as optional."
            };
        }

        public override string HighlightsImage => "familystate.png";
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.JeevanAnkur(policyDetail, calculationOn);
        }

        public override DateTime EndDate => new DateTime(2013, 12, 31);

        /// <summary>
        /// Each term must lie between max(18 − ChildAge, 8) and 25 − ChildAge, and age + term must
        /// not exceed 75. Example: holder aged 30 with ChildAge 5 gets terms 13 to 20. A child
        /// older than 17 therefore has no terms.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                for (var i = MinTerm(); policyDetail.Age + i <= MaturityAge(); i++)
                {
                    if (i <= MaxTerm(policyDetail) && i >= Math.Max(18-policyDetail.ChildAge, 8) && i <= Math.Max(25-policyDetail.ChildAge, 25))
                    {
                        terms.Add(i);
                    }
                }
            }
            return terms;
        }

        /// <summary>
        /// A single-premium policy may be surrendered after one completed year at calculationOn. A
        /// regular-premium policy may be surrendered only strictly between Doc and maturity, and
        /// only once 3 years' premiums have been paid. All other cases are refused.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var gsvAllowed = false;
            if (policyDetail.Ppt == 1)
            {
                gsvAllowed = policyDetail.YearsCompleted(calculationOn) >= 1;
            }
            else if (calculationOn > policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                gsvAllowed = (policyDetail.PremiumPaidInYears >= 3);
            }
            return gsvAllowed;
        }

        /// <summary>
        /// A single-premium policy has no paid-up value, since there are no premiums left to stop
        /// paying.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            if (policyDetail.Ppt == 1)
                return 0;
            else
                return base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
        }

        /// <summary>
        /// For single premium, the premium without riders at Doc is subtracted from Sa. Example: Sa
        /// 100000 with a 60000 premium gives 40000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return (policyDetail.Ppt == 1) ? policyDetail.Sa - policyDetail.Plan.PremiumWithoutRider(policyDetail,policyDetail.Doc) : policyDetail.Sa;
        }

        /// <summary>
        /// SSV starts from year 2 only for a regular-premium policy with 3 years' premiums paid.
        /// Single premium, or fewer years paid, pushes the start to the term's end.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return (policyDetail.Ppt == 1) ? policyDetail.Term : (policyDetail.PremiumPaidInYears >= 3 ? 2 : policyDetail.Term);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// For Inforce, FullyPaidup, ExtendedClaimConcession and Matured, years are counted from
        /// risk start to calculationOn. For a death claim, one more year is added once that year's
        /// anniversary has been reached, so the policy year running at death is counted. For any
        /// other status, years are counted only up to Fup. Example: three years and three months
        /// after risk start gives 3 normally and 4 for a death claim.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            var age = 0;
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup ||
                status == PolicyStatus.ExtendedClaimConcession || status == PolicyStatus.Matured)
            {
                var yearCompleted = Helpers.Helper.Age(false, RiskStartDate(policyDetail), calculationOn);
                if (death)
                {
                    if (calculationOn >= RiskStartDate(policyDetail).AddYears(yearCompleted))
                    {
                        yearCompleted = yearCompleted + 1;
                    }
                }

                age = yearCompleted;
            }
            else
            {
                age = Helpers.Helper.Age(false, RiskStartDate(policyDetail), policyDetail.Fup);
            }

            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, age);
        }
    }
}
