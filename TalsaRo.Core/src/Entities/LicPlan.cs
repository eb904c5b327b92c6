/*
 * Computes premiums, payment schedules, bonuses, guaranteed and loyalty additions, surrender,
 * paid-up and loan values, risk cover and annuity figures for one insurance plan, given a
 * PolicyDetail and a calculation date. Subclasses supply plan-specific rates, limits and tables
 * through abstract and virtual members, and the base class combines them with injected rate
 * services. A premium rate flows into PremiumWithoutRider, then Premium (adding riders), then the
 * service-tax methods. Bonus, guaranteed-addition, fab and loyalty amounts feed
 * RiskCoverCalculation and the surrender values, which are scaled by factors from the surrender
 * service. The instance holds shared state: a single cached basic-premium row, lazily loaded
 * lists, the bonus valuation date, and a general setting that is reloaded whenever a
 * GeneralSettingSavedMessage arrives.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using MvvmCross;
using TalsaRo.Core.Services;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Base class for every plan; a subclass must provide identity, entry and term limits, rider
    /// list, premium modes, tax and rebate rates, surrender table and validator, and may override
    /// any virtual default shown here.
    /// </summary>
    public abstract class LicPlan: IPlan
    {
        #region Non domain fields, property and constructor
        //Non domain fields and properties
        private readonly IBasicPremiumService _basicPremiumService;
        private readonly IBonusService _bonusService;
        private readonly IFabService _fabService;
        private readonly ISurrenderService _surrenderService;
        private readonly IRiderService _riderService;
        private readonly ILoyaltyService _loyaltyService;
        private readonly ISurrenderGsvService _surrenderGsvService;
        private readonly ISurrenderGsvBonusService _surrenderGsvBonusService;
        /// <summary>
        /// DateTime.MinValue marks "not loaded yet"; the BonusLastValuationOn getter replaces it
        /// with the service value on first read.
        /// </summary>
        private DateTime _bonusLastValuationOn = DateTime.MinValue;
        private IList<RiderApplicable> _riders;
        /// <summary>
        /// One-entry cache shared by all three BasicPremium overloads. Each overload overwrites
        /// only the key fields it uses, so fields such as FromYear, PlanOption or Gender may still
        /// hold values from an earlier lookup by another overload.
        /// </summary>
        private BasicPremium _lastBasicPremium;
        private IList<string> _highlights;
        private IMvxMessenger _messenger;
        private GeneralSetting _generalSetting;
        private MvxSubscriptionToken _mvxMessageTokenGeneralSettingSaved;
        /// <summary>
        /// Stays null until the PremiumChangeYear getter creates an empty list; it holds the policy
        /// years in which the premium rate may change and is read by PremiumChangeRequired and
        /// PaymentSchedule.
        /// </summary>
        private IList<int> _premiumChangeYear = null;
        private IList<LoyaltyBasedOnRecord> _loyaltyBasedOnAllowed = null;
        private IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>();
        private IList<Mode> _annuityModes = new List<Mode>();
        /// <summary>
        /// Default choices for paying the maturity amount in instalments; a non-empty list makes
        /// IsMaturityInstallmentsAvailable true and lets PolicyExpiryDate extend the expiry by the
        /// instalment period.
        /// </summary>
        protected IList<Int32> _maturityInstallments = new List<Int32>() { 2, 3, 4, 5, 6, 7, 8, 9, 10};        
        protected IList<Mode> _maturityInstallmentModes = new List<Mode>() { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly };
        #endregion

        #region Constructors
        /// <summary>
        /// The MvvmCross IoC container must already resolve IGeneralSettingService and
        /// IMvxMessenger, because the constructor loads the general setting and subscribes to its
        /// save message before the object is returned.
        /// </summary>
        public LicPlan(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, 
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
        {
            _basicPremiumService = basicPremiumService;
            _bonusService = bonusService;
            _fabService = fabService;
            _surrenderService = surrenderService;
            _riderService = riderService;
            _loyaltyService = loyaltyService;
            _surrenderGsvService = surrenderGsvService;
            _surrenderGsvBonusService = surrenderGsvBonusService;
            this.LoadGeneralSetting();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // The token is kept in a field because the MvvmCross messenger holds subscriptions
            // weakly by default and drops one once its token is garbage collected; without the
            // field, later saves would stop refreshing _generalSetting.
            _mvxMessageTokenGeneralSettingSaved = _messenger.Subscribe<GeneralSettingSavedMessage>(GeneralSettingSavedMessageReceived);
        }
        #endregion

        #region Sub class must override
        //Sub class mudt override
        public abstract Int32 Id { get; }
        public abstract String No { get; }
        public abstract String Name { get; }
        public virtual String FullName
        {
            // Combines the two abstract members, so a plan with Name "X" and No "1" shows as "X
            // (1)".
            get { return String.Format("{0} ({1})", this.Name, this.No); }
        }
        public abstract DateTime StartDate { get; }
        public virtual DateTime EndDate { get { return DateTime.MaxValue; } }
        /// <summary>
        /// Rates apply from the start of the financial year containing StartDate; MinDocAllowed
        /// returns the same date.
        /// </summary>
        public virtual DateTime ApplicableFrom { get {return Helper.FinancialYearStartDate(this.StartDate); } }
        public abstract Int32 MinEntryAge { get; }
        public abstract Int32 MaxEntryAge { get; }
        public virtual Boolean MaleAllowed { get{return true;}}
        public virtual Boolean FemaleAllowed { get{return true;}}
        public virtual Boolean NearBirthday { get{return true;}}
        protected abstract String BonusType { get;}
        protected abstract String FabType { get; }
        public abstract Int32 PremiumRateType { get; }
        protected abstract IList<String> GetHighlights();
        public abstract String HighlightsImage { get; }
        protected virtual Boolean BonusUptoTerm { get {return true;}}
        protected abstract Boolean LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn);
        protected virtual Decimal HighPremiumRebate(Decimal premium, PolicyDetail policyDetail, DateTime calculationOn) { return Decimal.Zero; }
        protected virtual Decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn) { return Decimal.Zero; }
        protected abstract IList<RequiredFieldRecord> GetRequiredFields();
        /// <summary>
        /// GetRiders is called on the first read and its list is reused afterwards; a null result
        /// is requested again on the next read.
        /// </summary>
        public virtual IList<RiderApplicable> Riders { get { if (_riders == null) { _riders = GetRiders(); } return _riders; } }
        protected abstract IList<RiderApplicable> GetRiders();
        protected abstract IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption);
        public virtual Decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn) { return Decimal.Zero; }
        public abstract IList<Mode> Mode(int ppt);
        public virtual Decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, Boolean death) { return Decimal.Zero; }
        public virtual ITExemptionType ITExemptionType { get { return ITExemptionType.Sec80C; } }
        protected abstract Decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn);
        public abstract Decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn);
        protected abstract Decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn);
        /// <summary>
        /// The default is an empty list, which means the year-based BasicPremium overload treats a
        /// cached rate as valid for every policy year.
        /// </summary>
        protected virtual IList<int> PremiumChangeYear { get { return _premiumChangeYear ?? (_premiumChangeYear = new List<int>()); } }
        /// <summary>
        /// Created empty on first read; a subclass overrides the property to list the allowed
        /// loyalty bases.
        /// </summary>
        public virtual IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed { get { if (_loyaltyBasedOnAllowed == null) { _loyaltyBasedOnAllowed =  new List<LoyaltyBasedOnRecord>(); } return _loyaltyBasedOnAllowed; } }
        public abstract Int32 MinTerm();
        public abstract Int32 MaxTerm(PolicyDetail policyDetail);
        public abstract Int32 MinSa(PolicyDetail policyDetail);
        public abstract Int32 MaxSa(PolicyDetail policyDetail);
        public abstract Int32 MaturityAge();
        public abstract Int32 SaMultipleOf(PolicyDetail policyDetail);
        public abstract IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail);        
        protected abstract string SurrenderTable { get; }
        public abstract EntityValidatorBase<PolicyDetail> Validator { get; }
        public abstract Decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn);
        public abstract Decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn);
        public abstract DateTime SuggestBackDate(PolicyDetail policyDetail);        
        public abstract int BackDateMonth(DateTime newDoc, DateTime oldDoc);
        #endregion

        #region Virtual Methods
        //Virtual methods
        public virtual int Age(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Uses the plan's NearBirthday rule on the holder's date of birth; a missing
            // PolicyDetail or Holder yields 0 instead of an exception. HolderAge below computes
            // the same value.
            if (policyDetail != null && policyDetail.Holder != null)
            {
                return Helper.Age(this.NearBirthday, policyDetail.Holder.Dob, calculationOn);
            }
            else
            {
                return 0;
            }
        }
        public virtual int AgeLastBirthday(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Holder != null)
            {
                // Passes false in place of NearBirthday, so this is the age at last birthday
                // whatever rule the plan uses.
                return Helper.Age(false, policyDetail.Holder.Dob, calculationOn);
            }
            else
            {
                return 0;
            }
        }
        public virtual int HolderAge(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Holder != null)
            {
                return Helper.Age(this.NearBirthday, policyDetail.Holder.Dob, calculationOn);
            }
            else
            {
                return 0;
            }
        }
        public virtual int JointHolderAge(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.JointHolder != null)
            {
                // Returns 0 when there is no joint holder, which is the normal case because
                // IsJointHolderRequired defaults to false.
                return Helper.Age(this.NearBirthday, policyDetail.JointHolder.Dob, calculationOn);
            }
            else
            {
                return 0;
            }
        }
        public virtual int ProposerAge(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Proposer != null)
            {
                return Helper.Age(this.NearBirthday, policyDetail.Proposer.Dob, calculationOn);
            }
            else
            {
                return 0;
            }
        }
        public virtual IList<Int32> Term(PolicyDetail policyDetail) 
        {
            IList<int> terms = new List<int>();

            // Offers no terms at all when the entry age is outside the plan range. Example: Age
            // 30, MinTerm 12, MaturityAge 75, MaxTerm 35 gives terms 12 to 35; with MaxTerm 60 the
            // maturity limit stops the loop at 45.
            if (policyDetail.Age >= this.MinEntryAge && policyDetail.Age <= this.MaxEntryAge)
            {
                for (Int32 i = this.MinTerm(); policyDetail.Age + i <= this.MaturityAge(); i++)
                {
                    if (i <= this.MaxTerm(policyDetail))
                    {
                        terms.Add(i);
                    }
                }
            }
            return terms;
        }
        
        public virtual Boolean IsTermValid(PolicyDetail policyDetail, Int32 term) 
        {
            // Applies the same term and maturity-age bounds as Term but does not check the entry
            // age, so it can accept a term for an age Term would reject.
            return term >= this.MinTerm() && term <= this.MaxTerm(policyDetail) && !(term + policyDetail.Age > this.MaturityAge());
        }

        public virtual IList<Int32> Ppt(PolicyDetail policyDetail)
        {
            // Unpacks the policy fields the abstract Ppt overload needs; the result depends only
            // on age, term, accumulation term and survival benefit option.
            IList<int> ppt = this.Ppt(policyDetail.Age, policyDetail.Term, policyDetail.AccumulationTerm, policyDetail.SurvivalBenefitOption);
            return ppt;
        }

        public virtual IList<TermPpt> TermPpt(int age)
        {
            IList<TermPpt> termppt = new List<TermPpt>();
            // Reads every basic premium row for this plan's rate type at the given age and keeps
            // only the Term of each; Distinct relies on TermPpt's equality, and a null result
            // leaves the list empty.
            IList<BasicPremium> rows = _basicPremiumService.BasicPremium(this.PremiumRateType, age);

            if (rows != null)
            {
                termppt = rows.Select(bm => new TermPpt
                {
                    Term = bm.Term
                }).Distinct().OrderBy(x => x.Term).ToList();
            }
            return termppt;
        }

        public virtual IList<Int32> AccumulationTerm(PolicyDetail policyDetail) 
        {
            // Default for plans without an accumulation period; subclasses that use
            // AccumulationTerm return the allowed values.
            return new List<Int32>();
        }

        public virtual Decimal Premium(PolicyDetail policyDetail, DateTime calculationOn, Decimal rate = 0)
        {
            Decimal premium = Decimal.Zero;            
            // Once PayPremiumForYears have passed since Doc, no premium is due; a value of 0 means
            // no such limit.
            if (policyDetail.PayPremiumForYears == 0 || calculationOn < policyDetail.Doc.AddYears(policyDetail.PayPremiumForYears))
            {
                // The base premium is left unrounded so that rider premiums are added first and
                // the total is rounded only once at the end.
                premium = this.PremiumWithoutRider(policyDetail, calculationOn, rate, false);
                // Helper.Age is applied to Doc rather than a birth date, so this counter follows
                // policy years and is compared with each rider's Ppt; a rider's premium is added
                // only while the counter is no greater than rd.Ppt.
                int ageOfPolicyHolder = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
                foreach (RiderDetail rd in policyDetail.Riders)
                {
                    if (ageOfPolicyHolder <= rd.Ppt)
                    {
                        // A premium already stored on the rider detail wins; only a zero value
                        // makes the rider recompute its premium, always as at Doc.
                        if (rd.Premium != Decimal.Zero)
                        {
                            premium += rd.Premium;
                        }
                        else
                        {
                            premium += rd.Rider.Premium(policyDetail, rd, policyDetail.Doc);
                        }
                    }
                }
            }
            // Decimal Math.Round rounds to the nearest whole number with midpoint to even, so
            // 2450.5 becomes 2450 and 2451.5 becomes 2452.
            return Math.Round(premium);
        }

        public virtual Decimal PremiumWithoutRider(PolicyDetail policyDetail, DateTime calculationOn, Decimal rate = 0, Boolean round = true)
        {
            Decimal premiumRate = rate;
            Decimal premium = 0;

            // Uses the same premium-paying limit as Premium and also returns 0 for a null
            // PolicyDetail.
            if (policyDetail != null && (policyDetail.PayPremiumForYears == 0 || calculationOn < policyDetail.Doc.AddYears(policyDetail.PayPremiumForYears)))
            {                
                // A caller-supplied nonzero rate skips the table lookup, which lets callers price
                // with a known rate.
                if (premiumRate == Decimal.Zero)
                {                    
                    premiumRate = this.PremiumRate(policyDetail, calculationOn);
                }
                //Rebates
                Decimal modeRebate = premiumRate * this.ModeRebate(policyDetail, calculationOn);                
                // Rates are per 1000 of sum assured and rebates are added as signed amounts.
                // Example: rate 50, ModeRebate 0.02 gives 1, SARebate -2, Sa 100000 gives (50 + 1
                // - 2) * 100000 / 1000 = 4900 a year.
                Decimal saRebate = this.SARebate(policyDetail, calculationOn);
                //Premium
                Decimal totalPremium = (premiumRate + modeRebate + saRebate) * policyDetail.Sa / 1000m;
                // The high-premium rebate is worked out from the yearly total, not the
                // per-instalment amount, and both rebates are added, so negative values lower the
                // premium.
                Decimal highPremiumRebate = this.HighPremiumRebate(totalPremium, policyDetail, calculationOn);
                Decimal specialRebate = this.SpecialRebate(policyDetail, calculationOn);
                totalPremium = totalPremium + highPremiumRebate + specialRebate;
                // The yearly amount is split over the instalments in the mode; if
                // InstallmentInMode gives 2 for half-yearly, 4900 becomes 2450. The result is then
                // floored at zero so rebates cannot make it negative.
                premium = totalPremium / Helper.InstallmentInMode(policyDetail.Mode);
                if (round)
                {
                    premium = Math.Max(Decimal.Zero, Math.Round(premium));
                }
                else
                {
                    premium = Math.Max(Decimal.Zero, premium);
                }
            }
            return premium;
        }

        public virtual Decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int ageOfPolicyHolder = 0;
            Decimal premiumRate = 0;

            if (policyDetail != null)
            {
                // The counter is the policy year as used in Premium; beyond Ppt years no rate
                // applies and 0 is returned. Example: with Ppt 15, the counter is 16 in the
                // sixteenth policy year and the rate is 0.
                ageOfPolicyHolder = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
                if (ageOfPolicyHolder > policyDetail.Ppt)
                {
                    return Decimal.Zero;
                }
                // The policy year is passed as the year argument, so the cached lookup can keep or
                // refresh the rate according to PremiumChangeYear.
                premiumRate = this.BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.AccumulationTerm, policyDetail.Ppt, ageOfPolicyHolder, policyDetail.Sa);
            }
            return premiumRate;
        }

        public virtual Decimal PremiumWithServiceTax(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn, Decimal premium)
        {            
            Decimal totalPremium = premium;
            // A zero premium argument means "work it out": the full premium with riders is
            // calculated at calculationOn.
            if (totalPremium == Decimal.Zero)
            {
                totalPremium = this.Premium(policyDetail, calculationOn, 0);
            }
            // Tax is a rate applied to the total and the sum is rounded once. Example: 10000 at
            // 0.045 gives 450 and a net 10450.
            Decimal serviceTax = this.ServiceTaxRate(policyDetail, dueDate, calculationOn) * totalPremium;
            Decimal netPremium = Math.Round(totalPremium + serviceTax);
            return netPremium;
        }

        public virtual Decimal ServiceTax(Decimal premium, PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            Decimal serviceTax = this.ServiceTaxRate(policyDetail, dueDate, calculationOn);
            // Returns only the rounded tax on the premium given; PaymentSchedule adds it to each
            // instalment.
            return Math.Round(premium * serviceTax);
        }

        public virtual DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            // Grace lasts one calendar month for yearly, half-yearly and quarterly modes and 15
            // days for every other mode.
            if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly)
            {
                return Helper.AddMonths(dueDate, 1);
            }
            else
            {
                return dueDate.AddDays(15);
            }
        }

        protected virtual Decimal BasicPremium(Int32 age, Int32 term, Int32 accumulationTerm, Int32 ppt, Int32 year, long sa)
        {
            // Reuses the cached rate when age, term and Ppt match and either the year is the same
            // or no premium change year lies between the cached year and the requested one.
            // Example: PremiumChangeYear {1, 6}, cached year 3: year 4 reuses the rate, year 6
            // triggers a fresh lookup.
            if (_lastBasicPremium != null && _lastBasicPremium.Age == age && _lastBasicPremium.Term == term && _lastBasicPremium.Ppt == ppt)
            {                
                if (_lastBasicPremium.FromYear == year)
                {
                    return _lastBasicPremium.Rate;                    
                }
                else
                {
                    if (!this.PremiumChangeRequired(_lastBasicPremium.FromYear, year))
                    {
                        return _lastBasicPremium.Rate;
                    }
                }
            }

            // The cache is updated only when the service finds a row; a missing row returns 0 and
            // leaves the previous cached row in place.
            BasicPremium bm = _basicPremiumService.BasicPremium(this.PremiumRateType, age, term, ppt, year, null);
            if (bm != null)
            {
                if (_lastBasicPremium == null)
                {
                    _lastBasicPremium = new BasicPremium();
                }
                _lastBasicPremium.Age = age;
                _lastBasicPremium.Term = term;
                _lastBasicPremium.Ppt = ppt;
                _lastBasicPremium.FromYear = year;
                _lastBasicPremium.Rate = bm.Rate;
                return bm.Rate;
            }
            return Decimal.Zero;
        }

        protected virtual Decimal BasicPremium(Int32 age, Int32 term, Int32 accumulationTerm, Int32 ppt, Int32 option)
        {
            // This overload keys the cache on the plan option and ignores FromYear, so the rate
            // does not vary by policy year.
            if (_lastBasicPremium != null && _lastBasicPremium.Age == age && _lastBasicPremium.Term == term && _lastBasicPremium.Ppt == ppt && _lastBasicPremium.PlanOption == option)
            {
                return _lastBasicPremium.Rate;
            }

            BasicPremium bm = _basicPremiumService.BasicPremium(this.PremiumRateType, age, term, ppt, option);
            if (bm != null)
            {
                if (_lastBasicPremium == null)
                {
                    _lastBasicPremium = new BasicPremium();
                }
                _lastBasicPremium.Age = age;
                _lastBasicPremium.Term = term;
                _lastBasicPremium.Ppt = ppt;
                _lastBasicPremium.PlanOption = option;
                _lastBasicPremium.Rate = bm.Rate;
                return bm.Rate;
            }
            return Decimal.Zero;
        }
        protected virtual Decimal BasicPremium(Int32 age, Int32 term, Int32 ppt, Int32 option, Gender gender)
        {
            // Gender is stored in the cache as its integer value so it can be compared with the
            // BasicPremium row's Gender field.
            if (_lastBasicPremium != null && _lastBasicPremium.Age == age && _lastBasicPremium.Term == term && _lastBasicPremium.Ppt == ppt && _lastBasicPremium.PlanOption == option && _lastBasicPremium.Gender == (int)gender)
            {
                return _lastBasicPremium.Rate;
            }

            BasicPremium bm = _basicPremiumService.BasicPremium(this.PremiumRateType, age, term, ppt, option, gender);
            if (bm != null)
            {
                if (_lastBasicPremium == null)
                {
                    _lastBasicPremium = new BasicPremium();
                }
                _lastBasicPremium.Age = age;
                _lastBasicPremium.Term = term;
                _lastBasicPremium.Ppt = ppt;
                _lastBasicPremium.PlanOption = option;
                _lastBasicPremium.Gender = (int)gender;
                _lastBasicPremium.Rate = bm.Rate;
                return bm.Rate;
            }
            return Decimal.Zero;
        }

        public virtual DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            // With this default, RiskCover's before-risk-date branch can never be taken, since no
            // date is both on or after Doc and before Doc.
            return policyDetail.Doc;
        }

        protected virtual Decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A multiplier of 1 means death cover equals the sum assured; RiskCoverCalculation and
            // SucAmount multiply Sa by this value.
            return Decimal.One;
        }

        protected virtual DateTime BonusLastValuationOn
        {
            get
            {
                // If the service itself returns DateTime.MinValue, the sentinel stays and the
                // service is asked again on every read.
                if (_bonusLastValuationOn == DateTime.MinValue)
                {
                    _bonusLastValuationOn = _bonusService.BonusLastValuationOn(BonusType);
                }
                return _bonusLastValuationOn;
            }
        }
        public virtual Boolean IsBonusApplicable
        {
            // Bonus applies only when the subclass gives a BonusType with non-blank text.
            get { return !String.IsNullOrWhiteSpace(this.BonusType); }
        }

        protected virtual Decimal FutureBonusRate(PolicyDetail policyDetail) 
        {
            // A positive bonus rate entered on the policy overrides the service's future rate for
            // the plan's bonus type, term and Sa.
            if (policyDetail.BonusRate > 0)
            {
                return policyDetail.BonusRate;
            }
            else
            {
                return _bonusService.FutureBonusRate(BonusType, policyDetail.Term, policyDetail.Sa);
            }
        }

        public virtual Decimal BonusRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A missing bonus row gives a rate of 0 rather than an exception.
            Bonus bonus = _bonusService.BonusRate(BonusType, policyDetail.Term, policyDetail.Sa, calculationOn, false);
            if (bonus == null)
            {
                return 0;
            }
            return bonus.Rate;
        }
        public virtual Decimal BonusRateAfterPPT(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Plans whose bonus rate changes after the premium-paying term override this; by
            // default it is the ordinary rate.
            return this.BonusRate(policyDetail, calculationOn);
        }
        public virtual PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.Common(policyDetail, calculationOn);
        }

        public virtual Int64 BonusAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 bonusAmount = 0;
            // No bonus is accrued before the risk has started or for plans without a bonus type.
            if (!String.IsNullOrEmpty(this.BonusType) && RiskStartDate(policyDetail) <= calculationOn)
            {
                Decimal rate = FutureBonusRate(policyDetail);
                // Reading the property fills the cached valuation date before the bonus
                // calculation runs.
                var d = BonusLastValuationOn;
                DateTime upto = BonusUpto(policyDetail, calculationOn);
                // The bonus runs from BonusStartDate to BonusUpto at the larger of the two rates,
                // with the policy's step rate, term and Sa, plus the latest valuation date and
                // declared rates from the bonus service.
                bonusAmount = BonusCalculationService.BonusCalculation(this.BonusStartDate(policyDetail), upto, Math.Max(rate, policyDetail.BonusRate), policyDetail.BonusStepRate, true, policyDetail.Term, policyDetail.Sa, _bonusService.BonusLastValuationOn(BonusType), _bonusService.BonusRate(BonusType));
            }
            return bonusAmount;
        }

        public virtual Int64 VestedBonus(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (String.IsNullOrEmpty(this.BonusType)) { return 0; }
            Int64 vestedBonus = 0;
            DateTime bonusStartDate = BonusStartDate(policyDetail);
            DateTime vestedBonusUpto = this.VestedBonusUpto(policyDetail, calculationOn);
            // Counts completed policy years from Doc to the vesting date; the eligibility
            // thresholds below compare against this number.
            Int64 age = Helper.Age(false, policyDetail.Doc, vestedBonusUpto);
            // Bonus vests only after a minimum number of completed years that depends on when the
            // policy began and, for later policies, on the calculation date: 2 years for the
            // earliest policies, then 5 years for calculations before the second cutoff, otherwise
            // 3. The amount calculation is the same in each branch.
            if (policyDetail.Doc < new DateTime(1973, 4, 1))
            {
                if (age >= 2)
                {
                    vestedBonus = BonusCalculationService.BonusCalculation(bonusStartDate, vestedBonusUpto, Math.Max(policyDetail.BonusRate, this.FutureBonusRate(policyDetail)), policyDetail.BonusStepRate, true, policyDetail.Term, policyDetail.Sa, _bonusService.BonusLastValuationOn(BonusType), _bonusService.BonusRate(BonusType));
                }
            }
            else if (policyDetail.Doc >= new DateTime(1973, 4, 1))
            {
                if (calculationOn < new DateTime(2002, 4, 1))
                {
                    if (age >= 5)
                    {
                        vestedBonus = BonusCalculationService.BonusCalculation(bonusStartDate, vestedBonusUpto, Math.Max(policyDetail.BonusRate, this.FutureBonusRate(policyDetail)), policyDetail.BonusStepRate, true, policyDetail.Term, policyDetail.Sa, _bonusService.BonusLastValuationOn(BonusType), _bonusService.BonusRate(BonusType));
                    }
                }else if (age >= 3)
                {
                    vestedBonus = BonusCalculationService.BonusCalculation(bonusStartDate, vestedBonusUpto, Math.Max(policyDetail.BonusRate, this.FutureBonusRate(policyDetail)), policyDetail.BonusStepRate, true, policyDetail.Term, policyDetail.Sa, _bonusService.BonusLastValuationOn(BonusType), _bonusService.BonusRate(BonusType));
                }
            }            
            return vestedBonus;
        }

        protected virtual DateTime VestedBonusUpto(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int age = 0;
            DateTime vestedBonusUpto;

            // When the last payment is earlier than Fup, bonus vests up to the policy anniversary
            // reached (capped at the term) if bonus runs to term, or up to Ppt years if it stops
            // with premiums.
            if (policyDetail.LastPaymentDate < policyDetail.Fup)
            {
                if (this.BonusUptoTerm)
                {
                    age = Math.Min(policyDetail.Term, Helper.Age(false, policyDetail.Doc, calculationOn));
                    vestedBonusUpto = Helper.AddYears(policyDetail.Doc, age);
                }
                else
                {
                    age = policyDetail.Ppt;
                    vestedBonusUpto = Helper.AddYears(policyDetail.Doc, age);
                }
            }
            else
            {
                // Otherwise bonus vests to the last whole policy year before the earlier of
                // calculationOn and Fup. Example: calculationOn at Doc plus 7 years 4 months with
                // a later Fup gives 7 and a vesting date of Doc plus 7 years.
                age = Helper.Age(false, policyDetail.Doc, new DateTime(Math.Min(calculationOn.Ticks, policyDetail.Fup.Ticks)));
                vestedBonusUpto = Helper.AddYears(policyDetail.Doc, age);
            }

            // For a calculation date not in the future, the vesting date is pulled back to the
            // year of the last bonus valuation when it lies more than 12 months beyond that
            // valuation, since later bonus has not been declared yet.
            if (calculationOn <= DateTime.Today && BonusLastValuationOn > DateTime.MinValue && vestedBonusUpto > BonusLastValuationOn && Helper.AgeInMonths(false, BonusLastValuationOn, vestedBonusUpto) > 12)
            {
                try
                {
                    // A day that does not exist in the valuation year, such as 29 February, makes
                    // the DateTime constructor throw; the catch keeps the unchanged vesting date.
                    vestedBonusUpto = new DateTime(BonusLastValuationOn.Year, vestedBonusUpto.Month, vestedBonusUpto.Day);
                }
                catch
                {
                }
            }

            return vestedBonusUpto;
        }

        protected virtual DateTime BonusUpto(PolicyDetail policyDetail, DateTime calculationOn)
        {
            DateTime upto;
            // Only limited-pay policies (Term different from Ppt) that are fully paid up or
            // matured can accrue bonus past Fup; all other cases stop at Fup.
            if (policyDetail.Term != policyDetail.Ppt)
            {
                PolicyStatus status = policyDetail.Status(calculationOn);
                if (status == PolicyStatus.FullyPaidup || status == PolicyStatus.Matured)
                {
                    //BonusUptoTerm
                    if (this.BonusUptoTerm)
                    {
                        // Takes the later of calculationOn and Fup and, past Fup, rounds up to the
                        // next policy anniversary. Example: Fup at Doc plus 15 years,
                        // calculationOn at Doc plus 17 years 3 months: 17 completed years, so upto
                        // becomes Doc plus 18 years, then capped at MaturityDate.
                        upto = new DateTime(Math.Max(calculationOn.Ticks, policyDetail.Fup.Ticks));
                        if (calculationOn > policyDetail.Fup)
                        {
                            int age = Helper.Age(false, policyDetail.Doc, upto);
                            if (policyDetail.Doc.AddYears(age) < upto)
                            {
                                upto = policyDetail.Doc.AddYears(age + 1);
                            }
                        }
                        upto = new DateTime(Math.Min(upto.Ticks, policyDetail.MaturityDate.Ticks));
                    }
                    else
                    {
                        upto = policyDetail.Fup;
                    }
                }
                else
                {
                    upto = policyDetail.Fup;
                }
            }
            else
            {
                upto = policyDetail.Fup;
            }
            return upto;
        }


        public virtual Int64 FabAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 fab = 0;
            // Plans without a FabType return 0.
            if (!String.IsNullOrEmpty(this.FabType))
            {
                PolicyStatus status = policyDetail.Status(calculationOn);
                int age = 0;
                DateTime upto;
                if (status == PolicyStatus.Matured || status == PolicyStatus.FullyPaidup)
                {
                    upto = calculationOn;
                }
                else
                {
                    // A policy that is neither matured nor fully paid up earns fab only up to its
                    // Fup.
                    upto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
                }
                // The duration counts a started policy year as complete. Example: upto at Doc plus
                // 6 years 2 months gives 6, then 7 because the anniversary falls before upto.
                age = Helper.Age(false, policyDetail.Doc, upto);
                if (policyDetail.Doc.AddYears(age) < upto)
                {
                    age++;
                }
                // When bonus stops with premiums, the duration cannot exceed the premium-paying
                // term.
                if (!this.BonusUptoTerm && age > policyDetail.Ppt)
                {
                    age = policyDetail.Ppt;
                }
                Fab f = _fabService.FabRate(FabType, age, policyDetail.Sa);
                // The fab rate is per 1000 of Sa and a missing rate row gives 0. Example: rate 25
                // on Sa 200000 gives 5000.
                fab = (Int64)Math.Round(((f == null ? 0 : f.Rate) / 1000) * policyDetail.Sa);
            }
            return fab;
        }

        public virtual Int64 InterimBonusAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 interimBonus = 0;
            int bonusAvailable = policyDetail.YearsCompleted(calculationOn);
            // Interim bonus needs at least 3 completed policy years and a bonus type.
            if (!String.IsNullOrEmpty(this.BonusType) && bonusAvailable >= 3)
            {
                // Reading the property fills the cached valuation date before VestedBonusUpto uses
                // it.
                var d = BonusLastValuationOn;
                decimal futureBR = FutureBonusRate(policyDetail);
                DateTime x = VestedBonusUpto(policyDetail, calculationOn);
                int cy = 0;
                // Months of interim bonus run from the vesting date: when Fup has reached its
                // maximum, the whole years from vesting date to calculationOn plus one, times 12;
                // otherwise the months up to Fup if Fup is later; else none.
                if (policyDetail.Fup == policyDetail.MaxFupPossible)
                {
                    cy = (Helper.Age(false, x, calculationOn) + 1) * 12;
                }
                else if (policyDetail.Fup > x)
                {
                    cy = Helper.AgeInMonths(false, x, policyDetail.Fup);
                }
                // The bonus rate is per 1000 a year, hence division by 12000 per month. Example:
                // Sa 100000, rate 45, 12 months gives 100000 * 45 / 12000 * 12 = 4500.
                interimBonus = (Int64)Math.Round(((policyDetail.Sa * futureBR / 12000) * cy));
            }
            return interimBonus;
        }        

        public virtual Boolean IsGaApplicable { get { return true; } }

        public virtual Int64 GaAmount(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            Int64 guaranteedAdditionsAmt = 0;
            if (this.IsGaApplicable)
            {
                // Guaranteed additions accrue to GaUpto, which defaults to BonusUpto; without the
                // fractional year and with Fup still ahead, they stop at calculationOn.
                DateTime upto = GaUpto(policyDetail, calculationOn);
                if (!includeFractionYear && policyDetail.Fup > calculationOn)
                {
                    upto = new DateTime(Math.Min(upto.Ticks, calculationOn.Ticks));
                }
                Int32 monthsCompleted = Helper.AgeInMonths(false, policyDetail.Doc, upto);
                Int32 yearsCompleted = Helper.Age(false, policyDetail.Doc, upto);
                Int32 remainingMonths = monthsCompleted - yearsCompleted * 12;
                
                // Each full policy year uses the rate at its own anniversary and is rounded
                // separately. Example: Sa 100000, rate 50, 3 years 4 months with the fraction
                // gives 3 * 5000 + round(50 / 12000 * 100000 * 4) = 15000 + 1667 = 16667.
                for (int iterYr = 0; iterYr < yearsCompleted; iterYr++)
                {
                    Decimal gaRate = this.GaRate(policyDetail, Helper.AddYears(policyDetail.Doc, iterYr));
                    guaranteedAdditionsAmt += (Int64)Math.Round(gaRate / 1000 * policyDetail.Sa);                    
                }
                // The part-year uses the rate of the year in progress, prorated by the months past
                // the last anniversary.
                if (includeFractionYear)
                {
                    Decimal gaRate = this.GaRate(policyDetail, Helper.AddYears(policyDetail.Doc, yearsCompleted));
                    guaranteedAdditionsAmt += (Int64)Math.Round(gaRate / 12000 * policyDetail.Sa * remainingMonths);
                }                
            }
            return guaranteedAdditionsAmt;
        }

        public virtual IList<DateTime> PaymentCalender(PolicyDetail policyDetail)
        {
            IList<DateTime> paymentCalender = new List<DateTime>();
            // Lists one due date per premium starting at Doc, spaced by the months in the mode.
            // Example: four quarterly premiums, if MonthsInMode gives 3, fall at Doc and Doc plus
            // 3, 6 and 9 months.
            int totalPremiums = policyDetail.TotalNoOfPremiums;
            byte monthsInMode = Helper.MonthsInMode(policyDetail.Mode);
            DateTime premiumDate = policyDetail.Doc;
            for (var i = 0; i < totalPremiums; i++)
            {
                paymentCalender.Add(Helper.AddMonths(premiumDate, i * monthsInMode));
            }
            return paymentCalender;
        }
       

        public virtual IList<PaymentRecord> PaymentSchedule(PolicyDetail policyDetail, bool withoutRider, bool withoutServiceTax)
        {
            IList<PaymentRecord> paymentSchedule = new List<PaymentRecord>();
            int payments = 0;
            DateTime fup = policyDetail.Fup;
            // Fup is set to MaxFupPossible so NoOfPremiumPaid counts every premium of the policy;
            // the finally block puts the caller's Fup back even if the count throws.
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                payments = policyDetail.NoOfPremiumPaid;
            }
            finally 
            {
                policyDetail.Fup = fup;
            }
            

            byte monthsInMode = Helper.MonthsInMode(policyDetail.Mode);
            DateTime premiumDue = policyDetail.Doc;
            decimal premium = 0;
            var premiumCheckDate = premiumDue;
            int premiumChangeIndex = 0;
            decimal premiumWithST = 0;
            for (var i = 0; i < payments; i++)
            {
                DateTime dueDate = Helper.AddMonths(premiumDue, i * monthsInMode);
                // Completed years from Doc to the due date; a rider whose Ppt equals this value
                // forces a new premium because its premium stops then.
                int policyHolderAgeOnDueDate = Helper.Age(false, premiumDue, dueDate);
                Boolean riderTermEnds = false;
                foreach(RiderDetail rd in policyDetail.Riders)
                {
                    if (rd.Ppt == policyHolderAgeOnDueDate)
                    {
                        riderTermEnds = true;
                        break;
                    }
                }
                // The premium is recomputed only at Doc, at each premium change date and when a
                // rider's term ends; other instalments reuse the previous amount.
                if (premiumCheckDate == dueDate || riderTermEnds)
                {
                    if (withoutRider)
                    {
                        premium = this.PremiumWithoutRider(policyDetail, dueDate, 0, true);
                    }
                    else
                    {
                        premium = this.Premium(policyDetail, dueDate, 0);
                    }
                    // Steps through PremiumChangeYear after each recalculation, setting the next
                    // check date to Doc plus the listed year minus one. Example: {1, 6, 11} gives
                    // checks at Doc, Doc plus 5 years and Doc plus 10 years; an empty list leaves
                    // only Doc.
                    if (premiumChangeIndex < this.PremiumChangeYear.Count - 1)
                    {
                        premiumChangeIndex++;
                        premiumCheckDate = Helper.AddYears(premiumDue, this.PremiumChangeYear[premiumChangeIndex] - 1);
                    }
                }                
                if (withoutServiceTax)
                {
                    premiumWithST = premium;
                }
                else
                {
                    // Tax is added per instalment using the due date for both tax dates, so rate
                    // changes over time show in the schedule.
                    premiumWithST = premium + this.ServiceTax(premium, policyDetail, dueDate, dueDate);
                }
                paymentSchedule.Add(new PaymentRecord() { Date = dueDate, Amount = premiumWithST});
            }
            return paymentSchedule;
        }

        public virtual Int64 LaAmount(PolicyDetail policyDetail, DateTime calculationOn, Boolean death)
        {
            Int64 loyaltyAdditionsAmt = 0;
            // By default LoyaltyAllowed is true only on the maturity date, so loyalty additions
            // appear only there.
            if(this.LoyaltyAllowed(policyDetail, calculationOn, death))
            {
                Decimal laRate = this.LaRate(policyDetail, calculationOn, death);
                if (laRate > 0)
                {
                    // The loyalty rate is per 1000 of Sa and non-positive rates give 0.
                    loyaltyAdditionsAmt = (Int64)Math.Round(laRate * policyDetail.Sa / 1000);
                }
            }
            return loyaltyAdditionsAmt;
        }

        public virtual Int64 SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 amount = 0;
            // Only an exact match with the maturity date pays anything; it is the sum of the
            // subclass's maturity breakup amounts.
            if (calculationOn == policyDetail.MaturityDate)
            {
                foreach(MaturityBreakupRecord mbr in this.MaturityBreakup(policyDetail))
                {
                    amount = amount + mbr.Amount;
                }
            }
            return amount;
        }

        public virtual Int64 SurvivalAmountAsPerInstallment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 amount = 0;
            
            // With maturity paid in more than one instalment, instalments start on the maturity
            // date and repeat every mode period for Installment years. Example: 5 half-yearly
            // instalments, if MonthsInMode gives 6, make 10 payments at maturity plus 0, 6, ... 54
            // months.
            if (policyDetail.Installment > 1)
            {
                byte monthsInMode = Helper.MonthsInMode(policyDetail.InstallmentMode);
                int premiumsToBePaid = policyDetail.Installment * (12 / monthsInMode);
                if (calculationOn >= policyDetail.MaturityDate)
                {
                    if (calculationOn < policyDetail.MaturityDate.AddYears(policyDetail.Installment))
                    {
                        Int64 total = this.SurvivalAmount(policyDetail, policyDetail.MaturityDate);
                        for (int i = 0; i < premiumsToBePaid; i++)
                        {
                            // Only dates exactly on the instalment calendar pay an instalment;
                            // other dates inside the window pay 0.
                            if (Helper.AddMonths(policyDetail.MaturityDate, monthsInMode * i) == calculationOn)
                            {
                                amount = (Int64)Math.Round(MaturityInstallment.InstallmentAmount(total, policyDetail.Installment, policyDetail.InstallmentMode));
                                break;
                            }
                        }
                    }
                    else
                    {
                        amount = this.SurvivalAmount(policyDetail, calculationOn);
                    }
                }
                else
                {
                    amount = this.SurvivalAmount(policyDetail, calculationOn);
                }
            }
            else
            {
                amount = this.SurvivalAmount(policyDetail, calculationOn);
            }
            return amount;
        }

        public virtual IList<ModePremium> ModeWithPremium(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeServiceTax)
        {
            // Prices the same policy in each mode the plan offers for its Ppt, working on a copy
            // so the caller's PolicyDetail is not changed.
            IList<Mode> modes = this.Mode(policyDetail.Ppt);
            IList<ModePremium> modeWithPremium = new List<ModePremium>();
                        
            Boolean ssa = false;
            PolicyDetail pd = policyDetail.Copy(false);
            
            foreach (Mode m in modes)
            {
                pd.Mode = m;
                if (ssa)
                {
                    pd.AddAllRiders(policyDetail);
                    ssa = false;
                }
                // Single premium is priced with Ppt 1 and riders added again; the ssa flag re-adds
                // riders for the next mode too.
                if (pd.Mode == TalsaRo.Core.Mode.Single)
                {
                    pd.Ppt = 1;
                    pd.AddAllRiders(policyDetail);
                    ssa = true;
                }
                if (includeServiceTax)
                {
                    // Pricing goes through pd.Plan, so any plan override of the premium methods
                    // applies.
                    modeWithPremium.Add(new ModePremium() { Mode = m, Premium = pd.Plan.PremiumWithServiceTax(pd, calculationOn, calculationOn, 0) });
                }
                else
                {
                    modeWithPremium.Add(new ModePremium() { Mode = m, Premium = pd.Plan.Premium(pd, calculationOn, 0) });
                }
            }
            return modeWithPremium;
        }

        public virtual Int64 PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            Int64 pov = 0;
            int yearsCompleted = 0;
            // While Fup is short of MaxFupPossible, premium payments have stopped and years of
            // premium paid are counted; otherwise elapsed policy years are counted.
            if (policyDetail.MaxFupPossible > policyDetail.Fup)
            {
                yearsCompleted = policyDetail.PremiumPaidInYears;
            }
            else
            {
                yearsCompleted = policyDetail.YearsCompleted(calculationOn);
            }
            if (yearsCompleted >= this.SsvApplicableFromYear(policyDetail))
            {
                // The paid-up sum assured is Sa in proportion to premiums paid. Example: Sa
                // 100000, 20 premiums, 8 paid gives 40000, then MinPaidupValue applies its
                // minimum.
                pov = (Int64)Math.Round((policyDetail.Sa / (decimal)policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid);
                pov = this.MinPaidupValue(pov, policyDetail.Sa, policyDetail.Doc, policyDetail.YearsCompleted(calculationOn));
            }            

            return pov;
        }

        protected virtual Int64 MinPaidupValue(Int64 paidupValue, Int64 sa, DateTime doc, int yearsCompleted)
        {
            Int64 pov = 0;
            // A paid-up value below the minimum for the era of Doc and size of Sa becomes 0.
            // Example: Sa 500 with a value of 40 falls under the minimum of 50 and becomes 0; Sa
            // 100000 with a later Doc needs at least 250.
            if (doc < new DateTime(1973, 4, 1))
            {
                if (sa >= 1000)
                {
                    if (paidupValue < 100)
                    {
                        pov = 0;
                    }
                    else
                    {
                        pov = paidupValue;
                    }
                }
                else
                {
                    if (paidupValue < 50)
                    {
                        pov = 0;
                    }
                    else
                    {
                        pov = paidupValue;
                    }
                }
            }
            else if (doc >= new DateTime(1973, 4, 1) && doc < new DateTime(1976, 1, 1)) 
            {
                if (sa >= 1000)
                {
                    if (paidupValue < 100)
                    {
                        pov = 0;
                    }
                    else
                    {
                        pov = paidupValue;
                    }
                }
                else
                {
                    if (paidupValue < 50)
                    {
                        pov = 0;
                    }
                    else
                    {
                        pov = paidupValue;
                    }
                }
            }
            else
            {
                if (sa >= 1000)
                {
                    if (paidupValue < 250)
                    {
                        pov = 0;
                    }
                    else
                    {
                        pov = paidupValue;
                    }
                }
                else
                {
                    if (paidupValue < 50)
                    {
                        pov = 0;
                    }
                    else
                    {
                        pov = paidupValue;
                    }
                }
            }
            return pov;
        }

        private String ActualSurrenderTable(DateTime doc, DateTime calculationOn)
        {
            // Returns an empty table name for calculation dates before the cutoff in the first
            // check; SurrenderValueFactor then asks the service for that empty name.
            String actualSurrenderTable = "";
            string defaultSurrenderTable = this.SurrenderTable;
            if (calculationOn >= new DateTime(1988, 7, 1))
            {
                // Tables "1" and "2" are split by Doc: for bonus plans the base table applies only
                // inside the narrow Doc window, otherwise the "A" variant; for non-bonus plans the
                // base table applies up to the Doc cutoff. Other names pass through unchanged.
                if (defaultSurrenderTable == "1")
                {
                    if (!String.IsNullOrEmpty(this.BonusType))
                    {
                        if (doc > new DateTime(1986, 7, 1) && doc < new DateTime(1986, 9, 1))
                        {
                            actualSurrenderTable = "1";
                        }
                        else
                        {
                            actualSurrenderTable = "1A";
                        }
                    }
                    else
                    {
                        if (doc <= new DateTime(1986, 8, 1))
                        {
                            actualSurrenderTable = "1";
                        }
                        else
                        {
                            actualSurrenderTable = "1A";
                        }
                    }
                }
                else if (defaultSurrenderTable == "2")
                {
                    if (!String.IsNullOrEmpty(this.BonusType))
                    {
                        if (doc > new DateTime(1986, 7, 1) && doc < new DateTime(1986, 9, 1))
                        {
                            actualSurrenderTable = "2";
                        }
                        else
                        {
                            actualSurrenderTable = "2A";
                        }
                    }
                    else
                    {
                        if (doc <= new DateTime(1986, 8, 1))
                        {
                            actualSurrenderTable = "2";
                        }
                        else
                        {
                            actualSurrenderTable = "2A";
                        }
                    }
                }
                else
                {
                    actualSurrenderTable = defaultSurrenderTable;
                }
            }
            return actualSurrenderTable;
        }

        protected virtual Decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Multiplies premiums in GsvCalculation; a single-premium policy gets the larger
            // factor.
            if (policyDetail.Mode == TalsaRo.Core.Mode.Single)
            {
                return .9m;
            }
            else
            {
                return .3m;
            }
        }

        public virtual Decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            string surrenderTable = ActualSurrenderTable(policyDetail.Doc, calculationOn);
            int term = policyDetail.Term;

            // The term used to look up the factor is the full term when bonus runs to term,
            // otherwise Ppt.
            if (this.BonusUptoTerm)
            {
                term = policyDetail.Term;
            }
            else
            {
                term = policyDetail.Ppt;
            }

            int age = policyDetail.AgeOnDate(calculationOn);
            Decimal ageHalfYear = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            // For the "2" tables, the lookup uses the age from PolicyDetail.AgeOnDate instead of a
            // term, and the half-year duration is capped at 10.
            if (surrenderTable == "2" || surrenderTable == "2A")
            {
                if (ageHalfYear > 10)
                {
                    ageHalfYear = 10;
                }
                term = age;
            }

            // The factor is a percentage; callers multiply by it and divide by 100.
            return this._surrenderService.SurrenderFactor(surrenderTable, term, ageHalfYear);
        }

        public virtual Int64 SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The payable surrender value is the larger of the guaranteed and special values, both
            // including the fractional year.
            Int64 gsv = this.GuaranteedSurrenderValue(policyDetail, calculationOn, true);
            Int64 ssv = this.SpecialSurrenderValue(policyDetail, calculationOn, true);
            return Math.Max(gsv, ssv);
        }

        public virtual Int64 GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            // No guaranteed value exists before Doc, after MaturityDate or before AllowGsv's
            // minimum payments.
            if (calculationOn >= policyDetail.Doc && calculationOn <= policyDetail.MaturityDate)
            {                
                if (this.AllowGsv(policyDetail, calculationOn))
                {
                    Int64 gsv = GsvCalculation(policyDetail, calculationOn, includeFractionYear);
                    return gsv;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        protected virtual Int64 GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            // Uses the premium without riders as at Doc, so later rate changes do not affect the
            // guaranteed value.
            Decimal premium = this.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0);
            Int32 annualPremium = Helper.AnnualPremium(premium, policyDetail.Mode);
            Decimal guranteedSurrenderValueOld = 0;            
            
            var gsvFactor = GsvFactor(policyDetail, calculationOn);
            if (policyDetail.Mode == TalsaRo.Core.Mode.Single)
            {                
                guranteedSurrenderValueOld = annualPremium * gsvFactor;
            }
            else
            {
                // The first year's premium is left out for regular-premium policies. Example:
                // yearly premium 10000, 5 paid, factor 0.3 gives (50000 - 10000) * 0.3 = 12000.
                guranteedSurrenderValueOld = (premium * policyDetail.NoOfPremiumPaid - annualPremium) * gsvFactor;
            }
            
            // Adds the surrender-factor-scaled values of vested bonus and guaranteed additions
            // before the single rounding.
            return (Int64)Math.Round(guranteedSurrenderValueOld + this.VestedBonusCashValue(policyDetail, calculationOn, includeFractionYear) + this.GaAmountCashValue(policyDetail, calculationOn, includeFractionYear));
        }

        public virtual Decimal VestedBonusCashValue(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            // Zero vested bonus skips the factor lookup; interim bonus is only included along with
            // the fractional year.
            Decimal vestedBonusCashValue = this.VestedBonus(policyDetail, calculationOn);
            if (vestedBonusCashValue > Decimal.Zero)
            {
                if (includeFractionYear)
                {
                    vestedBonusCashValue = vestedBonusCashValue + this.InterimBonusAmount(policyDetail, calculationOn);
                }
                Decimal surrenderValueFactor = this.SurrenderValueFactor(policyDetail, calculationOn);
                vestedBonusCashValue = vestedBonusCashValue * surrenderValueFactor / 100;
            }
            return vestedBonusCashValue;
        }

        public virtual Decimal GaAmountCashValue(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            Decimal gaAmountCashValue = this.GaAmount(policyDetail, calculationOn, includeFractionYear);
            if (gaAmountCashValue > Decimal.Zero)
            {
                Decimal surrenderValueFactor = this.SurrenderValueFactor(policyDetail, calculationOn);
                gaAmountCashValue = gaAmountCashValue * surrenderValueFactor / 100;
            }
            return gaAmountCashValue;
        }

        public virtual Int64 SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            Int64 specialSurrenderValue = 0;
            // Regular-premium policies need both the years completed and years of premium paid to
            // reach SsvApplicableFromYear; single premium needs only the years completed.
            if (policyDetail.Ppt > 1)
            {
                if (calculationOn >= policyDetail.Doc && calculationOn <= policyDetail.MaturityDate && policyDetail.YearsCompleted(calculationOn) >= this.SsvApplicableFromYear(policyDetail) && policyDetail.PremiumPaidInYears >= this.SsvApplicableFromYear(policyDetail))
                {
                    specialSurrenderValue = this.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
                }
                else
                {
                    specialSurrenderValue = 0;
                }
            }
            else 
            {
                if (calculationOn >= policyDetail.Doc && calculationOn <= policyDetail.MaturityDate && policyDetail.YearsCompleted(calculationOn) >= this.SsvApplicableFromYear(policyDetail))
                {
                    specialSurrenderValue = this.SsvCalculation(policyDetail, calculationOn, includeFractionYear);
                }
                else
                {
                    specialSurrenderValue = 0;
                }
            }
            return specialSurrenderValue;
        }

        protected virtual Int64 SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, Boolean includeFractionYear)
        {
            Int64 paidupValue = this.PaidupValue(policyDetail, calculationOn, includeFractionYear);
            Decimal svFactor = this.SurrenderValueFactor(policyDetail, calculationOn);
            //Vested Bonus
            Int64 vestedBonus = this.VestedBonus(policyDetail, calculationOn);
            //Gurantee Additional
            Int64 guranteedAdditional = this.GaAmount(policyDetail, calculationOn, includeFractionYear);
            // Paid-up value, vested bonus, guaranteed additions and optionally interim bonus are
            // added and scaled by the factor. Example: 40000 + 20000 + 0 + 1500 = 61500 at factor
            // 60 gives 36900.
            Decimal specialSurrenderValue = paidupValue + vestedBonus + guranteedAdditional;
            Int64 interimBonusAmount = 0;
            if (includeFractionYear)
            {
                interimBonusAmount = this.InterimBonusAmount(policyDetail, calculationOn);
            }
            
            return (Int64)Math.Round((specialSurrenderValue + interimBonusAmount) * svFactor / 100);
        }

        protected virtual Boolean AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Boolean allowGsv = false;            
            // Never allowed on or after the maturity date.
            if (calculationOn < policyDetail.MaturityDate)
            {
                if (policyDetail.Doc < new DateTime(1973, 4, 1))
                {
                    // For the earliest policies the requirement depends on term: 20 years or more
                    // needs 2 years of premium; between 10 and 20 needs more than a tenth of all
                    // premiums, so 15 yearly premiums need 2; 10 or less needs 1 year.
                    if (policyDetail.Term >= 20)
                    {
                        if (policyDetail.PremiumPaidInYears >= 2)
                        {
                            allowGsv = true;
                        }
                    }
                    else if (policyDetail.Term > 10 && policyDetail.Term < 20)
                    {
                        if (policyDetail.NoOfPremiumPaid > ((Decimal)policyDetail.TotalNoOfPremiums) / 10)
                        {
                            allowGsv = true;
                        }
                    }
                    else
                    {
                        if (policyDetail.PremiumPaidInYears >= 1)
                        {
                            allowGsv = true;
                        }
                    }
                }
                else
                {
                    // Later policies need 3 completed years and, for regular premium, 3 years of
                    // premium paid.
                    if (policyDetail.Ppt > 1)
                    {
                        if (policyDetail.YearsCompleted(calculationOn) >= 3 && policyDetail.PremiumPaidInYears >= 3)
                        {
                            allowGsv = true;
                        }
                    }
                    else
                    {
                        if (policyDetail.YearsCompleted(calculationOn) >= 3)
                        {
                            allowGsv = true;
                        }
                    }
                }
            }
            return allowGsv;
        }

        public virtual Int64 LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Decimal loanAmount = 0;
            // LoanAllowed is plan-specific; with Term 0 the expiry check is skipped.
            if (this.LoanAllowed(policyDetail, calculationOn))
            {
                if (policyDetail.Term == 0 || calculationOn < this.PolicyExpiryDate(policyDetail))
                {
                    // The loan base is the larger surrender value without the fractional year,
                    // scaled by the status-based loan factor.
                    Int64 gsv = this.GuaranteedSurrenderValue(policyDetail, calculationOn, false);
                    Int64 ssv = this.SpecialSurrenderValue(policyDetail, calculationOn, false);
                    loanAmount = Math.Max(gsv, ssv);
                    loanAmount = Math.Round(loanAmount * this.LoanFactor(policyDetail, calculationOn));                    
                }
            }
            return (Int64)Math.Round(loanAmount);
        }

        protected virtual Decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Decimal loanFactor = 0;
            PolicyStatus status = policyDetail.Status(calculationOn);
            // In-force and fully paid-up policies get the larger factor, paid-up and
            // extended-claim statuses the smaller, and every other status 0, so no loan.
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                loanFactor = .9m;
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                loanFactor = .85m;
            }

            return loanFactor;
        }

        public virtual DateTime MinDocAllowed(PolicyDetail policyDetail)
        {
            return Helper.FinancialYearStartDate(this.StartDate);
        }

        public virtual IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            IList<PaymentRecord> prs = new List<PaymentRecord>();

            //Return on maximum fup
            DateTime fup = policyDetail.Fup;
            // Fup is set to MaxFupPossible to price the return as if every premium is paid, and
            // restored in finally.
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                Int64 survivalAmount = this.SurvivalAmount(policyDetail, policyDetail.MaturityDate);
                if (survivalAmount > 0)
                {
                    prs.Add(new PaymentRecord()
                    {
                        Date = policyDetail.MaturityDate,
                        Amount = survivalAmount
                    });
                }
            }
            finally
            {
                policyDetail.Fup = fup;
            }
            return prs;
        }

        /// <summary>
        /// By default vesting happens at the minimum entry age; annuity plans override it.
        /// </summary>
        public virtual Int32 VestingAge { get { return this.MinEntryAge; } }
        public virtual DateTime VestingDate(PolicyDetail policyDetail) { return policyDetail.Doc; }
        
        /// <summary>
        /// Both paid-up and special surrender values start after this many years.
        /// </summary>
        protected virtual Int32 SsvApplicableFromYear(PolicyDetail policyDetail) { return 3; }

        /// <summary>
        /// Calls GetRequiredFields on every read; the list is not cached.
        /// </summary>
        public virtual IList<RequiredFieldRecord> RequiredFields { get { return this.GetRequiredFields(); } }

        public virtual DateTime FupAfterGracePeriod(Mode mode, DateTime fup)
        {
            // For the listed modes the grace runs to the later of one month and 30 days. Example:
            // a Fup at the start of a 28-day February gives 30 days, two days past the month.
            if (mode == TalsaRo.Core.Mode.Yly || mode == TalsaRo.Core.Mode.Hly || mode == TalsaRo.Core.Mode.Qly || mode == TalsaRo.Core.Mode.Single)
            {
                return new DateTime(Math.Max(fup.AddMonths(1).Ticks, fup.AddDays(30).Ticks));
            }
            else
            {
                return fup.AddDays(15);
            }
        }

        public virtual Int64 SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn) { return 0; }
        public virtual int LaDuration(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Loyalty duration is the completed years from Doc to the bonus end date.
            DateTime upto = BonusUpto(policyDetail, calculationOn);
            return Helper.Age(false, policyDetail.Doc, upto);
        }
        public virtual int LaApplicableAfterYears(PolicyDetail policyDetail) { return 0; }

        protected virtual DateTime BonusStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        protected virtual DateTime GaUpto(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return this.BonusUpto(policyDetail, calculationOn);
        }

        protected virtual DateTime LaUpto(PolicyDetail policyDetail, DateTime calculationOn, Boolean death)
        {
            DateTime upto;
            // Same rules as BonusUpto, except that a date on a policy anniversary also moves to
            // the next one. Example: upto at exactly Doc plus 15 years becomes Doc plus 16 years,
            // capped at MaturityDate.
            if (policyDetail.Term != policyDetail.Ppt)
            {
                PolicyStatus status = policyDetail.Status(calculationOn);
                if (status == PolicyStatus.FullyPaidup || status == PolicyStatus.Matured)
                {
                    //BonusUptoTerm
                    if (this.BonusUptoTerm)
                    {
                        upto = new DateTime(Math.Max(calculationOn.Ticks, policyDetail.Fup.Ticks));

                        int age = Helper.Age(false, policyDetail.Doc, upto);
                        if(upto >= policyDetail.Doc.AddYears(age))
                        {
                            age++;
                        }
                        upto = policyDetail.Doc.AddYears(age);
                        upto = new DateTime(Math.Min(upto.Ticks, policyDetail.MaturityDate.Ticks));
                    }
                    else
                    {
                        upto = policyDetail.Fup;
                    }
                }
                else
                {
                    upto = policyDetail.Fup;
                }
            }
            else
            {
                upto = policyDetail.Fup;
            }
            return upto;

        }

        protected virtual Boolean LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, Boolean death)
        {
            // By default loyalty additions are paid only on the exact maturity date, whatever the
            // death flag.
            if (policyDetail.MaturityDate == calculationOn)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Accessors to private fields
        public IBasicPremiumService BasicPremiumService { get{return _basicPremiumService;} }
        public IBonusService BonusService { get {return _bonusService;} }
        public IFabService FabService { get {return _fabService;} }
        public ISurrenderService SurrenderService { get {return _surrenderService;} }
        public IRiderService RiderService { get { return _riderService; } }
        public ILoyaltyService LoyaltyService { get { return _loyaltyService; } }
        public ISurrenderGsvService SurrenderGsvService { get { return _surrenderGsvService; } }
        public ISurrenderGsvBonusService SurrenderGsvBonusService { get { return _surrenderGsvBonusService; } }        
        #endregion

        #region // Private and protected method
        //Health check up 
        public virtual MedicalType MedicalType { get { return MedicalType.Regular; } }

        protected virtual Decimal SucAmount(PolicyDetail policyDetail)
        {
            Decimal sa = 0;
            // For regular premium the amount under risk is Sa times the death multiplier; for
            // single premium it is Sa less the premium, floored at 0.
            if (policyDetail.Ppt > 1)
            {
                sa = (policyDetail.Sa * this.DeathMultiplier(policyDetail, policyDetail.Doc));                
            }
            else
            {
                sa = Math.Max(0, (policyDetail.Sa - this.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0)));
            }
            return sa;
        }

        public IList<SucRecord> Suc(PolicyDetail policyDetail)
        {
            IList<SucRecord> records = new List<SucRecord>();
            // Starts with the holder's record, if there is one, using the plan's medical type.
            if (policyDetail.Holder != null)
            {
                decimal sucAmount = this.SucAmount(policyDetail);
                records.Add(new SucRecord()
                {
                    Member = policyDetail.Holder,
                    MedicalType = MedicalType,
                    Suc = sucAmount
                });                
            }
            foreach (RiderDetail rd in policyDetail.Riders)
            {
                var sucList = rd.Rider.Suc(policyDetail, rd);
                foreach(SucRecord sucRecord in sucList)
                {
                    // Rider amounts for the same Member (compared with ==) and medical type are
                    // added into one record; others are appended.
                    var existingRecord = records.Where(x => x.Member == sucRecord.Member && x.MedicalType == sucRecord.MedicalType).FirstOrDefault();
                    if (existingRecord == null)
                    {
                        records.Add(sucRecord);
                    }
                    else
                    {
                        existingRecord.Suc += sucRecord.Suc;
                    }
                }
            }
            return records;
        }
                
        public virtual IList<Tuple<Member, List<MedicalReport>>> NmgMedicalReport(PolicyDetail policyDetail, Decimal suc)
        {
            return new List<Tuple<Member, List<MedicalReport>>>(); 
        }

        public virtual IList<Tuple<Member, List<MedicalReport>>> NmsMedicalReport(PolicyDetail policyDetail, Decimal suc)
        {
            return new List<Tuple<Member, List<MedicalReport>>>();
        }

        public virtual Decimal CommissionAmount(PolicyDetail policyDetail, Decimal premium, DateTime calculationOn)
        {
            // Commission is the rounded product of premium and rate; the bonus commission below is
            // a rate on that rounded commission, also rounded.
            Decimal commissionAmt = Math.Round(premium * this.CommissionRate(policyDetail, calculationOn));
            return commissionAmt;
        }

        public virtual Decimal BonusCommissionAmount(PolicyDetail policyDetail, Decimal premium, DateTime calculationOn)
        {
            Decimal bonusCommissionAmt = Math.Round(this.CommissionAmount(policyDetail, premium, calculationOn) * this.BonusCommissionRate(policyDetail, calculationOn));
            return bonusCommissionAmt;
        }

        public virtual Decimal BonusWithCommissionAmount(PolicyDetail policyDetail, Decimal premium, DateTime calculationOn)
        {
            Decimal bonusWithCommissionAmt = this.CommissionAmount(policyDetail, premium, calculationOn) + this.BonusCommissionAmount(policyDetail, premium, calculationOn);
            return bonusWithCommissionAmt;
        }

        private Boolean PremiumChangeRequired(int oldYear, int newYear)
        {
            Boolean pcr = false;
            // Reports a change when any year in PremiumChangeYear lies between the two years
            // inclusive, in either direction. Example: {6}: from 3 to 6 is true, from 7 to 4 is
            // true, from 3 to 5 is false.
            if (newYear > oldYear)
            {
                foreach (int year in this.PremiumChangeYear)
                {
                    if (newYear >= year && oldYear <= year)
                    {
                        pcr = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (int year in this.PremiumChangeYear)
                {
                    if (newYear <= year && oldYear >= year)
                    {
                        pcr = true;
                        break;
                    }
                }
            }
            return pcr;
        }

        public virtual DateTime MaxBackDatingAllowed(PolicyDetail policyDetail)
        {
            // Back-dating may go no earlier than the start of the financial year containing Doc.
            return Helper.FinancialYearStartDate(policyDetail.Doc);
        }

        public virtual Decimal BackDatingInterestRate() {
            // Yearly interest rate applied to each back-dated instalment by
            // BackDatingInterstAmount.
            return .095m;
        }

        public virtual Decimal BackDatingInterstAmount(DateTime newDoc, DateTime oldDoc, Mode mode, Decimal oldPremium)
        {
            // Interest is charged on each instalment between the dates for the months given by
            // BackDateMonth. Example: premium 12000 with 6 months gives 12000 * 6 / 12 * 0.095 =
            // 570; a nonzero total below 5 becomes 5.
            int installments = Helper.Installments(newDoc, oldDoc, mode);
            Decimal interest = 0;
            DateTime d = newDoc;
            for (int i = 1; i <= installments; i++)
            {
                Int32 months = this.BackDateMonth(d, oldDoc);
                interest += ((oldPremium * months / 12) * this.BackDatingInterestRate());
                d = Helper.AddMonths(d, Helper.MonthsInMode(mode));
            }
            if (interest != Decimal.Zero)
            {
                return Math.Round(Math.Max(5, interest), 0);
            }
            else
            {
                return Decimal.Zero;
            }
        }

        public virtual Int64 RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {            
            // Order matters: outside Doc to expiry gives 0, then the before-risk and
            // after-maturity hooks, and only then the normal calculation.
            if (calculationOn < policyDetail.Doc || calculationOn >= this.PolicyExpiryDate(policyDetail))
            {
                return 0;
            }
            if (calculationOn >= policyDetail.Doc && calculationOn < this.RiskStartDate(policyDetail))
            {
                return this.RiskCoverBeforeRiskDate(policyDetail, calculationOn);
            }
            if (calculationOn >= policyDetail.MaturityDate)
            {
                return this.RiskCoverAfterMaturity(policyDetail, calculationOn);
            }
            return this.RiskCoverCalculation(policyDetail, calculationOn);
        }

        protected virtual Int64 RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 riskCover = 0;
            PolicyStatus status = this.Status(policyDetail, calculationOn);
            // Lapsed and paid-up policies are covered only for their paid-up value.
            if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup)
            {
                riskCover = this.PaidupValue(policyDetail, calculationOn, true);
            }
            else
            {                
                DateTime currentFup = policyDetail.Fup;
                try
                {
                    
                    if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
                    {
                        // Fup is pushed to the next anniversary after the years paid, so bonus
                        // covers the whole policy year paid into. Example: 4 years paid with Fup
                        // at Doc plus 4 years 6 months moves Fup to Doc plus 5 years. finally
                        // restores it.
                        if (policyDetail.Fup <= policyDetail.MaxFupPossible)
                        {
                            int premiumPaidInYears = policyDetail.PremiumPaidInYears;
                            if (policyDetail.Doc.AddYears(premiumPaidInYears) < policyDetail.Fup)
                            {
                                policyDetail.Fup = policyDetail.Doc.AddYears(premiumPaidInYears + 1);
                            }
                        }
                    }

                    Int64 bonusAmount = this.BonusAmount(policyDetail, calculationOn);
                    Int64 fabAmount = this.FabAmount(policyDetail, calculationOn);
                    Int64 gaAmount = this.GaAmount(policyDetail, calculationOn, false);
                    Int64 laAmount = this.LaAmount(policyDetail, calculationOn, true);

                    // Death cover is Sa times the death multiplier plus bonus, fab, guaranteed and
                    // loyalty additions, rounded once.
                    riskCover = (Int64)Math.Round(riskCover + (policyDetail.Sa * this.DeathMultiplier(policyDetail, calculationOn)) + bonusAmount + fabAmount + gaAmount + laAmount, 0);
                }
                finally 
                {
                    policyDetail.Fup = currentFup;
                }
                // Each rider adds its own cover only before Doc plus its term.
                foreach (RiderDetail rd in policyDetail.Riders)
                {
                    if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, rd.Term))
                    {
                        riskCover += rd.Rider.RiskCover(policyDetail, rd.Member, calculationOn);
                    }
                }
            }
            return riskCover;
        }

        public virtual Int64 AccidentRiskCover(PolicyDetail policyDetail, DateTime calculationOn, Int64 normalRiskCover)
        {
            Int64 accidentRiskCover = 0;
            // A nonzero cover passed in is reused to avoid recomputing RiskCover.
            if (normalRiskCover != 0)
            {
                accidentRiskCover = normalRiskCover;
            }
            else
            {
                accidentRiskCover = RiskCover(policyDetail, calculationOn);
            }
            PolicyStatus status = Status(policyDetail, calculationOn);
            // Lapsed, paid-up and extended-claim policies get no accident addition; otherwise only
            // the first accident or DAB rider found is checked and its Sa added while within its
            // term.
            switch (status)
            {
                case PolicyStatus.Lapsed:
                case PolicyStatus.Paidup:
                    break;
                default:
                    if (status != PolicyStatus.ExtendedClaimConcession)
                    {
                        foreach (RiderDetail rd in policyDetail.Riders)
                        {
                            if (rd.Rider.Id == Constants.DabRiderId || rd.Rider.Id == Constants.AccidentRiderId)
                            {
                                if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, rd.Term))
                                {
                                    accidentRiskCover += rd.Sa;
                                }
                                break;
                            }
                        }
                    }
                    break;
            }
            return accidentRiskCover;
        }

        public virtual Int64 Premium2Sa(PolicyDetail policyDetail, Decimal premium, out Decimal newPremium)
        {
            // Reverse calculation from premium to sum assured is shared with other plans.
            return ReverseCalculation.Premium2Sa(policyDetail, premium, out newPremium);
        }

        public virtual Int64 PremiumWithTax2Sa(PolicyDetail policyDetail, Decimal premium, out Decimal newPremium)
        {
            newPremium = Decimal.Zero;
            Int64 sa = 0;
            // Tax is removed before the reverse calculation and reapplied at the Doc rate to the
            // resulting premium. Example: 10450 at 0.045 gives 10000 before tax.
            if (premium == Decimal.Zero)
            {
                return 0;
            }
            Decimal premiumWithoutTax = this.PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);
            sa = ReverseCalculation.Premium2Sa(policyDetail, premiumWithoutTax, out newPremium);
            Decimal serviceTaxRate = this.ServiceTaxRate(policyDetail, policyDetail.Doc, policyDetail.Doc);
            newPremium = (1 + serviceTaxRate) * newPremium;
            return sa;
        }

        public virtual Int64 Maturity2Sa(PolicyDetail policyDetail, Int64 maturity, out Int64 newMaturity)
        {
            // Maturity-to-Sa reverse calculation uses the method for traditional plans.
            return ReverseCalculation.Maturity2SaForTraditionalPlans(policyDetail, maturity, out newMaturity);
        }

        /// <summary>
        /// Default hooks called by RiskCover; subclasses return cover for after maturity or before
        /// the risk date.
        /// </summary>
        public virtual Int64 RiskCoverAfterMaturity(PolicyDetail policyDetail, DateTime calculationOn) { return 0; }
        public virtual Int64 RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn) { return 0; }
        #endregion

        public virtual DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            // Expiry is Doc plus term, extended to the last maturity instalment. Example: term 20
            // with 5 yearly instalments gives Doc plus 24 years; half-yearly adds 6 months more,
            // matching SurvivalAmountAsPerInstallment's last payment.
            DateTime policyExpiryDate = Helper.AddYears(policyDetail.Doc, policyDetail.Term);
            if (_maturityInstallments.Count > 0 && policyDetail.Installment > 1)
            {
                policyExpiryDate = Helper.AddYears(policyExpiryDate, policyDetail.Installment - 1);
                if (policyDetail.InstallmentMode == TalsaRo.Core.Mode.Hly)
                {
                    policyExpiryDate = policyExpiryDate.AddMonths(6);
                }
            }            
            return policyExpiryDate;
        }

        public virtual Decimal MinPremium(Mode mode, System.DateTime calculationOn)
        {
            // Minimum premium depends only on the mode; modes not listed have no minimum.
            if (mode == TalsaRo.Core.Mode.Yly)
            {
                return 1200;
            }
            else if (mode == TalsaRo.Core.Mode.Hly)
            {
                return 600;
            }
            else if (mode == TalsaRo.Core.Mode.Qly)
            {
                return 300;
            }
            else if (mode == TalsaRo.Core.Mode.Mly || mode == TalsaRo.Core.Mode.SSS || mode == TalsaRo.Core.Mode.MlyECS)
            {
                return 75;
            }
            return 0;
        }

        public virtual Decimal Annuity(PolicyDetail policyDetail, DateTime calculationOn, Boolean deductCommutation)
        {
            return 0;
        }

        public virtual Int64 Nco(PolicyDetail policyDetail)
        {
            return 0;
        }

        public virtual IList<AnnuityOption> AnnuityOptions { get { return _annuityOptions; } }
        public virtual IList<Mode> AnnuityModes { get { return _annuityModes; } }

        public virtual Decimal CommutationPercentage { get {return 0;} }

        public virtual Int64 CommutationAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 commutationAmt = 0;
            // Only plans implementing IAnnuity pay a commutation, and only on the maturity date,
            // as a percentage of the purchase price.
            if (this is IAnnuity && policyDetail.MaturityDate == calculationOn)
            {
                commutationAmt = (Int64)Math.Round(this.AnnuityPurchasePrice(policyDetail) * this.CommutationPercentage, 0);
            }            
            return commutationAmt;
        }

        public virtual Decimal PremiumWithTax2Premium(PolicyDetail policyDetail, DateTime calculationOn, Decimal premium)
        {
            // Inverse of adding tax, rounded. Example: 10450 at 0.045 gives 10000.
            Decimal serviceTaxRate = ServiceTaxRate(policyDetail, calculationOn, calculationOn);
            return Math.Round(premium / (1 + serviceTaxRate));
        }

        public virtual Decimal AnnuityRate(PolicyDetail policyDetail) { return 0; }

        protected virtual Decimal AnnuityLargeSaRebate(PolicyDetail policyDetail) 
        {
            return Decimal.Zero;
        }

        protected virtual Decimal AnnuityAllRebate(PolicyDetail policyDetail, Decimal annuityRate)
        {
            return this.AnnuityLargeSaRebate(policyDetail);
        }

        public virtual DateTime GuaranteedAnnuityUpto(PolicyDetail policyDetail)
        {
            DateTime guaranteedAnnuityUpto = DateTime.MinValue;
            // Life options are guaranteed only to maturity, fixed-period options for 5, 10, 15 or
            // 20 years beyond it; options not listed return DateTime.MinValue.
            if (policyDetail.AnnuityOption == AnnuityOption.ForLife || policyDetail.AnnuityOption == AnnuityOption.Increasing3Percent || policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouse100 || policyDetail.AnnuityOption == AnnuityOption.ToSpouse50 || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
            {
                guaranteedAnnuityUpto = policyDetail.MaturityDate;
            }
            else if (policyDetail.AnnuityOption == AnnuityOption.For5)
            {
                guaranteedAnnuityUpto = policyDetail.MaturityDate.AddYears(5);
            }
            else if (policyDetail.AnnuityOption == AnnuityOption.For10)
            {
                guaranteedAnnuityUpto = policyDetail.MaturityDate.AddYears(10);
            }
            else if (policyDetail.AnnuityOption == AnnuityOption.For15)
            {
                guaranteedAnnuityUpto = policyDetail.MaturityDate.AddYears(15);
            }
            else if (policyDetail.AnnuityOption == AnnuityOption.For20)
            {
                guaranteedAnnuityUpto = policyDetail.MaturityDate.AddYears(20);
            }
            return guaranteedAnnuityUpto;
        }

        public virtual Int64 AnnuityPurchasePrice(PolicyDetail policyDetail) { return 0; }
                
        public IList<String> Highlights
        {
            get
            {
                // GetHighlights runs once and its list is cached; a null result is requested again
                // next time.
                return _highlights ?? (_highlights = this.GetHighlights());
            }
        }

        /// <summary>
        /// By default the maturity sum assured equals Sa and the conversion is the identity, with
        /// no bounds.
        /// </summary>
        public virtual Int64 Msa(PolicyDetail policyDetail) { return policyDetail.Sa; }
        public virtual Int64 Msa2Sa(PolicyDetail policyDetail, Int64 msa) { return msa; }
        public virtual Int64 MinMsa(PolicyDetail policyDetail) { return 0; }
        public virtual Int64 MaxMsa(PolicyDetail policyDetail) { return Int64.MaxValue; }

        protected virtual DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public virtual IList<String> PresentationRemark(PolicyDetail policyDetail)
        {
            return new List<String>();
        }

        public virtual IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return new List<CashInOutRecord>();
        }

        public virtual IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return new List<CashInOutRecord>();
        }

        public virtual DateTime AnnuityStartDate(PolicyDetail policyDetail) {
            if (policyDetail != null)
            {
                // The first annuity is paid one mode period after maturity; a null PolicyDetail
                // gives DateTime.MinValue.
                return policyDetail.MaturityDate.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode));
            }
            return DateTime.MinValue;
        }

        public virtual Decimal AnnuityPurchasePriceForInterest(PolicyDetail policyDetail) { return this.AnnuityPurchasePrice(policyDetail); }

        public virtual Decimal LoanInterestRate(PolicyDetail policyDetail, DateTime calculationOn)
        {            
            Decimal loanInterestRate = 0;
            // Branches are tested in order and the first match wins; dates after every listed
            // range fall to the last rate.
            if (calculationOn <= new DateTime(1970, 7, 31))
            {
                loanInterestRate = 6.0m;
            }
            else if (calculationOn >= new DateTime(1970, 8, 1) && calculationOn <= new DateTime(1977, 7, 31)) 
            {
                loanInterestRate = 7.5m;
            }
            else if (calculationOn >= new DateTime(1974, 8, 1) && calculationOn <= new DateTime(1986, 12, 31)) 
            {
                loanInterestRate = 9.0m;
            }
            else if (calculationOn >= new DateTime(1987, 1, 1) && calculationOn <= new DateTime(2005, 5, 31)) 
            {
                loanInterestRate = 10.5m;
            }
            else if (calculationOn >= new DateTime(2005, 6, 1) && calculationOn <= new DateTime(2012, 4, 30)) 
            {
                loanInterestRate = 9.0m;
            }
            else if (calculationOn >= new DateTime(2013, 5, 1) && calculationOn <= new DateTime(2017, 6, 8)) 
            {
                loanInterestRate = 10.0m;
            }
            else
            {
                loanInterestRate = 9.5m;
            }
            return loanInterestRate; ;
        }

        public virtual Boolean IsDifferentBonusRateAfterPptApplicable { get { return false; } }

        public virtual Int64 PermanentDisabilityRiskCover(PolicyDetail policyDetail, DateTime permanentDisabilityStartDate, DateTime calculationOn)
        {
            Boolean pdApplied = false;
            RiderDetail rider = null;
            // Starts from the normal death cover and adds the DAB rider's disability benefit only
            // when it applies.
            Int64 death = this.RiskCover(policyDetail, calculationOn);

            PolicyStatus status = policyDetail.Status(calculationOn);
            foreach (RiderDetail rd in policyDetail.Riders)
            {
                // Only the first DAB rider is checked; the benefit needs the rider in its term,
                // disability started by calculationOn, and an in-force, fully paid-up or
                // extended-claim status.
                if (rd.Rider.Id == Constants.DabRiderId)
                {
                    rider = rd;
                    if (policyDetail.Doc <= calculationOn && Helper.AddYears(policyDetail.Doc, rd.Term) > calculationOn)
                    {
                        if (permanentDisabilityStartDate <= calculationOn)
                        {
                            switch (status)
                            {
                                case PolicyStatus.Inforce:
                                case PolicyStatus.FullyPaidup:
                                case PolicyStatus.ExtendedClaimConcession:
                                    pdApplied = true;
                                    break;
                            }
                        }
                    }
                    break;
                }
            }

            if (pdApplied)
            {
                // Payments already made from the disability cash flow, up to one day short of a
                // year after calculationOn, are subtracted. Example: rider Sa 100000 with 30000
                // paid adds 70000.
                Int64 cashOut = this.PermanentDisabilityCashFlow(policyDetail, permanentDisabilityStartDate).Where(x => x.Date <= calculationOn.AddYears(1).AddDays(-1)).Sum(x => x.Return);
                death += rider.Sa - cashOut;
            }
            return death;
        }

        public virtual Boolean IsJointHolderRequired(PolicyDetail policyDetail)
        {
            return false;
        }

        public virtual IList<int> MaturityInstallments(PolicyDetail policyDetail)
        {
            return _maturityInstallments;
        }

        public virtual IList<Mode> MaturityInstallmentModes(PolicyDetail policyDetail)
        {
            return _maturityInstallmentModes;
        }

        /// <summary>
        /// True only when the plan keeps a non-empty instalment list.
        /// </summary>
        public virtual Boolean IsMaturityInstallmentsAvailable { get { return _maturityInstallments != null && _maturityInstallments.Count > 0; } }
                
        private void GeneralSettingSavedMessageReceived(GeneralSettingSavedMessage msg)
        {
            // Reloads the setting so later KeralaCess calls use the saved values.
            this.LoadGeneralSetting();
        }

        private void LoadGeneralSetting()
        {
            // Replaces _generalSetting with the stored record; a null result turns the cess off.
            IGeneralSettingService generalSettingService = Mvx.IoCProvider.Resolve<IGeneralSettingService>();
            _generalSetting = generalSettingService.FindById();
        }

        public virtual Decimal KeralaCess(PolicyDetail policyDetail, System.DateTime dueDate, System.DateTime calculationOn, Decimal serviceTax)
        {
            Decimal keralaCess = 0;
            // Cess applies only when the setting enables it and the due date is inside the window;
            // the cess rate is picked by exact match on the tax rate, and decimal equality ignores
            // trailing zeros, so 0.180 matches 0.18. Any other rate gives 0.
            if (_generalSetting != null && _generalSetting.UseKeralaCess && dueDate >= new DateTime(2019, 8, 1) && dueDate <= new DateTime(2021, 7, 31))
            {
                if (serviceTax == .18m)
                {
                    keralaCess = .01m;
                }
                else if (serviceTax == .045m)
                {
                    keralaCess = .0025m;
                }
                else if (serviceTax == .0225m)
                {
                    keralaCess = .00125m;
                }
                else if (serviceTax == .018m)
                {
                    keralaCess = .001m;
                }
            }
            return keralaCess;
        }
    }
}
