/*
 * Gives the plans derived from it a shared base that works out surrender, paid-up and death-cover
 * amounts, while plan facts such as tables, limits, rebates and multipliers come from abstract
 * members. Guaranteed surrender value is the premiums paid times a GSV table factor, plus vested
 * bonus and GA, each scaled by a bonus factor. Both factors are looked up by term and current
 * policy year. Special surrender and paid-up values start only at a threshold set by the plan.
 * RiskCover routes a date to the before-risk, after-maturity or in-term calculation, and the
 * in-term calculation briefly rewrites policyDetail.Fup and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public abstract class LicPlanNew : LicPlan
    {
        public LicPlanNew(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) :
            base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService,surrenderGsvBonusService)
        {
            // Default maturity installment counts of 5, 10 and 15, and the four modes Yly, Hly,
            // Qly and Mly for paying them.
            _maturityInstallments = new List<int>() { 5, 10, 15 };
            _maturityInstallmentModes = new List<Mode>() { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.Mly };
        }

        #region Plan validation

        public abstract override string No { get; }
        public abstract override string Name { get; }
        public abstract override DateTime StartDate { get; }
        public abstract override int MinEntryAge { get; }
        public abstract override int MaxEntryAge { get; }
        protected abstract override string BonusType { get; }
        protected abstract override string FabType { get; }

        protected abstract override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn);

        protected abstract override IList<RequiredFieldRecord> GetRequiredFields();

        public abstract override IList<Mode> Mode(int ppt);

        protected abstract override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn);

        public abstract override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn);

        protected abstract override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn);

        public abstract override int MinTerm();

        public abstract override int MaxTerm(PolicyDetail policyDetail);

        public abstract override int MinSa(PolicyDetail policyDetail);

        public abstract override int MaxSa(PolicyDetail policyDetail);

        public abstract override int MaturityAge();

        public abstract override int SaMultipleOf(PolicyDetail policyDetail);

        public abstract override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail);

        protected abstract override string SurrenderTable { get; }

        /// <summary>
        /// GsvType and GsvBonusType are the keys that GsvFactor and GsvBonusFactor pass to
        /// SurrenderGsvService.Factor and SurrenderGsvBonusService.Factor, together with term and
        /// policy year.
        /// </summary>
        protected abstract int GsvType { get; }

        protected abstract int GsvBonusType { get; }

        /// <summary>
        /// Multiple of the rider-free annual premium that RiskCoverCalculation uses as the floor of
        /// in-term death cover when Ppt is not 1.
        /// </summary>
        protected abstract int RiskCoverTimesOfAnnualPremium { get; }

        #endregion

        public abstract override Entities.Rules.EntityValidatorBase<PolicyDetail> Validator { get; }
        protected abstract override IList<string> GetHighlights();

        public abstract override string HighlightsImage { get; }

        /// <summary>
        /// Adds three parts: the rider-free premium from PremiumWithoutRider at Doc times
        /// NoOfPremiumPaid times GsvFactor, the scaled vested bonus, and the scaled GA. For
        /// example, a premium of 10000 with 6 premiums paid and a factor of 0.3 gives 18000 before
        /// the bonus parts. The total is rounded with Math.Round's default to-even rule at
        /// midpoints and cast to Int64.
        /// </summary>
        protected override Int64 GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {

            var originalPremium = PremiumWithoutRider(policyDetail, policyDetail.Doc, 0);
            var gsvFactor = GsvFactor(policyDetail, calculationOn);
            var gsv = originalPremium * policyDetail.NoOfPremiumPaid * gsvFactor + VestedBonusGsvCashValue(policyDetail, calculationOn, includeFractionYear)+ GaAmountCashValue(policyDetail, calculationOn, includeFractionYear);

            return (Int64)Math.Round(gsv);
        }

        /// <summary>
        /// Returns the vested bonus scaled by GsvBonusFactor, and when includeFractionYear is set
        /// the interim bonus is added before scaling. A vested bonus of zero or less is returned as
        /// it is, so no interim bonus is added in that case.
        /// </summary>
        protected virtual decimal VestedBonusGsvCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var bonusScaleNew = (decimal)VestedBonus(policyDetail, calculationOn);

            if (bonusScaleNew > 0)
            {
                if (includeFractionYear) bonusScaleNew += InterimBonusAmount(policyDetail, calculationOn);
                var factor = GsvBonusFactor(policyDetail, calculationOn);
                bonusScaleNew *= factor;
            }

            return bonusScaleNew;

        }

        /// <summary>
        /// Same scaling as the bonus part but applied to GaAmount, which receives
        /// includeFractionYear. A GA of zero or less is returned unscaled.
        /// </summary>
        public virtual decimal GaAmountCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            decimal ga = GaAmount(policyDetail, calculationOn, includeFractionYear);
            
            if (ga > 0)
            {
                var factor = GsvBonusFactor(policyDetail, calculationOn);
                ga *= factor;
            }

            return ga;
        }


        /// <summary>
        /// The policy year is one more than Helper.Age's count from Doc to calculationOn. The table
        /// value for GsvBonusType, term and that year is divided by 100 to give the multiplier.
        /// </summary>
        protected virtual decimal GsvBonusFactor(PolicyDetail policyDetail , DateTime calculationOn)
        { 
            var policyAge = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;

            var factor = SurrenderGsvBonusService.Factor(GsvBonusType, policyDetail.Term, policyAge);

            return factor / 100;
        }

        /// <summary>
        /// Same policy-year lookup as GsvBonusFactor, but keyed by GsvType in the premium GSV table
        /// of SurrenderGsvService.
        /// </summary>
        protected virtual decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyAge = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;

            var factor = SurrenderGsvService.Factor(GsvType, policyDetail.Term, policyAge);

            return factor / 100;
        }


        /// <summary>
        /// GSV needs both at least three premium years paid and at least three policy years
        /// completed by calculationOn; either one alone is not enough.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3 && policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// This method does not support for loan Outstanding
        /// </summary>
        /// <param name="policyDetail"></param>
        /// <param name="calculationOn"></param>
        /// <returns></returns>
        public override Int64 SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // Both branches require calculationOn on or after Doc and before the plan's expiry
            // date, and they return 0 when any condition fails. They differ only in what is
            // measured against SsvApplicableFromYear.
            Int64 ssv = 0;

            // With more than one premium year the threshold counts premium years paid; with Ppt of
            // 1 or less it counts policy years completed by calculationOn.
            if (policyDetail.Ppt > 1)
            {
                if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.Plan.PolicyExpiryDate(policyDetail) && policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                {
                    ssv = SsvCalculation(policyDetail, calculationOn, includeFractionYear);
                }
                else
                {
                    ssv = 0;
                }
            }
            else
            {
                if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.Plan.PolicyExpiryDate(policyDetail) && policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    ssv = SsvCalculation(policyDetail, calculationOn, includeFractionYear);
                }
                else
                {
                    ssv = 0;
                }
            }

            return ssv;

        }

        public override Int64 PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            Int64 pup = 0;

            int actualPaidPremiums = policyDetail.PremiumPaidInYears;


            // Below the SsvApplicableFromYear threshold the paid-up value stays 0.
            if (actualPaidPremiums >= SsvApplicableFromYear(policyDetail))
            {
                // Sa is cast to decimal so the share per premium keeps its fraction. For example,
                // Sa 100000 over 20 premiums with 8 paid gives 5000 times 8 = 40000, which
                // MinPaidupValue then checks against Sa, Doc and completed years.
                pup = (Int64)Math.Round(((decimal)policyDetail.Sa / policyDetail.TotalNoOfPremiums) * policyDetail.NoOfPremiumPaid);
                pup = MinPaidupValue(pup, policyDetail.Sa, policyDetail.Doc, policyDetail.YearsCompleted(calculationOn));
            }
            return pup;
        }

        /// <summary>
        /// Dates before Doc, or on or after expiry, give 0. Before RiskStartDate the plan's
        /// pre-risk rule applies, from MaturityDate on the post-maturity rule applies, and in
        /// between the in-term calculation runs. The pre-risk test is checked first.
        /// </summary>
        public override Int64 RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn >= PolicyExpiryDate(policyDetail))
            {
                return 0;
            }

            if (calculationOn >= policyDetail.Doc && calculationOn < RiskStartDate(policyDetail))
            {
                return RiskCoverBeforeRiskDate(policyDetail, calculationOn);
            }
            else if (calculationOn >= policyDetail.MaturityDate)
            {
                return RiskCoverAfterMaturity(policyDetail, calculationOn);
            }
            else
            {
                return RiskCoverCalculation(policyDetail, calculationOn);
            }
        }

        /// <summary>
        /// A lapsed policy gives 0. A paid-up policy gives its paid-up value plus vested bonus, GA
        /// and FAB, with no rider cover. Any other status builds cover from Sa times
        /// DeathMultiplier, a premium-based floor, accrued additions and rider cover.
        /// </summary>
        protected override Int64 RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            Int64 rc = 0;
            PolicyStatus status = Status(policyDetail, calculationOn);

            if (status != PolicyStatus.Lapsed)
            {
                if (status == PolicyStatus.Paidup)
                {
                    rc = PaidupValue(policyDetail, calculationOn, true);
                    var bonus = VestedBonus(policyDetail, calculationOn);
                    var ga = GaAmount(policyDetail, calculationOn, true);
                    var fab = FabAmount(policyDetail, calculationOn);

                    rc += bonus + ga + fab;
                }
                else
                {
                    // Fup is changed on the shared policyDetail so that calls inside the try that
                    // receive it see the adjusted value, and the finally block restores it even if
                    // one of them throws. gaCalculationOn is the date at which bonus, FAB and GA
                    // are measured.
                    DateTime originalFup = policyDetail.Fup;
                    DateTime originalCalculationOn = calculationOn;
                    DateTime gaCalculationOn = calculationOn;
                    try
                    {
                        if (PolicyStatus.Inforce == status || PolicyStatus.ExtendedClaimConcession == status)
                        {
                            if (policyDetail.Fup <= policyDetail.MaxFupPossible)
                            {
                                int premiumpaidInyears = policyDetail.PremiumPaidInYears;

                                // Whenever Fup lies after Doc plus PremiumPaidInYears years, it is
                                // set to the anniversary one year later. For example, with 3
                                // premium years any Fup beyond Doc plus 3 years becomes Doc plus 4
                                // years, moving forward or back as needed.
                                if (policyDetail.Doc.AddYears(premiumpaidInyears) < policyDetail.Fup)
                                {
                                    policyDetail.Fup = policyDetail.Doc.AddYears(premiumpaidInyears + 1);
                                }
                                // The measuring date only moves forward. It moves to the day
                                // before Fup when Fup has reached MaxFupPossible and
                                // IsBonusApplicable is true, and to Fup itself otherwise.
                                if (policyDetail.Fup == policyDetail.MaxFupPossible && IsBonusApplicable)
                                {
                                    if (gaCalculationOn < policyDetail.Fup)
                                        gaCalculationOn = policyDetail.Fup.AddDays(-1);
                                }
                                else
                                {
                                    if (gaCalculationOn < policyDetail.Fup)
                                        gaCalculationOn = policyDetail.Fup;
                                }
                            }
                        }
                        else if (PolicyStatus.FullyPaidup == status)
                        {
                            // Fully paid-up policies measure additions at the next policy
                            // anniversary, which is Doc plus completed years plus one, as long as
                            // calculationOn is before maturity.
                            int premiumpaidInyears = policyDetail.YearsCompleted(calculationOn);
                            if (calculationOn < policyDetail.MaturityDate)
                                gaCalculationOn = policyDetail.Doc.AddYears(premiumpaidInyears + 1);
                        }

                        var bonus = BonusAmount(policyDetail, gaCalculationOn);
                        var fab = FabAmount(policyDetail, gaCalculationOn);
                        var ga = GaAmount(policyDetail, gaCalculationOn, false);
                        // LA alone is measured at the real calculationOn rather than at the
                        // shifted date.
                        var la = LaAmount(policyDetail, calculationOn, true);

                        // rc is still 0 here, so this is simply Sa times the death multiplier at
                        // the original date, rounded.
                        rc = (Int64)Math.Round(rc + policyDetail.Sa * DeathMultiplier(policyDetail, originalCalculationOn));
                        // A Ppt of 1 skips the premium-based floor.
                        if (policyDetail.Ppt != 1)
                        {
                            //Atleast
                            //three times its annual premium income (excluding the premium for the rider benefits) to date.
                            int premiumWithoutRider = Helper.AnnualPremium(PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true), policyDetail.Mode);
                            // Example: a rider-free annual premium of 12000 with a multiple of 10
                            // gives a floor of 120000, which replaces a base of 100000.
                            var minRiskCover = premiumWithoutRider * RiskCoverTimesOfAnnualPremium;
                            rc = Math.Max(rc, minRiskCover);
                        }
                        // Additions go on top of the floored base, so the floor never absorbs
                        // bonus, FAB, GA or LA.
                        rc += bonus + fab + ga + la;
                    }
                    finally
                    {
                        policyDetail.Fup = originalFup;
                        calculationOn = originalCalculationOn;
                    }
                    // Each rider adds its own cover only while calculationOn lies within Doc plus
                    // that rider's Term years. This runs after Fup has been restored.
                    foreach (RiderDetail riderDetail in policyDetail.Riders)
                    {
                        if (calculationOn >= policyDetail.Doc && calculationOn < Helper.AddYears(policyDetail.Doc, riderDetail.Term))
                        {
                            rc += riderDetail.Rider.RiskCover(policyDetail, riderDetail.Member, calculationOn);
                        }
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// False at this level; a derived plan may override it.
        /// </summary>
        public override bool IsMaturityInstallmentsAvailable => false;
    }
}
