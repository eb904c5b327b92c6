/*
 * Defines a deferred pension plan: premiums build up sum assured, guaranteed additions and bonus
 * until the maturity date, and that vested amount then buys an annuity. Before maturity, premiums,
 * surrender, risk cover and bonuses come from the LicPlanNew base. From maturity on, annuity,
 * survival, schedule and risk figures are handed to a separate immediate annuity plan.
 * CopyForAnnuity is the bridge between the two phases. It turns the vested amount into a new
 * single-premium policy that starts on the maturity date. The same file holds the validator that
 * enforces this plan's entry age, term, PPT, mode and sum assured rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Implements IAnnuity, so the annuity members below work on the vesting value rather than on
    /// this policy's own premium schedule.
    /// </summary>
    public class LicPlan818 : LicPlanNew, IAnnuity
    {
        #region Constructors

        /// <summary>
        /// The plan factory is used only here, to create the immediate annuity plan that the
        /// annuity-phase methods delegate to.
        /// </summary>
        public LicPlan818(IBasicPremiumService basicPremiumService, IBonusService bonusService,
                          IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
                          ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
                          ISurrenderGsvBonusService surrenderGsvBonusService, IPlanFactory planFactory)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService,
                   surrenderGsvService, surrenderGsvBonusService)
        {
            // Every CopyForAnnuity result points its Plan at this instance, so the same object
            // prices each annuity this plan produces.
            _immediateAnnuityPlan = planFactory.CreateInstance(Constants.IMMEDIATE_ANNUITY_PLAN);
        }

        #endregion

        #region Plan Overrides

        /// <summary>
        /// Created on first read of Validator and reused afterwards.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator = null;
        /// <summary>
        /// Used for every calculation on or after the maturity date, and also for risk cover before
        /// Doc.
        /// </summary>
        private IPlan _immediateAnnuityPlan;

        public override int Id { get { return 818; } }

        public override string No { get { return "818"; } }

        public override string Name { get { return "New Jeevan Nidhi"; } }

        public override DateTime StartDate { get { return new DateTime(2014, 1, 27); } }

        public override bool NearBirthday { get { return true; } }

        public override int MinEntryAge { get { return 20; } }

        public override int MaxEntryAge { get { return 60; } }

        public override int MinTerm() { return 5; }

        public override int MaxTerm(PolicyDetail policyDetail) { return 35; }

        /// <summary>
        /// The minimum depends on Mode, not on Ppt: single-mode policies need at least 150000,
        /// every other mode 100000.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            if (policyDetail.Mode == TalsaRo.Core.Mode.Single)
                return 150000;
            else
                return 100000;
        }

        public override int MaxSa(PolicyDetail policyDetail) { return int.MaxValue; }

        public override int MaturityAge() { return 65; }

        protected override string BonusType { get { return "812"; } }

        protected override string FabType { get { return "ENP"; } }

        protected override int RiskCoverTimesOfAnnualPremium { get { return 10; } }

        public override int PremiumRateType { get { return Id; } }

        #region Ga

        public override bool IsGaApplicable { get { return true; } }

        public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn) { return 50; }

        #endregion

        /// <summary>
        /// The same six modes are offered whatever ppt is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt) { 
            return new List<Mode>()
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly,
                TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.MlyECS,
                TalsaRo.Core.Mode.SSS,
                TalsaRo.Core.Mode.Single
            }; 
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) { return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn); }

        #region Rebates

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) { return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn); }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) { return SaRebate.NewJeevanNidhi(policyDetail, calculationOn); }

        public override int SaMultipleOf(PolicyDetail policyDetail) { return 5000; }

        #endregion

        protected override string SurrenderTable { get { return "1"; } }

        protected override int GsvType { get { return 814; } }

        protected override int GsvBonusType { get { return 814; } }

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) { return false; }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn) { return decimal.Zero; }

        #region Riders

        /// <summary>
        /// Offers a single rider, looked up by Constants.DabRiderId and marked to be added
        /// automatically.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>() 
            { 
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false }
            };
        }

        #endregion

        /// <summary>
        /// The validator is built on first access and cached in _validator.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return this._validator ?? (this._validator = new LicPlan818Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.GaWithBonusPlan(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            { 
                new RequiredFieldRecord(){ Field = Field.Holder, Required = true},
                new RequiredFieldRecord(){ Field = Field.Term, Required = true},
                new RequiredFieldRecord(){ Field = Field.Mode, Required = true},
                new RequiredFieldRecord(){ Field = Field.Sa, Required = true}
            };
        }

        /// <summary>
        /// Offers up to two PPT choices: 1 for single premium and term itself for regular premium.
        /// Both require the vesting age age + term to stay within MaturityAge (65). For example,
        /// age 55 and term 10 gives [1, 10], while age 60 and term 5 gives only [1] because regular
        /// premium needs a term of at least 7.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();
            if (age >= 20 && age <= 60 && term >= 5 && age + term <= MaturityAge())
                result.Add(1);
            if (term >= 7 && age + term <= MaturityAge())
                result.Add(term);
            return result;
        }

        #region Commission

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.JeevanNidhi(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        #endregion

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateOthers(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        #region IAnnuity

        /// <summary>
        /// Returned by reference through AnnuityOptions, so every caller sees this same list
        /// instance.
        /// </summary>
        IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>()
        {
            AnnuityOption.ReturnOfPurchasePrice,
            AnnuityOption.ForLife,
            AnnuityOption.For5,
            AnnuityOption.For10,
            AnnuityOption.For15,
            AnnuityOption.For20,
            AnnuityOption.Increasing3Percent,
            AnnuityOption.ToSpouse50,
            AnnuityOption.ToSpouse100,
            AnnuityOption.ToSpouseRPP
        };

        /// <summary>
        /// These payout modes are separate from the premium modes in Mode(ppt); monthly here is
        /// plain Mly.
        /// </summary>
        IList<Mode> _annuityModes = new List<Mode>()
        {
            TalsaRo.Core.Mode.Yly,
            TalsaRo.Core.Mode.Hly,
            TalsaRo.Core.Mode.Qly,
            TalsaRo.Core.Mode.Mly
        };

        public override IList<AnnuityOption> AnnuityOptions { get { return this._annuityOptions; } }

        public override IList<Mode> AnnuityModes { get { return this._annuityModes; } }

        /// <summary>
        /// Caps the base cutoff at the fifth anniversary of Doc. If the base returns a date in the
        /// eighth year, the fifth anniversary is used instead. If it returns a date in the third
        /// year, that date stands.
        /// </summary>
        protected override DateTime GaUpto(PolicyDetail policyDetail, DateTime calculationOn)
        {
            //NJN has guaranteed addition upto 5th year only. Basically less of year of doc, five years & upto CalculationOn
            DateTime result = base.GaUpto(policyDetail, calculationOn);
            return new DateTime( Math.Min( Helper.AddYears(policyDetail.Doc, 5).Ticks, result.Ticks ) );
        }

        /// <summary>
        /// Bonus starts only after the guaranteed-addition period, so the two never overlap.
        /// </summary>
        protected override DateTime BonusStartDate(PolicyDetail policyDetail)
        {
            return Helper.AddYears(policyDetail.Doc, 5);
        }

        /// <summary>
        /// Zero before the maturity date. From maturity on, the amount is the immediate annuity
        /// plan's survival amount on a policy bought with the vested value, unless the status at
        /// calculationOn excludes payment.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyStatus = policyDetail.Status(calculationOn);
            var survivalBenefitValue = 0L;

            if (calculationOn < policyDetail.MaturityDate)
                survivalBenefitValue = 0;
            else
            {
                switch (policyStatus)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        survivalBenefitValue = 0;
                        break;
                    default:
                        // The copy is rebuilt on every call, so any change in policyDetail's
                        // members, sum assured or annuity choices is picked up.
                        survivalBenefitValue = this._immediateAnnuityPlan.SurvivalAmount(this.CopyForAnnuity(policyDetail), calculationOn);
                        break;
                }
            }
            return survivalBenefitValue;
        }

        /// <summary>
        /// Single premium qualifies at once. Otherwise at least 2 full premium years are needed
        /// when the term is under 10, and 3 when it is 10 or more.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Ppt == 1)
                return true;
            else if (policyDetail.Term < 10)
                return policyDetail.PremiumPaidInYears >= 2;
            else
                return policyDetail.PremiumPaidInYears >= 3;
        }

        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Adds one to the Helper.Age count from Doc to calculationOn. A count of 2 therefore
            // gives 3, which falls in the 0.7 band, and a count of 3 gives 4, which falls in the
            // 0.9 band.
            var age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (policyDetail.Ppt == 1)
            {
                if (age <= 3)
                    return (decimal)0.7;
                else
                    return 0.9M;
            }
            else
                return base.GsvFactor(policyDetail, calculationOn);
        }

        /// <summary>
        /// Follows the same premium-year thresholds as AllowGsv. Returning Term pushes the start
        /// year to the end of the term.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
                return policyDetail.Term;
            else if (policyDetail.Term < 10)
            {
                if (policyDetail.PremiumPaidInYears >= 2)
                    return 1;
                else
                    return policyDetail.Term;
            }
            else
            {
                if (policyDetail.PremiumPaidInYears >= 3)
                    return 2;
                else
                    return policyDetail.Term;
            }
        }

        public override long SurvivalAmountAsPerInstallment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SurvivalAmount(policyDetail, calculationOn);
        }

        /// <summary>
        /// Takes the expiry date from the immediate annuity plan, but passes the original policy
        /// rather than a CopyForAnnuity result.
        /// </summary>
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            return this._immediateAnnuityPlan.PolicyExpiryDate(policyDetail);
        }

        /// <summary>
        /// Builds the annuity-phase policy: a single-premium, zero-term policy dated at the
        /// source's maturity date. Its sum assured is the base plan's survival amount at maturity,
        /// and it keeps the source's annuity mode and option.
        /// </summary>
        private PolicyDetail CopyForAnnuity(PolicyDetail source)
        {
            // Calls base.SurvivalAmount, not this class's override, so the value is the deferred
            // plan's own vesting amount and not an annuity figure.
            var sa = base.SurvivalAmount(source, source.MaturityDate);
            var result = new PolicyDetail()
                         {
                             Doc = source.MaturityDate,
                             Plan = _immediateAnnuityPlan,
                             Term = 0,
                             Ppt = 1,
                             Mode = TalsaRo.Core.Mode.Single,
                             Sa = sa,
                             AnnuityMode = source.AnnuityMode,
                             AnnuityOption = source.AnnuityOption
                         };

            // Copies the member references one by one into the new policy's Members list.
            foreach (var member in source.Members)
            {
                result.Members.Add(member);
            }

            //Following statement should be after adding members since this is dependent on member age.
            result.Fup = result.MaxFupPossible;
            return result;
        }

        /// <summary>
        /// Temporarily sets Fup to MaxFupPossible so the vesting amount is computed as if every
        /// premium were paid. The finally block puts the caller's Fup back even if the annuity plan
        /// throws.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            DateTime previousFup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                var source = CopyForAnnuity(policyDetail);
                return _immediateAnnuityPlan.ReturnSchedule(source);
            }
            finally
            {
                policyDetail.Fup = previousFup;
            }
        }

        /// <summary>
        /// With deductCommutation set, the purchase price is first reduced by the commutation
        /// amount at maturity. For example, a vesting value of 300000 and a commutation of 100000
        /// leave 200000 to buy the annuity.
        /// </summary>
        public override decimal Annuity(PolicyDetail policyDetail, DateTime calculationOn, bool deductCommutation)
        {
            var source = this.CopyForAnnuity(policyDetail);
            if (deductCommutation)
                source.Sa = source.Sa - policyDetail.Plan.CommutationAmount(policyDetail, policyDetail.MaturityDate);
            return _immediateAnnuityPlan.Annuity(source, calculationOn, deductCommutation);
        }

        public override long AnnuityPurchasePrice(PolicyDetail policyDetail)
        {
            return _immediateAnnuityPlan.AnnuityPurchasePrice(CopyForAnnuity(policyDetail));
        }

        public override long Nco(PolicyDetail policyDetail)
        {
            return policyDetail.Sa;
        }

        /// <summary>
        /// Works backwards in three steps. First the immediate annuity plan turns the requested
        /// maturity figure into a vesting amount. Then the base plan turns that into this plan's
        /// sum assured, which is returned. Finally the vesting value the base reports is priced as
        /// an annuity from AnnuityStartDate, without commutation, and passed out in newMaturity.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            var tmpMaturity = 0L;
            long maturityForDnb = _immediateAnnuityPlan.Maturity2Sa(CopyForAnnuity(policyDetail), maturity, out tmpMaturity);
            // tmpMaturity is overwritten here. From now on it holds the base plan's vesting value,
            // not the first call's output.
            var result = base.Maturity2Sa(policyDetail, maturityForDnb, out tmpMaturity);
            var source = CopyForAnnuity(policyDetail);
            source.Sa = tmpMaturity;
            // A fresh copy is used so the annuity is priced on the base vesting value rather than
            // on policyDetail's current Sa.
            newMaturity = (long)this._immediateAnnuityPlan.Annuity(source, source.AnnuityStartDate, false);
            return result;
        }
        #endregion

        /// <summary>
        /// For single premium, the amount is Sa less the first premium without riders at Doc. For
        /// any other PPT it is Sa unchanged.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
                return policyDetail.Sa - policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
            else
                return policyDetail.Sa;
        }

        /// <summary>
        /// Inside the window [Doc, MaturityDate) the deferred-phase base cover applies. On any
        /// other date, including dates before Doc, the annuity plan's cover on the copied policy is
        /// used.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
                return base.RiskCover(policyDetail, calculationOn);
            else
                return this._immediateAnnuityPlan.RiskCover(CopyForAnnuity(policyDetail), calculationOn);
        }
        
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Suitable for employees, businessmen & professionals who wants a fixed income during their retirement years.",
                "Guaranteed Addition @ Rs. 50/- per thousand Sum Assured for first 5 years.",
                "Participation in Profit from 6th policy year onwards till the end of deferment period.",
                "If the death occurs during the deferment period, Sum Assured Along with Guaranteed Additions, vested Bonus and Final Additional Bonus, if any, will be payable.",
                "Facility to receive 1/3 of the NCO on vesting / maturity as Tax Free Income.",
                "Option to purchase immediate annuity or to purchase deferred pension product from Life Insurance Corporation of India.",
                "Premiums paid allowed for IT Rebate under Section 80 C."
            };
        }

        public override string HighlightsImage
        {
            get
            {
                return "retirestate.png";
            }
        }

        #region Calculations

        /// <summary>
        /// Returns an empty list unless policyDetail and its Plan are set and the plan implements
        /// IAnnuity.
        /// </summary>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && policyDetail.Plan is IAnnuity)
            {
                // Runs CashFlow on policyDetail before EarlyDeath.General is called.
                policyDetail.CashFlow();
                // For a date after maturity, the date is moved forward to at least the end of the
                // guaranteed annuity period. It is never moved back.
                if (calculationOn > policyDetail.MaturityDate)
                    calculationOn = new DateTime(Math.Max(calculationOn.Ticks, _immediateAnnuityPlan.GuaranteedAnnuityUpto(policyDetail).Ticks));
                return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
            }
            else
                return new List<CashInOutRecord>();
        }

        #region Commutation

        /// <summary>
        /// About one third of the vesting amount may be commuted.
        /// </summary>
        public override decimal CommutationPercentage { get { return 0.333333M; } }

        #endregion
        #region Death

        /// <summary>
        /// Death benefit during the deferment period. Lapsed and paid-up policies get the paid-up
        /// value plus vested bonus and guaranteed additions, and no rider cover. Any other status
        /// gets Sa times the death multiplier plus bonus, FAB, guaranteed and loyalty additions,
        /// and the in-force riders.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var result = 0L;
            var status = Status(policyDetail, calculationOn);
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                result = PaidupValue(policyDetail, calculationOn, true);
                long vestedBonus = VestedBonus(policyDetail, calculationOn);
                long guaranteedAdditions = GaAmount(policyDetail, calculationOn, true);
                result = result + vestedBonus + guaranteedAdditions;
            }
            else
            {
                //During term/deferment period

                var previousFup = policyDetail.Fup;
                var previousCalculationOn = calculationOn;
                try
                {
                    // For an in-force policy, the additions are counted up to the next premium
                    // anniversary at least. If premiums are paid three full years and Fup falls
                    // after the third anniversary, Fup moves to the fourth anniversary, and an
                    // earlier calculationOn is raised to it.
                    if (status == PolicyStatus.Inforce && policyDetail.Fup <= policyDetail.MaxFupPossible)
                    {
                        int premiumPaidInYears = policyDetail.PremiumPaidInYears;
                        if (policyDetail.Doc.AddYears(premiumPaidInYears) < policyDetail.Fup)
                            policyDetail.Fup = policyDetail.Doc.AddYears(premiumPaidInYears + 1);
                        if (calculationOn < policyDetail.Fup)
                            calculationOn = policyDetail.Fup;
                    }
                    else if (status == PolicyStatus.FullyPaidup)
                    {
                        // For a fully paid-up policy before maturity, the date is moved to the
                        // next policy anniversary after the completed years.
                        var years = policyDetail.YearsCompleted(calculationOn);
                        if (calculationOn < policyDetail.MaturityDate)
                            calculationOn = policyDetail.Doc.AddYears(years + 1);
                    }

                    long vestedBonus = BonusAmount(policyDetail, calculationOn);
                    long fabAmount = FabAmount(policyDetail, calculationOn);
                    long guaranteedAdditions = GaAmount(policyDetail, calculationOn, true);
                    long loyaltyAddition = LaAmount(policyDetail, calculationOn, true);
                    // The death multiplier uses the caller's original date, while the additions
                    // above use the adjusted date.
                    result = (long)Math.Round(result + (policyDetail.Sa * DeathMultiplier(policyDetail, previousCalculationOn)), 0);
                    result += vestedBonus + fabAmount + guaranteedAdditions + loyaltyAddition;
                }
                finally
                {
                    // Fup must be put back because it was changed on the caller's object.
                    // calculationOn is restored because the rider loop below has to test the real
                    // date.
                    policyDetail.Fup = previousFup;
                    calculationOn = previousCalculationOn;
                }

                // A rider adds cover only while calculationOn is within that rider's own term from
                // Doc.
                foreach (var p in policyDetail.Riders)
                {
                    if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, p.Term))
                        result = result + p.Rider.RiskCover(policyDetail, p.Member, calculationOn);
                }
            }
            return result;
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return PermanentDisability.General(policyDetail, calculationOn);
        }

        #endregion

        public override DateTime EndDate { get { return new DateTime(2020, 1, 15); } }

        #endregion
        #endregion
    }

    /// <summary>
    /// The rules mostly branch on Ppt: single premium (Ppt 1) against regular premium (Ppt &gt; 1).
    /// </summary>
    public class LicPlan818Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan818Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Compares Doc with the start of the financial year containing the plan's StartDate,
            // not with StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= 20), "Minimum Age must be >= 20 years near birthday", "HolederDob"));
            // Single premium is capped by Plan.MaxEntryAge (60 here), while regular premium is
            // capped at a fixed 58.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Ppt == 1 && x.Age <= x.Plan.MaxEntryAge) || (x.Ppt > 1 && x.Age <= 58)), "Max Age at entry allowed is 58 for regular premium & 60 for single Premium", "HolederDob"));
            AddValidation("MinMaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age >= 55), "Min Vesting Age must be 55 years (near birthday)", "Term"));
            AddValidation("MaxMaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 65), "Max Vesting Age must be 65 years (near birthday)", "Term"));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Ppt == 1 && x.Term >= 5) || (x.Ppt > 1 && x.Term >= 7)), "Min Term must be 7 for regular premium  and 5 for single premium", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term || x.Ppt == 1 ), "PPT must be 1 or same as Term", "Ppt"));
            // Mode.All is accepted so a policy not yet tied to a single mode still passes.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Ppt == 1 && x.Sa >= 150000) || (x.Ppt > 1 && x.Sa >= 100000)), string.Format("Sum Assured should be >= {0} for regular premium & {1} for single premium", 100000, 150000), "Sa"));
            // The multiple comes from the plan (5000 here), but the message always states 5000.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }
    }
}
