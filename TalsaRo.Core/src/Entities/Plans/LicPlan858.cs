/*
 * Defines a single-premium annuity plan by overriding the plan base class. It supplies fixed
 * identity and limits, the annuity options and payout modes on offer, and the formulas for annuity
 * rate, risk cover, survival payouts, surrender values and loans. The purchase price equals Sa, so
 * premium-to-Sa conversion passes the amount through. Rates come from the injected basic annuity
 * service, and large-amount and mode adjustments are layered on top of them. Reverse calculations
 * temporarily overwrite policyDetail.Sa to price a unit of 1000 and restore it in finally blocks,
 * so the passed PolicyDetail is mutated during those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan858 : LicAnnuityPlan
    {
        /// <summary>
        /// Queried only by AnnuityRate, keyed by plan Id, option, ages, Yly mode and term.
        /// </summary>
        private readonly IBasicAnnuityService _basicAnnuityService;
        /// <summary>
        /// Created on first access of Validator and reused afterwards.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        /// <summary>
        /// These are the only options for which AnnuityRate asks the service for a rate; any other
        /// option gets 0.
        /// </summary>
        private readonly IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>
        { AnnuityOption.ReturnOfPurchasePrice,
          AnnuityOption.ToSpouseRPP
        };
        /// <summary>
        /// AnnuityModeRebate gives Yly no adjustment and reduces the rate for the other three
        /// modes.
        /// </summary>
        private readonly IList<Mode> _annuityModes = new List<Mode>
        {
            Core.Mode.Yly,
            Core.Mode.Hly,
            Core.Mode.Qly,
            Core.Mode.Mly
        };

        /// <summary>
        /// The basic annuity service is kept here; every other dependency is passed to the base
        /// class.
        /// </summary>
        public LicPlan858(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService,
            IBasicAnnuityService basicAnnuityService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _basicAnnuityService = basicAnnuityService;
        }

        /// <summary>
        /// Also used as the rate key in PremiumRateType and in the BasicAnnuity lookup.
        /// </summary>
        public override int Id
        {
            get { return 858; }
        }

        public override string No
        {
            get { return "858"; }
        }

        public override string Name
        {
            get { return "New Jeevan Shanti"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2020, 10, 21); }
        }

        public override bool NearBirthday
        {
            get
            {
                return false;
            }
        }

        public override int MinEntryAge
        {
            get
            {
                return 30;
            }
        }

        /// <summary>
        /// Matches the upper age in Ppt, which offers no payment term above 79.
        /// </summary>
        public override int MaxEntryAge
        {
            get
            {
                return 79;
            }
        }

        public override int MinTerm()
        {
            return 1;
        }

        /// <summary>
        /// Caps the term so the policy ends by age 80. For example, age 70 gives min(12, 10) = 10,
        /// age 75 gives 5, and age 80 or more gives 0.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            if (policyDetail.Age >= 80) return 0;
            return Math.Min(12, 80 - policyDetail.Age);
        }     

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 150000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

		/// <summary>
		/// Same age cap of 80 that MaxTerm uses.
		/// </summary>
		public override int MaturityAge()
		{
			{
				return 80;
			}
		}

		protected override string BonusType
        {
            get { return string.Empty; }
        }

        protected override string FabType
        {
            get { return string.Empty; }
        }

        public override int PremiumRateType
        {
            get { return Id; }
        }

        /// <summary>
        /// Single payment is the only mode offered, whatever ppt is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { Core.Mode.Single };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Core.Helpers.ServiceTax.Plan189(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 1;
        }

        protected override string SurrenderTable
        {
            get { return ""; }
        }

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs at least three completed months from commencement.
            return calculationOn >= policyDetail.Doc.AddMonths(3);
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // Built on first access and cached in _validator.
            get { return _validator ?? (_validator = new LicPlan858Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord> {
                new RequiredFieldRecord { Field = Core.Field.Holder, Required=true },
                new RequiredFieldRecord { Field = Core.Field.JointHolder, Required=false },
                new RequiredFieldRecord { Field = Core.Field.Sa, Required=true }
            };
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// Offers Ppt 1 only for ages 30 to 79 inclusive, the same bounds as MinEntryAge and
        /// MaxEntryAge. Outside that range the list is empty. The term and option arguments are not
        /// consulted.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var list = new List<int>();
            if (age >= 30 && age <= 79)
            {
                list.Add(1);
            }
            return list;
        }

        public override IList<AnnuityOption> AnnuityOptions
        {
            get { return _annuityOptions; }
        }

        public override IList<Mode> AnnuityModes
        {
            get { return _annuityModes; }
        }

        /// <summary>
        /// Strips tax at Doc via PremiumWithTax2Premium, then converts to Sa via Premium2Sa.
        /// newPremium is then overwritten with the tax-inclusive input. A zero premium returns 0
        /// with newPremium 0.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = 0;
            var response = 0L;
            if (premium == 0) return 0L;
            var premiumWithoutTax = PremiumWithTax2Premium(policyDetail, policyDetail.Doc,premium);
            response = Premium2Sa(policyDetail, premiumWithoutTax, out newPremium);
            newPremium = premium;
            return response;
        }

        /// <summary>
        /// Because the purchase price is Sa itself, Sa is the premium truncated to whole units:
        /// 250000.75 gives 250000, while newPremium keeps the fraction.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)(premium);
        }

        /// <summary>
        /// Adds a rate increment by Sa band, with half-open bands. For example, 500000 and 999999
        /// both get 1.5, and 1000000 gets 2.1. An Sa of zero or below falls through and yields 0.
        /// </summary>
        protected override decimal AnnuityLargeSaRebate(PolicyDetail policyDetail)
        {
            var contribution = 0m;
            if (policyDetail.Sa > 0 && policyDetail.Sa < 500000)
                contribution = (decimal).0;
            else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                contribution = 1.5m;
            else if (policyDetail.Sa >= 1000000 && policyDetail.Sa < 2500000)
                contribution = 2.1m;
            else if (policyDetail.Sa >= 2500000 && policyDetail.Sa < 5000000)
                contribution = 2.45m;
            else if (policyDetail.Sa >= 5000000 && policyDetail.Sa < 10000000)
                contribution = 2.6m;
            else if (policyDetail.Sa >= 10000000)
                contribution = 2.70m;
            return contribution;
        }

        /// <summary>
        /// With no joint holder (age 0), only ReturnOfPurchasePrice is priced; with a joint holder,
        /// only ToSpouseRPP is. Any other combination returns 0, which the reverse calculations
        /// treat as no rate. The service is asked for the Yly rate in both cases, and mode
        /// differences come from AnnuityModeRebate.
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail)
        {
            if (policyDetail.JointHolderAge == 0)
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    return _basicAnnuityService.BasicAnnuity(Id, policyDetail.AnnuityOption, policyDetail.Age, policyDetail.JointHolderAge, Core.Mode.Yly, policyDetail.Term);
                }
                return decimal.Zero;
            }
            if (policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
            {
                return _basicAnnuityService.BasicAnnuity(Id, policyDetail.AnnuityOption, policyDetail.Age, policyDetail.JointHolderAge, Core.Mode.Yly, policyDetail.Term);
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Returns 1000 only while Helper.Age from Doc plus one does not exceed Ppt. With Ppt 1
        /// this means 1000 in the first year and 0 afterwards. A null policy gives 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var premiumRate = 0m;
            if (policyDetail != null)
            {
                if (Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                    return decimal.Zero;
                premiumRate = 1000;
            }
            return premiumRate;
        }

        /// <summary>
        /// Cover is 0 before Doc and from ExpiryDate on, and 0 for any option other than
        /// ReturnOfPurchasePrice. Before MaturityDate it is Nco plus the accrued guaranteed amount,
        /// floored at 105% of Nco. After MaturityDate, annuity already paid is subtracted before
        /// applying the same floor. For example, Nco 1000000 with 80000 accrued gives max(1080000,
        /// 1050000) = 1080000.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var response = 0L;
            if (calculationOn < policyDetail.Doc || calculationOn >= policyDetail.ExpiryDate)
            {
                response = 0;
            }
            else if (calculationOn < policyDetail.MaturityDate)
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    var openingRiskCover = RiskCoverGAAmount(policyDetail, calculationOn, true);
                    response = Math.Max(Nco(policyDetail) + openingRiskCover, (long)(1.05 * Nco(policyDetail)));
                }
            }
            else
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    var openingRiskCover = RiskCoverGAAmount(policyDetail, calculationOn, true);
                    var totalAnnuityPaid = TotalAnnuityPaid(policyDetail, calculationOn);
                    response = Math.Max(Nco(policyDetail) + openingRiskCover - (long)totalAnnuityPaid, (long)(1.05 * Nco(policyDetail)));
                }
            }
            return response;
        }

        /// <summary>
        /// Reverses an annuity amount to Sa. The annualised annuity is divided by the effective
        /// rate per 1000, then scaled by the price of a 1000 unit. For example, an annual 60000 at
        /// rate 60 gives 1000/60*60000 = 1000000. The result is rounded to SaMultipleOf, raised to
        /// MinSa, and newMaturity is recomputed from that Sa. A zero rate returns 0 with
        /// newMaturity 0.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            var response = 0L;
            newMaturity = 0;
            var annualRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);
            if (annualRate > decimal.Zero)
            {
                var annualPremium = (decimal)Core.Helpers.Helper.AnnualPremium(maturity, policyDetail.AnnuityMode);
                var monthlyEquivalent = System.Math.Round(1000 / annualRate * annualPremium);
                var tempModeSa = policyDetail.Sa;
                try
                {
                    // AnnuityPurchasePrice returns Sa, so premiumAt becomes 1000 and the integer
                    // factor 1000 / 1000 is 1. Sa is restored in finally even if Annuity throws.
                    policyDetail.Sa = 1000;
                    var premiumAt = AnnuityPurchasePrice(policyDetail);
                    response = 1000 / premiumAt * (long)monthlyEquivalent;
                    var sametyMultiple = SaMultipleOf(policyDetail);
                    response = (long)(System.Math.Round(response / (decimal)sametyMultiple, 0) * sametyMultiple);
                    response = Math.Max(MinSa(policyDetail), response);
                    policyDetail.Sa = response;
                    newMaturity = (long)Annuity(policyDetail, policyDetail.AnnuityStartDate, false);
                }
                finally {
                    policyDetail.Sa = tempModeSa;
                }
            }
            return response;
        }

        /// <summary>
        /// Solves for rate plus large-amount rebate by iteration, because the rebate depends on the
        /// Sa band and the Sa depends on the rate. Take rate 60 and annual 60000: that implies Sa
        /// 1000000, band 2.1. Sa then becomes round(1000/62.1*60000) = 966184, band 1.5. Next,
        /// round(1000/61.5*60000) = 975610, still 1.5, so the loop stops and returns 61.5. If the
        /// rebate keeps changing, it throws after more than 10 rounds.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            var response = 0m;
            var annuityRate = AnnuityRate(policyDetail);
            var regularAnnualPremium = (decimal)Core.Helpers.Helper.AnnualPremium(annuity, policyDetail.AnnuityMode);
            if (annuityRate != decimal.Zero && regularAnnualPremium != decimal.Zero)
            {
                // The starting Sa is truncated, while the loop below rounds; the first band is
                // taken from this truncated value.
                var monthlyEquivalent = (long)(1000 / annuityRate * regularAnnualPremium);
                long premiumAt = 0;
                var tempModeSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000;
                    premiumAt = AnnuityPurchasePrice(policyDetail);
                    premiumAt = 1000 / premiumAt * monthlyEquivalent;
                    policyDetail.Sa = premiumAt;
                    var largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    decimal lastLargeSaRebate = 0;
                    var count = 0;
                    while (largeSaRebate != lastLargeSaRebate)
                    {
                        count++;
                        if (count > 10)
                        {
                            throw new InvalidOperationException("Nested Loop While Annuity Reverse calculation of Large Sum Rebate");
                        }
                        monthlyEquivalent = (long)System.Math.Round(1000 / (annuityRate + largeSaRebate) * regularAnnualPremium);
                        lastLargeSaRebate = largeSaRebate;
                        policyDetail.Sa = monthlyEquivalent;
                        largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    }
                    response = annuityRate + largeSaRebate ;
                }
                finally {
                    policyDetail.Sa = tempModeSa;
                }
            }
            return response;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string> { "New Jeevan Shanti is a Single Premium Annuity Plan with Life Long Regular Income."
                                    ,"Plan can be taken for self, Joint Lives & Divyangjan."
                                    ,"Deferred Annuity Optons With Death Benefit"
                                    ,"Guaranteed Annuity Rates From Inception of Policy"
                                    ,"Surrender Option available after 3 months"
                                    ,"Loan available after completion of 3 months"};
        }

        public override string HighlightsImage
        {
            get { return "retirestate.png"; }
        }

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return 0;
        }

        public override IList<Core.NavigationEntities.CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.EarlyDeath.Annuity(policyDetail, calculationOn);
        }

        /// <summary>
        /// Accrues linearly per month. The rate per 1000 times 0.96, divided by 12000 and
        /// multiplied by Sa, gives a monthly amount. That amount is multiplied by the months from
        /// Doc, capped at Term*12. For example, rate 60 with Sa 1000000 gives 4800 a month, so
        /// 115200 after 24 months. A Term of 0 yields 0.
        /// </summary>
        private long RiskCoverGAAmount(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            const decimal guaranteedRate = 0.96m;
            var annualGuaranteedAnnuityRate = System.Math.Round(AnnuityRate(policyDetail) * guaranteedRate / 12000 * policyDetail.Sa);
            var totalMonths = policyDetail.Term * 12;
            var monthsCompleted = Math.Min(Core.Helpers.Helper.AgeInMonths(true, policyDetail.Doc, calculationOn), totalMonths);
            return (long)System.Math.Round(monthsCompleted * annualGuaranteedAnnuityRate);
        }

        /// <summary>
        /// Reduces the effective rate (the passed or service rate plus the large-amount rebate) by
        /// 2% for Hly, 3% for Qly and 4% for Mly; Yly gets nothing. The result is returned negative
        /// so callers can add it. For example, 60 plus 1.5 at Mly gives -(61.5*0.04) = -2.46.
        /// </summary>
        private decimal AnnuityModeRebate(PolicyDetail policyDetail, decimal annuityRate)
        {
            decimal rebate = 0;
            var at = annuityRate;
            if (annuityRate == decimal.Zero)
            {
                at = AnnuityRate(policyDetail);
            }
            at += AnnuityLargeSaRebate(policyDetail);
            if (policyDetail.AnnuityMode == Core.Mode.Hly)
            {
                rebate = at * 0.02m;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Qly)
            {
                rebate = at * 0.03m;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Mly)
            {
                rebate = at * 0.04m;
            }
            rebate = rebate * -1;
            return rebate;
        }

        /// <summary>
        /// Adds the negative mode adjustment and the large-amount rebate, both derived from the
        /// current Sa. Continuing the example above, -2.46 + 1.5 = -0.96.
        /// </summary>
        protected override decimal AnnuityAllRebate(PolicyDetail policyDetail, decimal annuityRate)
        {
            var at = annuityRate;
            if (annuityRate == decimal.Zero)
            {
                at = AnnuityRate(policyDetail);
            }
            var largeSaRebate = AnnuityLargeSaRebate(policyDetail);
            return AnnuityModeRebate(policyDetail, at) + largeSaRebate;
        }

        /// <summary>
        /// The reverse calculations depend on this identity when they set Sa to 1000 to price one
        /// unit.
        /// </summary>
        public override long AnnuityPurchasePrice(PolicyDetail policyDetail)
        {
            return policyDetail.Sa;
        }

		/// <summary>
		/// Pays nothing before MaturityDate or while the policy is Lapsed, Paidup or
		/// ExtendedClaimConcession. Otherwise it pays either a periodic annuity on instalment dates
		/// or a final return on the date age 100 is reached.
		/// </summary>
		public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
		{
			var status = policyDetail.Status(calculationOn);
			var response = 0L;
			if (calculationOn < policyDetail.MaturityDate)
			{
				response = 0;
			}
            else if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
				response = 0;
			}
			else
			{
				var numberOfYears = Core.Helpers.Helper.Age(NearBirthday, policyDetail.Holder.Dob, calculationOn);
				// The annuity end date is AnnuityStartDate plus the years remaining from the age
				// at that start to 100.
				var ageAt = Core.Helpers.Helper.Age(NearBirthday, policyDetail.Holder.Dob, policyDetail.AnnuityStartDate);
				var totalNumberOfYears = 100 - ageAt;
				var annuityEndDate = policyDetail.AnnuityStartDate.AddYears(totalNumberOfYears);
                // On exactly the end date at age 100, the two purchase-price-return options pay
                // back. With Term above 0 they pay Nco plus accrued amount less annuity paid,
                // floored at 105% of Nco; with Term 0 they pay the purchase price.
                if (numberOfYears == 100 && calculationOn == annuityEndDate)
                {
					if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
					{
                        if(policyDetail.Term > 0)
                        {
							var regularRiskCover = RiskCoverGAAmount(policyDetail, calculationOn, true);
							var annuity = Annuity(policyDetail, policyDetail.AnnuityStartDate, false);
							// Instalments are counted up to one mode period before the end date
							// and multiplied by the current annuity amount.
							var dod = annuityEndDate.AddMonths(-1 * Core.Helpers.Helper.MonthsInMode(policyDetail.AnnuityMode));
							var totalAnnuityPaid = Core.Helpers.Helper.Installments(policyDetail.AnnuityStartDate, dod, policyDetail.AnnuityMode) * annuity;
							response = Math.Max(Nco(policyDetail) + regularRiskCover - (long)totalAnnuityPaid, (long)(1.05 * Nco(policyDetail)));
                        }
                        else
                        {
                            response = AnnuityPurchasePrice(policyDetail);
                        }
					}
				}
                else if (numberOfYears <= 100 && calculationOn < annuityEndDate)
                {
					// Steps from AnnuityStartDate by the mode's months, and only an exact date
					// match pays. With a 3-month step, start plus 3 months pays and start plus 4
					// months pays nothing.
					for (var i = policyDetail.AnnuityStartDate; i <= calculationOn; i = i.AddMonths(Core.Helpers.Helper.MonthsInMode(policyDetail.AnnuityMode)))
					{
						if (i == calculationOn)
						{
							response = (int)Annuity(policyDetail, calculationOn, false);
							break;
						}
					}
				}
				else
				{
					response = 0;
				}
			}
			return response;
		}

		/// <summary>
		/// Sums ReturnSchedule amounts dated from AnnuityStartDate through calculationOn inclusive;
		/// a null schedule gives 0.
		/// </summary>
		private decimal TotalAnnuityPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var totalAnnuity = 0m;
            var returnSchedule = ReturnSchedule(policyDetail);
            if(returnSchedule != null)
            {
                foreach (var paymentRecord in returnSchedule)
                {
                    if(paymentRecord.Date <= calculationOn && paymentRecord.Date >= policyDetail.AnnuityStartDate)
                    {
                        totalAnnuity += paymentRecord.Amount;
                    }
                }
            }
            return totalAnnuity;
        }

        /// <summary>
        /// Only ReturnOfPurchasePrice and ToSpouseRPP, from Doc on and below age 100, get a value.
        /// During deferment it is the F1 factor times (accrued amount + Sa); after that it comes
        /// from SVAfterDefermentPeriod. For example, Term 5, Sa 1000000 and 115200 accrued give
        /// 0.65*1115200 = 724880.
        /// </summary>
        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var response = 0L;
            var anywaySurrenderable = false;
            if (calculationOn >= policyDetail.Doc)
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    anywaySurrenderable = true;
                }
            }
            var age = Age(policyDetail, calculationOn);
            if (anywaySurrenderable && age < 100)
            {
                if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
                {
                    var f1Factor = F1Factor(policyDetail.Term);
                    var raCi = (decimal)RiskCoverGAAmount(policyDetail, calculationOn, true);
                    response = (long)System.Math.Round(f1Factor * (raCi + policyDetail.Sa));
                }
                else {
                    response = SVAfterDefermentPeriod(policyDetail, calculationOn, includeFractionYear);
                }
            }
            return response;
        }

        /// <summary>
        /// GsvFactor times Premium, less annuity already paid, floored at 0; age 100 or more gives
        /// 0. For example, in policy year 2 a premium of 1000000 with nothing paid gives 750000.
        /// </summary>
        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var age = Age(policyDetail, calculationOn);
            var response = 0L;
            if (age < 100)
            {
                var anyTotalAnnuity = TotalAnnuityPaid(policyDetail, calculationOn);
                response = (long)System.Math.Round(Math.Max(decimal.Zero, GsvFactor(policyDetail, calculationOn) * policyDetail.Premium - anyTotalAnnuity));
            }
            return response;
        }

        /// <summary>
        /// Policy year is completed years plus one. Years 1 to 3 give 0.75, later years give 0.9,
        /// and dates before Doc give 0.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc) return decimal.Zero;
            var policyYear = policyDetail.YearsCompleted(calculationOn) + 1;
            if (policyYear == 1) return (decimal).75;
            if (policyYear == 2) return (decimal).75;
            if (policyYear == 3) return (decimal).75;
            return (decimal).9;
        }

        /// <summary>
        /// The F2 factor times (accrued + Sa), less annuity paid and floored at 0, is then raised
        /// to at least 80% of Sa for Term up to 5, or 85% beyond. For example, Term 5, Sa 1000000,
        /// 240000 accrued and 50000 paid give 694000, which the 800000 floor replaces.
        /// </summary>
        private long SVAfterDefermentPeriod(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var R = 0L;
            var f2Factor = F2Factor(policyDetail.Term);
            if (policyDetail.Term <= 5)
            {
                var minimumSa = (long)System.Math.Round(policyDetail.Sa * 0.8);
                var raCi = (decimal)RiskCoverGAAmount(policyDetail, calculationOn, true);
                var anyTotalAnnuity = TotalAnnuityPaid(policyDetail, calculationOn);
                var sOne = Math.Max(0, (long)System.Math.Round(f2Factor * (raCi + policyDetail.Sa) - anyTotalAnnuity));
                R = Math.Max(minimumSa, sOne);
            }
            else
            {
                var minimumSa = (long)System.Math.Round(policyDetail.Sa * 0.85);
                var raCi = (decimal)RiskCoverGAAmount(policyDetail, calculationOn, true);
                var anyTotalAnnuity = TotalAnnuityPaid(policyDetail, calculationOn);
                var sTwo = Math.Max(0, (long)System.Math.Round(f2Factor * (raCi + policyDetail.Sa) - anyTotalAnnuity));
                R = Math.Max(minimumSa, sTwo);
            }
            return R;
        }

        /// <summary>
        /// Gives 0.7 for terms 1 and 2, 0.65 for 3 to 12, and 0 for any other term including 0,
        /// which makes the deferment-period value 0.
        /// </summary>
        private decimal F1Factor (int term)
        {
            decimal rate = 0;
            switch (term)
            {
                case 1:
                    rate = 0.7m;
                    break;
                case 2:
                    rate = 0.7m;
                    break;
                case 3:
                    rate = 0.65m;
                    break;
                case 4:
                    rate = 0.65m;
                    break;
                case 5:
                    rate = 0.65m;
                    break;
                case 6:
                    rate = 0.65m;
                    break;
                case 7:
                    rate = 0.65m;
                    break;
                case 8:
                    rate = 0.65m;
                    break;
                case 9:
                    rate = 0.65m;
                    break;
                case 10:
                    rate = 0.65m;
                    break;
                case 11:
                    rate = 0.65m;
                    break;
                case 12:
                    rate = 0.65m;
                    break;
            }
            return rate;
        }


        /// <summary>
        /// Gives 0.65 for terms 1 and 2, 0.6 for 3 to 12, and 0 otherwise. A zero factor leaves
        /// SVAfterDefermentPeriod at its Sa floor.
        /// </summary>
        private decimal F2Factor(int term)
        {
            decimal rate = 0;
            switch (term)
            {
                case 1:
                    rate = 0.65m;
                    break;
                case 2:
                    rate = 0.65m;
                    break;
                case 3:
                    rate = 0.6m;
                    break;
                case 4:
                    rate = 0.6m;
                    break;
                case 5:
                    rate = 0.6m;
                    break;
                case 6:
                    rate = 0.6m;
                    break;
                case 7:
                    rate = 0.6m;
                    break;
                case 8:
                    rate = 0.6m;
                    break;
                case 9:
                    rate = 0.6m;
                    break;
                case 10:
                    rate = 0.6m;
                    break;
                case 11:
                    rate = 0.6m;
                    break;
                case 12:
                    rate = 0.6m;
                    break;
            }
            return rate;
        }

        /// <summary>
        /// Only the purchase-price-return options qualify, after LoanAllowed's three months and
        /// before expiry. The loan is the lesser of 80% of SurrenderValue and 100 over the loan
        /// interest rate times half the annualised annuity. For example, an annual 60000 at rate 10
        /// caps the loan at 300000, even if 80% of the surrender value is 400000.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var R = 0L;
            var anywaySurrenderable = false;
            if (LoanAllowed(policyDetail, calculationOn) && (calculationOn < PolicyExpiryDate(policyDetail)))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    anywaySurrenderable = true;
                }
            }
            if (anywaySurrenderable)
            {
                var anAnnuity = Annuity(policyDetail, calculationOn, false);
                var dsv = SurrenderValue(policyDetail, calculationOn);
                var anyOne = (long)((100/LoanInterestRate(policyDetail, calculationOn)) * (Core.Helpers.Helper.AnnualPremium(anAnnuity, policyDetail.AnnuityMode) /2));
                R = (long)System.Math.Round(Math.Min(dsv * (decimal).8, anyOne));
            }
            return R;
        }

        /// <summary>
        /// Matches AnnuityRate, which prices ToSpouseRPP only when a joint holder age is present.
        /// </summary>
        public override bool IsJointHolderRequired(PolicyDetail policyDetail)
        {
            return policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP;
        }

        /// <summary>
        /// Evaluated at MaturityDate, so the accrual covers the whole deferment, capped at Term*12
        /// months.
        /// </summary>
        public override decimal AnnuityPurchasePriceForInterest(PolicyDetail policyDetail)
        {
            return policyDetail.Sa + RiskCoverGAAmount(policyDetail, policyDetail.MaturityDate, false);
        }

        /// <summary>
        /// Drops a 0 term from the base list; Remove takes out only the first occurrence.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var response = base.Term(policyDetail);
            if (response.IndexOf(0) > -1)
            {
                response.Remove(0);
            }
            return response;
        }
    }
}
