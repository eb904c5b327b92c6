/*
 * Defines plan 859 as a subclass of LicPlanNew. Most members return fixed limits or hand the work
 * to shared Helpers methods: entry ages 18 to 65, terms from 5 up to 40 capped by a maturity age
 * of 70, and sum assured from 500,000 to 2,500,000 in steps of 50,000. The premium term can be
 * single, 5, 10 or equal to the term. Single premium allows only the Single mode, and every other
 * premium term allows yearly, half-yearly or monthly ECS. Loans, riders, paid-up value, guaranteed
 * surrender value and maturity breakup are turned off or return empty results, and the surrender
 * value comes from SsvApplicableFromYear and SsvCalculation. Checks on input are done by
 * LicPlan859Validator, which reads these limits back through the Plan property.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan859 : LicPlanNew, ITerm
    {
        public LicPlan859(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id { get { return 859; } }

        public override string No { get { return "859"; } }

        public override string Name { get { return "Saral Jeevan Bima"; } }

        /// <summary>
        /// LicPlan859Validator rejects any policy whose Doc is before this date.
        /// </summary>
        public override DateTime StartDate { get { return new DateTime(2021, 4, 16); } }

        public override int MinEntryAge { get { return 18; } }

        /// <summary>
        /// The validator compares AgeLastBirthday with this value as the upper entry limit.
        /// </summary>
        public override int MaxEntryAge { get { return 65; } }

        public override int MinTerm()
        {
            return 5;
        }

        /// <summary>
        /// Up to age 65 last birthday, the term is the smaller of 40 and 70 minus Age; for example,
        /// Age 35 gives min(40, 35) = 35, and Age 25 gives 40. Above 65 it returns 0, which is
        /// below MinTerm, so every term fails the validator's range rule.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            if (policyDetail.AgeLastBirthday <= 65)
            {
                return Math.Min(40, MaturityAge() - policyDetail.Age);
            }

            return 0;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 500000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return 2500000;
        }

        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType { get { return ""; } }

        protected override string FabType { get { return ""; } }

        /// <summary>
        /// Premium rates are looked up by the plan Id, 859.
        /// </summary>
        public override int PremiumRateType => Id;

        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// A premium term of 1 maps to Single only, and any other value, valid or not, gets the
        /// three regular modes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            if (ppt == 1)
            {
                return new List<Mode>() { TalsaRo.Core.Mode.Single };
            }

            return new List<Mode>() { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.MlyECS };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.SaralJeevanBima(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.SaralJeevanBima(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 50000;
        }

        protected override string SurrenderTable { get { return string.Empty; } }

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        /// <summary>
        /// A new validator is built on each access, so no rule state is shared between calls.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                return new LicPlan859Validator();
            }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return new List<MaturityBreakupRecord>();
        }

        /// <summary>
        /// These five fields must be filled in; no other field is marked required.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() { Field = Field.Holder, Required = true },
                new RequiredFieldRecord() { Field = Field.Term, Required = true },
                new RequiredFieldRecord() { Field = Field.Ppt, Required = true },
                new RequiredFieldRecord() { Field = Field.Mode, Required = true },
                new RequiredFieldRecord() { Field = Field.Sa, Required = true },
            };
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.OnlyOneMonth(policyDetail, calculationOn);
        }

        /// <summary>
        /// Paid-up value and guaranteed surrender value are always zero for this plan, and AllowGsv
        /// below also returns false.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0;
        }

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0;
        }

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        /// <summary>
        /// Returns 1, 5, 10 and the term itself only when the term is at least 5 and age plus term
        /// does not pass 70; otherwise it returns an empty list. The list can repeat a value, so
        /// term 10 gives 1, 5, 10, 10.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();

            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(1);
                ppts.Add(5);
                ppts.Add(10);
                ppts.Add(term);
            }

            return ppts;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.SaralJeevanBima(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        protected override int GsvType { get { return 0; } }

        protected override int GsvBonusType { get { return 0; } }

        /// <summary>
        /// The suggested back date is the policy's own Doc, so no earlier date is proposed.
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
            return new List<string>() {
                    "Saral Jeevan Bima yojana is suitable for those who are looking forward to a pure protection cover and a simple plan.",
                    "This policy is useful for those who want to be insured at a very low cost.",
                    "If death occurs during the term of the policy, full sum assured is paid.",
                    "Modes Allowed : Yly, Hly, Mly (ECS, NACH) & Single",
                    "Surrender value available under Single / Limited Payment Policy.",
                    "No Loan available"
            };
        }

        public override string HighlightsImage
        {
            get
            {
                return "terminsurancestate.png";
            }
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Returns 2 only for limited pay, meaning a premium term that is neither 1 nor equal to
        /// the term, once at least two years of premium are paid. Single premium, regular pay and
        /// limited pay with fewer than two years paid all return 0.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
            {
                return 0;
            }

            if (policyDetail.Term !=policyDetail.Ppt)
            {
                if (policyDetail.PremiumPaidInYears >= 2)
                {
                    return 2;
                }

                return 0;
            }

            return 0;
        }

        /// <summary>
        /// A surrender value exists only when the premium term differs from the term. It starts at
        /// once for single premium and after two paid years for limited pay. The value is 70% of
        /// the total premium paid, scaled by the share of the term still ahead.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssv = 0;
            if (policyDetail.Ppt != policyDetail.Term)
            {
                if (policyDetail.Ppt == 1 || (policyDetail.PremiumPaidInYears >= 2 ))
                {
                    int totalPremiumPaid = policyDetail.TotalPremiumPaid(true, true, policyDetail.Fup);
                    // n is a decimal so that n / Term below keeps its fraction instead of being
                    // cut by integer division; when YearsCompleted + 1 equals Term, n is 0 and the
                    // value is 0.
                    decimal n = policyDetail.Term - (policyDetail.YearsCompleted(calculationOn) + 1);

                    // For example, a total premium of 100,000 with term 20 and 4 years completed
                    // gives n = 15, so 100,000 × 0.7 × 0.75 = 52,500.
                    ssv = (long)Math.Round(totalPremiumPaid * 0.7M * (n / policyDetail.Term));
                }
            }
            return ssv;
        }

        public override bool NearBirthday => false;
    }
}
