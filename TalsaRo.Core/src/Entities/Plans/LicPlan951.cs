/*
 * Supplies one plan's fixed parameters and the formulas its base class calls for rebates, loans,
 * surrender values and loyalty additions. Most members return constants or delegate to shared
 * helpers. Ppt ties the paying term to the term. SsvCalculation combines PaidupValue,
 * SurrenderValueFactor and LaAmount into a special surrender value. LaRate picks an elapsed-years
 * figure by policy status before looking up the loyalty rate. The validator is built on first use
 * and cached in _validator.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan951 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Holds the validator once Validator has been read; it stays null until then.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;

        private IList<string> _highlights;

        public LicPlan951(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(
            basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService,
            surrenderGsvService, surrenderGsvBonusService)
        {
            // Both lists start empty, so no maturity instalments or instalment modes are set up
            // for this plan.
            _maturityInstallments = new List<int>();
            _maturityInstallmentModes = new List<Mode>();
        }

        public override int Id => 951;
        public override string No => "951";
        public override string Name => "Micro Bachat";

        /// <summary>
        /// The validator for this plan compares Doc directly with this date.
        /// </summary>
        public override DateTime StartDate => new DateTime(2020, 2, 1);

        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 55;

        public override int MinTerm()
        {
            return 10;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 15;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return 200000;
        }

        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType => "";

        protected override string FabType => "";

        /// <summary>
        /// The highlights describe death cover as the higher of the basic sum assured or 7 times
        /// the annualised premium.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 7;

        /// <summary>
        /// Premium rates are looked up by the plan Id, 951.
        /// </summary>
        public override int PremiumRateType => Id;

        /// <summary>
        /// The same four modes are returned for every ppt; the validator accepts Mode.All
        /// separately.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly,
                TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.Mly
            };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.TwoOneMlyThree(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.MicroBachat(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        
        protected override string SurrenderTable => "1";
        /// <summary>
        /// The GSV factor type and the GSV bonus type use the same key.
        /// </summary>
        protected override int GsvType => 814;

        protected override int GsvBonusType => 814;

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs at least three full years of premium paid.
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// The factor depends on status. It is 0.7 for in-force or fully paid-up policies and 0.6
        /// for the paid-up statuses and extended claim concession. Any other status keeps the
        /// default of 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var factor = default(decimal);
            var status = policyDetail.Status(calculationOn);

            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                factor = new decimal(0.7);
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup ||
                     status == PolicyStatus.ExtendedClaimConcession)
            {
                factor = new decimal(0.6);
            }

            return factor;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // The accident benefit rider is added automatically, the accident rider is optional,
            // and neither is built in.
            return new List<RiderApplicable>
            {
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = false, Inbuilt = false}
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan951Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.Mode, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true},
                new RequiredFieldRecord {Field = Field.Loyalty, Required = true}
            };
        }


        /// <summary>
        /// The only premium-paying term offered is the term itself, and only when the term is at
        /// least MinTerm and age plus term is no more than MaturityAge. For example, age 58 with
        /// term 15 reaches 73, so the list is empty.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm,
            SurvivalBenefitOption survivalBenefitOption)
        {
            //Ppt is same as Term
            var ppt = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
                ppt.Add(term);
            return ppt;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.MicroBachat(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// The suggested date is the Doc itself and BackDateMonth returns 0, so this plan offers no
        /// back-dating.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return 0;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "This is a low cost policy with high risk cover.",
                "Maturity Amount = Sum Assured + Loyalty Addition, if any.",
                "The death benefits are sum of 'Sum Assured on Death', Loyalty Addition (if any). 'Sum Assured on Death' is higher of Basic Sum Assured or 7 times of annualized premium.",
                "Auto Cover for a period of 6 months from First Unpaid premium after paying first 3 years premium whereas Auto Cover for a period of 2 years from First Unpaid Premium after paying first 5 years premium.",
                "Loan Available.",
                "Accidental Death and Disability Benefit Rider Available.",
            };
        }

        public override string HighlightsImage => "familystate.png";

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail,
            DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.BimaDiamond(policyDetail, calculationOn);
        }

        /// <summary>
        /// The loyalty addition is allowed once five years have been completed, for death and
        /// maturity alike.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
                return true;

            return false;
        }

        /// <summary>
        /// Two loyalty bases are offered. SsvCalculation pro-rates the one-time Sa basis.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
        {
            new LoyaltyBasedOnRecord {Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)"},
            new LoyaltyBasedOnRecord {Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)"}
        };

        
        /// <summary>
        /// The loyalty addition starts five years after Doc, in step with LaApplicableAfterYears
        /// and LoyaltyAllowed.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(5);
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 1;
        }

        /// <summary>
        /// The policy year is the Helper.Age value from Doc to calculationOn, plus one. Years 1 and
        /// 2 give 0.3 and year 3 gives 0.35; these cases are checked first. The last two policy
        /// years give 0.9. For example, with term 12, years 11 and 12 give 0.9. Any other year uses
        /// the table percentage divided by 100.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyYear = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            switch (policyYear)
            {
                case 1:
                    return new decimal(0.3);
                case 2:
                    return new decimal(0.3);
                case 3:
                    return new decimal(0.35);
                case var age when age == policyDetail.Term || age == policyDetail.Term - 1:
                    return new decimal(0.9);
            }

            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, policyYear) / 100;
        }

        /// <summary>
        /// With Ppt above 1, GSV needs premiums paid for at least SsvApplicableFromYear years. A
        /// single-premium policy counts completed years instead.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allow = false;
            if (policyDetail.Ppt > 1)
            {
                //min one year premium requied to allow GSV/paidup
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                    allow = true;
            }
            else if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
            {
                allow = true;
            }

            return allow;
        }

        /// <summary>
        /// When Helper.AgeHalfYear returns exactly 1 or 1.5, a per-term rate is taken from the
        /// tables below. Terms outside 10 to 15 give 0 at those two points. Any other value falls
        /// back to the base factor.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            if (age == 1)
            {
                if (policyDetail.Term == 10)
                    return new decimal(22.40);
                if (policyDetail.Term == 11)
                    return new decimal(21.40);
                if (policyDetail.Term == 12)
                    return new decimal(20.50);
                if (policyDetail.Term == 13)
                    return new decimal(19.6);
                if (policyDetail.Term == 14)
                    return new decimal(18.8);
                if (policyDetail.Term == 15)
                    return new decimal(18.0);

                return new decimal(0.0);
            }

            if (age == new decimal(1.5))
            {
                if (policyDetail.Term == 10)
                    return new decimal(31.90);
                if (policyDetail.Term == 11)
                    return new decimal(30.50);
                if (policyDetail.Term == 12)
                    return new decimal(29.20);
                if (policyDetail.Term == 13)
                    return new decimal(27.90);
                if (policyDetail.Term == 14)
                    return new decimal(26.70);
                if (policyDetail.Term == 15)
                    return new decimal(25.60);

                return new decimal(0.0);
            }

            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        /// <summary>
        /// The special surrender value is round(paidup × factor / 100) plus the loyalty amount. On
        /// the one-time Sa basis, the loyalty amount is pro-rated as la / Ppt × min(years
        /// completed, years paid). For example, la 10000, Ppt 10, 4 years completed and 3 paid
        /// gives 3000. With paidup 40000 and factor 25.6 the total is 10240 + 3000 = 13240.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var paidup = PaidupValue(policyDetail, calculationOn, includeFractionYear);

            var ssvFactor = SurrenderValueFactor(policyDetail, calculationOn);

            var laAmount = LaAmount(policyDetail, calculationOn, false);
            if (policyDetail.LoyaltyBasedOn == LoyaltyBasedOn.Sa)
                laAmount = (long)Math.Round((decimal)laAmount / policyDetail.Ppt * Math.Min(policyDetail.YearsCompleted(calculationOn), policyDetail.PremiumPaidInYears));

            return (long)Math.Round(paidup * ssvFactor / 100) + laAmount;
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
        /// <summary>
        /// For in-force, fully paid-up, matured and extended-concession policies, the rate age is
        /// the Helper.Age value from Doc to calculationOn. On a death claim it goes up by one once
        /// calculationOn has reached Doc plus that many years. Other statuses measure from Doc to
        /// Fup. The result is capped at Term before the rate lookup.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            var age = 0;

            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.Matured:
                case PolicyStatus.ExtendedClaimConcession:
                    {
                        var ageCompletedNearestBirthday = Helper.Age(false, policyDetail.Doc, calculationOn);
                        if (death && calculationOn >= policyDetail.Doc.AddYears(ageCompletedNearestBirthday))
                        {
                            ageCompletedNearestBirthday++;
                        }

                        age = ageCompletedNearestBirthday;
                        break;
                    }
                default:
                    age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                    break;
            }

            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }
    }
}
