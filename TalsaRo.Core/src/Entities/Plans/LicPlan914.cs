/*
 * Defines plan 914 on top of LicPlanNew. It sets constant limits for entry age, term, sum assured
 * and maturity age, along with the mode list, tax and rebate helpers, loan, surrender and
 * grace-period rules, riders, required fields and highlight texts. The lookup keys are mixed: Id,
 * BonusType and GsvType use 914, while PremiumRateType and GsvBonusType use 814. On the surrender
 * path, AllowGsv uses the two-year threshold from SsvApplicableFromYear, and SurrenderValueFactor
 * adds its own duration check before deferring to the base class. Validation goes to a
 * LicPlan914Validator that is created once and kept per plan instance.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan914 : LicPlanNew, IEndowment
    {
        /// <summary>
        /// Filled on the first read of Validator and reused for the lifetime of this plan object.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        /// <summary>
        /// Services pass straight to LicPlanNew; _validator stays null until Validator is first
        /// read.
        /// </summary>
        public LicPlan914(IBasicPremiumService basicPremiumService, IBonusService bonusService,
            IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id
        {
            get { return 914; }
        }

        public override string No
        {
            get { return "914"; }
        }

        public override string Name
        {
            get { return "New Endowment Plan"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2020, 2, 1); }
        }

        /// <summary>
        /// Entry ages run from 8 to 55. With MinTerm 12 and MaturityAge 75, entry at 55 allows
        /// terms from 12 to 20.
        /// </summary>
        public override int MinEntryAge
        {
            get { return 8; }
        }

        public override int MaxEntryAge
        {
            get { return 55; }
        }

        /// <summary>
        /// The 12-year minimum is also the lower bound that Ppt applies.
        /// </summary>
        public override int MinTerm()
        {
            return 12;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 35;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Caps age plus term in Ppt, so age 40 allows at most a 35-year term.
        /// </summary>
        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType
        {
            get { return "914"; }
        }

        protected override string FabType
        {
            get { return "ENP"; }
        }

        /// <summary>
        /// Returns 814 rather than this plan's own Id of 914.
        /// </summary>
        public override int PremiumRateType
        {
            get { return 814; }
        }

        /// <summary>
        /// Set to 7; the highlight text describes the same 7 times annualised premium as the floor
        /// for sum assured on death.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 7; }
        }

        /// <summary>
        /// Five modes regardless of ppt; plain monthly (Mly) is not offered, only monthly through
        /// ECS and SSS.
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

        /// <summary>
        /// The tax rate depends on the due date and calculation date through ServiceTax.General.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        /// <summary>
        /// SA rebate uses the NewEndowment helper, while the mode rebate uses ModeRebate.TwoOne.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.NewEndowment(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable
        {
            get { return "1"; }
        }

        /// <summary>
        /// GsvType uses key 914, while GsvBonusType below uses 814.
        /// </summary>
        protected override int GsvType
        {
            get
            {
                return 914;
            }
        }

        protected override int GsvBonusType
        {
            get
            {
                return 814;
            }
        }

        /// <summary>
        /// Loans need at least two years of premiums paid, counted by PremiumPaidInYears rather
        /// than by elapsed policy years.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 2;
        }

        /// <summary>
        /// The factor depends on the policy status at calculationOn: 0.9 for Inforce or
        /// FullyPaidup, and 0.8 for MaturedPaidup, Paidup or ExtendedClaimConcession. Any other
        /// status keeps the default of 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor = default(decimal);

            PolicyStatus policyStatus = policyDetail.Status(calculationOn);
            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup)
            {
                loanFactor = (decimal)0.9;
            }
            else if (policyStatus == PolicyStatus.MaturedPaidup || policyStatus == PolicyStatus.Paidup
                    || policyStatus == PolicyStatus.ExtendedClaimConcession)
            {
                loanFactor = (decimal)0.8;
            }

            return loanFactor;
        }

        /// <summary>
        /// Only DAB is AutoAdd; the accident, new term, CIN and PWB riders are optional.
        /// RiderService resolves each rider again on every call.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd =  true,
                    Inbuilt = false
                },
                 new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.AccidentRiderId),
                    AutoAdd =  false,
                    Inbuilt = false
                },
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd =  false,
                    Inbuilt = false
                },
                 new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.CinRiderId),
                    AutoAdd =  false,
                    Inbuilt = false
                },
                  new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.PwbRiderId),
                    AutoAdd =  false,
                    Inbuilt = false
                }
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // The first read creates the validator through ??, and later reads return the same
            // instance.
            get { return _validator ?? (_validator = new LicPlan914Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Proposer is required here in addition to holder, term, mode and sum assured.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord
                {
                    Field = Field.Holder,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Proposer,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Term,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Mode,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Sa,
                    Required = true
                }
            };
        }
        
        /// <summary>
        /// Returns a single paying term equal to the policy term when the term is at least 12 and
        /// age + term is at most 75. For example, age 40 and term 35 give [35]; age 45 and term 35
        /// give 80 and an empty list; a term of 10 also gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();

            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(term);
            }

            return ppts;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2575(policyDetail, calculationOn);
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
        /// A new list is built on every call, so callers can change it without affecting later
        /// calls.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Most popular plan which helps in fulfillig many long term and short term financial needs.",
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death', Vested Bonus and Final Additional Bonus (if any). 'Sum Assured On Death' is higher of Basic Sum Assured or 7 times of annualised premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death.",
                "Maturity Amount = Sum Assured + Bonus + Final Additional Bonus, if any.",
                "Loan Available.",
                "Accidental Death and Disability Benefit Rider Available."
            };
        }

        public override string HighlightsImage
        {
            get
            {
                return "familystate.png";
            }
        }
        
        /// <summary>
        /// Early death and permanent disability cash flows both come from the General helpers.
        /// </summary>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// This two-year threshold is what AllowGsv compares against, both for premiums paid and
        /// for years completed.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 2;
        }

        /// <summary>
        /// Yearly, half-yearly and quarterly modes get 30 days of grace. All
        /// other modes, including monthly ECS and SSS, get 15 days.
        /// </summary>
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            if (mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly)
            {
                return dueDate.AddDays(30);
            }

            return dueDate.AddDays(15);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common914(policyDetail, calculationOn);
        }

        /// <summary>
        /// A regular-premium policy (Ppt &gt; 1) needs both two years of premiums paid and two
        /// completed years. A single-premium policy (Ppt of 1 or less) needs only two completed
        /// years. For example, Ppt 20 with one year paid and three years completed gives false.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool result = false;

            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail)
                    && policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    result = true;
                }
            }
            else if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
            {
                result = true;
            }

            return result;
        }

        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The factor is zero while the value Helper.AgeHalfYear computes from Doc to
            // calculationOn is below 3; from 3 upward the base-class factor applies.
            var age = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            if (age < 3)
            {
                return decimal.Zero;
            }

            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        /// <summary>
        /// Doc plus Term whole years, so a 21-year term vests 21 years after Doc. AddYears turns a
        /// 29 February Doc into 28 February when the target year is not a leap year.
        /// </summary>
        public virtual DateTime VestingDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(policyDetail.Term);
        }

        /// <summary>
        /// Reports that maturity installments are available for this plan.
        /// </summary>
        public override bool IsMaturityInstallmentsAvailable
        {
            get { return true; }
        }
    }
}
