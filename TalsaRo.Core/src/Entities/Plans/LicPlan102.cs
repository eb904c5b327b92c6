/*
 * Defines one child endowment plan by overriding the base plan's rules: entry ages 0 to 12, terms
 * that make the child's age at maturity fall between 20 and 30 or land on 35, 40 or 45, single or
 * regular premium payment, and sums assured in steps of 5000. Cover does not begin at the date of
 * commencement (Doc) for younger entrants. RiskStartDate therefore drives LoanAllowed, Status,
 * PaidupValue and VestedBonus, which each compare the calculation date against it. Surrender value
 * is delegated to SurrenderCalculation.Child, and validation to LicPlan102Validator.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan102 : LicPlan, IEndowment, IChild
    {
        public LicPlan102(
            Services.IBasicPremiumService basicPremiumService,
            Services.IBonusService bonusService,
            Services.IFabService fabService,
            Services.ISurrenderService surrenderService,
            Services.IRiderService riderService,
            Services.ILoyaltyService loyaltyService,
            Services.ISurrenderGsvService surrenderGsvService,
            Services.ISurrenderGsvBonusService surrenderGsvBonusService) : base(
            basicPremiumService,
            bonusService,
            fabService,
            surrenderService,
            riderService,
            loyaltyService,
            surrenderGsvService,
            surrenderGsvBonusService)
        {

        }

        public override int Id => 102;
        public override string No => "102";
        public override string Name => "Jeevan Kishore";
        /// <summary>
        /// LicPlan102Validator rejects any Doc before the start of the financial year derived from
        /// this date.
        /// </summary>
        public override DateTime StartDate => new DateTime(1990, 12, 15);
        /// <summary>
        /// False here, so the term rider validator's maximum-age rule passes false as the
        /// near-birthday flag to Helper.Age for this plan.
        /// </summary>
        public override bool NearBirthday  => false;
        public override int MinEntryAge => 0;
      
        /// <summary>
        /// The validator's entry-age rule checks Age against this value and MinEntryAge, inclusive
        /// at both ends.
        /// </summary>
        public override int MaxEntryAge => 12;
        /// <summary>
        /// Term below starts its loop at a literal 15 rather than calling this method, so the two
        /// values must be changed together.
        /// </summary>
        public override int MinTerm()
        {
            return 15;
           
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 35;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return 5000000;
        }

        /// <summary>
        /// Upper bound on age plus term in Term, so no generated term matures after the child turns
        /// 45.
        /// </summary>
        public override int MaturityAge()
        {
            return 45;
        }

        protected override string BonusType => "ENP";
        protected override string FabType => "ENP";
        /// <summary>
        /// Premium rates are looked up by the plan's own Id, 102.
        /// </summary>
        public override int PremiumRateType => Id;
        public override IList<TalsaRo.Core.Mode> Mode(int ppt)
        {
           // The ppt argument is ignored, so single and regular payment policies are offered the
           // same five modes, Single included.
           return new List<TalsaRo.Core.Mode>(){TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.Single};
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
           // No tax is added to this plan's premiums, whatever the dates.
           return 0;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.Common(policyDetail, calculationOn);
        }
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.Common(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable => "1";

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Both conditions must hold. For example, a child entering at age 2 has risk from Doc
            // plus 5 years, so a loan waits until then even though three policy years finish
            // earlier.
            return policyDetail.YearsCompleted(calculationOn) >= 3 && calculationOn >= RiskStartDate(policyDetail);
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // Offers only the rider found by Constants.PwbRiderId, as an optional rider that is
            // neither added automatically nor inbuilt.
            return new List<RiderApplicable>()
            {
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.PwbRiderId),
                    AutoAdd = false,
                    Inbuilt = false
                }
            };
        }

        /// <summary>
        /// Each access creates a new validator instance.
        /// </summary>
        public override Rules.EntityValidatorBase<PolicyDetail> Validator => new LicPlan102Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this,policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord()
                {
                    Field = Field.Holder,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Proposer,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Term,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Ppt,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Mode,
                    Required = true
                },
                new RequiredFieldRecord()
                {
                    Field = Field.Sa,
                    Required = true
                }
            };
        }

        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            // Ages 0 to 4 start cover on the anniversary at which the child reaches 7. For
            // example, age 3 gives Doc plus 4 years and age 0 gives Doc plus 7 years.
            if (policyDetail.Age >= 0 && policyDetail.Age <= 4)
            {
                return policyDetail.Doc.AddYears(7 - policyDetail.Age);
            }

            if (policyDetail.Age >= 5 && policyDetail.Age <= 10)
            {
                return policyDetail.Doc.AddYears(2);
            }

            // Age 11 gets one year, which brings the child to 12. Age 12, or any age outside 0 to
            // 11 including a negative one, falls through to Doc itself.
            if (policyDetail.Age == 11)
            {
                return policyDetail.Doc.AddYears(1);
            }

            return policyDetail.Doc;
        }

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Common(policyDetail);
        }

        public override int VestingAge => 18;

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Only a regular-premium policy before risk start takes this branch. It is Lapsed once
            // the first unpaid premium plus grace period has passed, and Inforce otherwise.
            // Single-premium policies, and every date from risk start onward, use the base status.
            if (calculationOn < RiskStartDate(policyDetail) && policyDetail.Ppt > 1)
            {
                if (calculationOn >= FupAfterGracePeriod(policyDetail.Mode,policyDetail.Fup))
                {
                    return PolicyStatus.Lapsed;
                }

                return PolicyStatus.Inforce;
            }
            return base.Status(policyDetail, calculationOn);
        }

        

        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // Uses the child formula, which values premiums differently before and after the risk
            // start date.
            return SurrenderCalculation.Child(policyDetail, calculationOn,includeFractionYear);
        }

        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // There is no paid-up value before cover begins, whatever has been paid.
            if (calculationOn >= RiskStartDate(policyDetail))
            {
                DateTime fup;
                // For a single premium the calculation date is used as the FUP, so the three-year
                // test below becomes "at least Doc plus 3 years have passed".
                if (policyDetail.Ppt == 1)
                {
                    fup = calculationOn;
                }
                else
                {
                    fup = policyDetail.Fup;
                }

                // Premiums must cover three years from Doc; for example, a yearly policy with FUP
                // at Doc plus 2 years returns 0.
                if (fup >= Helpers.Helper.AddYears(policyDetail.Doc, 3))
                {
                    return  base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
                }

                return 0;
            }

            return 0;
        }

        public override long VestedBonus(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Returns zero before risk start and the base vested bonus from then on.
            if (calculationOn >= RiskStartDate(policyDetail))
            {
                return base.VestedBonus(policyDetail, calculationOn);
            }

            return 0;
        }

        public override DateTime EndDate  => new DateTime(2013, 12, 31);

        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            // Only terms that fit the maturity rule are kept. Age 0 gives 20 to 30 and 35. Age 5
            // gives 15 to 25, 30 and 35. Age 12 gives 15 to 18, 23, 28 and 33.
            for (int i = 15; i <= MaxTerm(policyDetail); i++)
            {
                bool valid = false;
                if (i + policyDetail.Age >= 20 && i + policyDetail.Age <= MaturityAge())
                {
                    // Above 30, only maturity ages that are multiples of 5 are allowed, which with
                    // MaturityAge 45 means 35, 40 or 45.
                    if (i + policyDetail.Age > 30 && (i + policyDetail.Age) % 5 == 0)
                    {
                        valid = true;
                    }
                    else if (i + policyDetail.Age <= 30)
                    {
                        valid = true;
                    }

                    if (valid)
                    {
                        terms.Add(i);
                    }
                }                
            }

            return terms;
        }

        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            // The choices are single premium (1) or payment for the whole term; the age,
            // accumulation term and survival benefit option are ignored.
            return new List<int>() {1, term};
        }

        public override string HighlightsImage => "childstate.png";

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Policy is given on the life of the child - male or female.",
                "Child's age should be between 1 & 12 years (last birthday)",
                "Life risk will commence from the policy anniversary after completion of 7 years of age or 2 years from the date of commencement of the policy, whichever is later.",
                "Premium waiver is available on payment of extra premium. If this benefit is taken, future premiums upto the age 18 of the child are waived, if the proposer dies during the term of the policy.",
                "Lumpsum Amount is useful for child's marriage or start in life.",
                "On Maturity, Sum Assured + Bonus + Final Additional Bonus if any is given.",
                "On death of the life assured, Sum Assured + Bonus + Final Additional Bonus if any, is given to the nominee provided death occurs after the commencement of the risk.",
                "If death occurs before commencement of risk, only the premiums paid (excluding the premium waiver benefit premium amount) is refunded to the proposer."
            };
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            // Back-dating suggestions and month counts both use the lean-period helpers, so they
            // stay consistent with each other.
            return Helpers.BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Commission uses this plan's own rate helper, and bonus commission below uses the
            // shared Bonus40 rate.
            return Helpers.Commission.JeevanKishore(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }
    }
}
