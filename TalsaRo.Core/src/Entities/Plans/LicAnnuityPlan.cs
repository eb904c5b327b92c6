/*
 * Computes annuity payouts for plans built on LicPlan, and leaves rates, limits and plan
 * parameters to subclasses. AnnuityPurchasePrice sums the value at maturity. Annuity turns that
 * value into a per-installment payment using the annuity rate and mode. SurvivalAmount decides
 * whether a given date is a payment date, and ReturnSchedule walks each installment date through
 * it. AnnuityPurchasePrice and ReturnSchedule set policyDetail.Fup to MaxFupPossible while they
 * run and restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    public abstract class LicAnnuityPlan : LicPlan, IAnnuity
    {
        #region LIC Params

        /// <summary>
        /// The base members are redeclared abstract here, so every concrete subclass must override
        /// each of them; none of them has a body in this class.
        /// </summary>
        public override abstract int Id { get; }
        public override abstract string No { get; }
        public override abstract string Name { get; }
        public override abstract DateTime StartDate { get; }
        public override abstract int MinEntryAge { get; }
        public override abstract int MaxEntryAge { get; }
        protected override abstract string BonusType { get; }
        protected override abstract string FabType { get; }
        protected override abstract IList<string> GetHighlights();
        public override abstract string HighlightsImage { get; }
        protected override abstract bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn);
        protected override abstract IList<RequiredFieldRecord> GetRequiredFields();
        protected override abstract IList<RiderApplicable> GetRiders();
        protected override abstract IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption);
        public override abstract IList<Mode> Mode(int ppt);
        protected override abstract decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn);
        public override abstract decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn);
        protected override abstract decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn);
        public override abstract int MinTerm();
        public override abstract int MaxTerm(PolicyDetail policyDetail);
        public override abstract int MinSa(PolicyDetail policyDetail);
        public override abstract int MaxSa(PolicyDetail policyDetail);
        public override abstract int MaturityAge();
        public override abstract int SaMultipleOf(PolicyDetail policyDetail);
        public override abstract IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail);
        protected override abstract string SurrenderTable { get; }
        public override abstract EntityValidatorBase<PolicyDetail> Validator { get; }
        public override abstract decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn);
        public override abstract decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn);
        public override abstract DateTime SuggestBackDate(PolicyDetail policyDetail);
        public override abstract int BackDateMonth(DateTime newDoc, DateTime oldDoc);

        #endregion

        /// <summary>
        /// Hands every service straight to the LicPlan constructor and adds no state of its own.
        /// </summary>
        public LicAnnuityPlan(Services.IBasicPremiumService basicPremiumService, Services.IBonusService bonusService,
            Services.IFabService fabService, Services.ISurrenderService surrenderService, Services.IRiderService riderService,
            Services.ILoyaltyService loyaltyService, Services.ISurrenderGsvService surrenderGsvService,
            Services.ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService,
            fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        #region IAnnuity implementation

        /// <summary>
        /// Returns the payment for one installment: the annuity rate per 1000 of purchase price
        /// times the purchase price, raised for Increasing3Percent, then divided by the
        /// installments per year. Returns zero when the purchase price or the rate is not positive.
        /// </summary>
        public override decimal Annuity(PolicyDetail policyDetail, DateTime calculationOn, bool deductCommutation)
        {
            var gsv = decimal.Zero;

            var annuityPurchasePrice = AnnuityPurchasePrice(policyDetail);
            if (deductCommutation)
            {
                // With deductCommutation, the commutation amount at the maturity date comes off
                // first, and the price is floored at zero so a large commutation yields no annuity
                // rather than a negative one.
                annuityPurchasePrice -= CommutationAmount(policyDetail, policyDetail.MaturityDate);
                annuityPurchasePrice = Math.Max(annuityPurchasePrice, 0);
            }

            if (annuityPurchasePrice > 0)
            {
                var annRate = AnnuityRate(policyDetail);
                if (annRate > decimal.Zero)
                {
                    // Rebates from AnnuityAllRebate are added to the rate itself, before the rate
                    // is applied.
                    annRate = annRate + AnnuityAllRebate(policyDetail, annRate);

                    // The rate is per 1000 of purchase price: rate 80 plus rebate 2 on a price of
                    // 500000 gives 82 / 1000 * 500000 = 41000 a year.
                    gsv = annRate / new decimal(1000) * annuityPurchasePrice;

                    if (policyDetail.AnnuityOption == AnnuityOption.Increasing3Percent &&
                        policyDetail.AnnuityStartDate < calculationOn)
                    {
                        var noOfYears = Helper.Age(false, policyDetail.AnnuityStartDate, calculationOn);
                        // Growth is simple, not compounded: 0.03 for each year Helper.Age counts
                        // between the annuity start and calculationOn, so 41000 with a count of 2
                        // becomes 41000 * 1.06 = 43460.
                        gsv = gsv * (decimal.One + new decimal(3, 0, 0, false, 2) * noOfYears);
                    }

                    // The yearly amount is split per installment and rounded half away from zero
                    // to whole units, e.g. 41000 monthly is 41000 / 12 = 3416.67, giving 3417; a
                    // mode other than these four leaves the yearly amount unrounded.
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        gsv = Math.Round(gsv, 0, MidpointRounding.AwayFromZero);
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        var amount = Math.Round(gsv / 2, 0, MidpointRounding.AwayFromZero);
                        gsv = amount;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        var amount = Math.Round(gsv/4, 0, MidpointRounding.AwayFromZero);
                        gsv = amount;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        var amount = Math.Round(gsv/12, 0, MidpointRounding.AwayFromZero);
                        gsv = amount;
                    }
                }
            }

            return gsv;
        }

        /// <summary>
        /// Returns the amount payable exactly on calculationOn, or zero when nothing falls due that
        /// day.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            var survivalBenefit = 0L;
            if (calculationOn < policyDetail.MaturityDate)
            {
                //Annuity happens only after maturity date
                survivalBenefit = 0;
            }
            else if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup ||
                     status == PolicyStatus.ExtendedClaimConcession)
            {
                // Lapsed, Paidup and ExtendedClaimConcession policies pay nothing, whatever the
                // date.
                survivalBenefit = 0;
            }
            else
            {
                var custAge = Helper.Age(NearBirthday, policyDetail.Holder.Dob, calculationOn);
                var custAgeAtAnnuityStartDate = Helper.Age(NearBirthday, policyDetail.Holder.Dob,
                    policyDetail.AnnuityStartDate);
                // Payments run to the holder's age 100: a holder aged 60 at the annuity start gets
                // 40 paying years, so the ending date is the start date plus 40 years.
                var annuityPayingYears = 100 - custAgeAtAnnuityStartDate;
                var annuityEndingDate = policyDetail.AnnuityStartDate.AddYears(annuityPayingYears);
                // On the ending date itself, at age 100, only ReturnOfPurchasePrice and
                // ToSpouseRPP pay, and they pay back the full purchase price; other options pay
                // zero.
                if (custAge == 100 && calculationOn == annuityEndingDate)
                {
                    if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice ||
                        policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                    {
                        survivalBenefit = AnnuityPurchasePrice(policyDetail);
                    }
                }
                else if (custAge <= 100 && calculationOn < annuityEndingDate)
                {
                    // Steps from the annuity start one mode period at a time; calculationOn pays
                    // only if it lands exactly on one of these dates, so with a three-month mode a
                    // start on the 1st pays three months later on the 1st but not on the 15th.
                    for (var date = policyDetail.AnnuityStartDate;
                        date <= calculationOn;
                        date = date.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode)))
                    {
                        if (date == calculationOn)
                        {
                            // Commutation is not deducted here, and the decimal result is
                            // truncated to int.
                            survivalBenefit = (int) Annuity(policyDetail, calculationOn, false);
                            break;
                        }
                    }
                }
                else
                {
                    survivalBenefit = 0;
                }
            }
            return survivalBenefit;
        }

        /// <summary>
        /// One time Immediate Annuity Purchase Price at the time of Maturity
        /// </summary>
        public override long AnnuityPurchasePrice(PolicyDetail policyDetail)
        {
            // Fup is saved so the finally block can put it back even if one of the plan calls
            // throws.
            var currentFup = policyDetail.Fup;

            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                var ga = policyDetail.Plan.GaAmount(policyDetail, policyDetail.MaturityDate, true);
                var la = policyDetail.Plan.LaAmount(policyDetail, policyDetail.MaturityDate, false);
                var bonus = policyDetail.Plan.BonusAmount(policyDetail, policyDetail.MaturityDate);
                var fab = policyDetail.Plan.FabAmount(policyDetail, policyDetail.MaturityDate);
                // Purchase price is Nco (which returns Sa) plus GA, bonus, FAB and LA, all taken
                // at the maturity date from policyDetail.Plan, with Fup held at MaxFupPossible
                // rather than the recorded Fup.
                return Nco(policyDetail) + ga + bonus + fab + la;
            }
            finally
            {
                policyDetail.Fup = currentFup;
            }
        }

        /// <summary>
        /// Returns Sa unchanged.
        /// </summary>
        public override long Nco(PolicyDetail policyDetail)
        {
            return policyDetail.Sa;
        }

        /// <summary>
        /// Lists one PaymentRecord per installment date from the annuity start up to the expiry
        /// date, plus a final record on expiry.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var returnSchedule = new List<PaymentRecord>();

            var currentFup = policyDetail.Fup;

            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                var viewAt = policyDetail.AnnuityStartDate;
                var expiry = PolicyExpiryDate(policyDetail);

                var amount = 0L;
                while (viewAt < expiry)
                {
                    // The amount is recalculated only in the anniversary month of the annuity
                    // start: for level options only while it is still zero, and every year for
                    // Increasing3Percent, so that option steps up yearly while the others repeat
                    // the first amount.
                    if (viewAt.Month == policyDetail.AnnuityStartDate.Month)
                    {
                        if (amount == 0 || policyDetail.AnnuityOption == AnnuityOption.Increasing3Percent)
                        {
                            amount = SurvivalAmount(policyDetail, viewAt);
                        }
                    }
                    returnSchedule.Add(new PaymentRecord()
                    {
                        Date = viewAt,
                        Amount = amount
                    });
                    viewAt = viewAt.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode));
                }
                // At expiry SurvivalAmount returns the purchase price for ReturnOfPurchasePrice
                // and ToSpouseRPP when the holder's age is 100 on that date, and zero otherwise.
                amount = SurvivalAmount(policyDetail, expiry);
                // Once the loop ends, this entry is dated on expiry and takes the amount paid at
                // expiry.
                returnSchedule.Add(new PaymentRecord()
                {
                    Date = expiry,
                    Amount = amount
                });
            }
            finally
            {
                policyDetail.Fup = currentFup;
            }

            return returnSchedule;
        }        

        /// <summary>
        /// Returns the last regular installment date: the annuity start plus (100 - age at start)
        /// years, less one mode period; at age 60 with a 12-month mode that is 39 years after the
        /// start.
        /// </summary>
        protected virtual DateTime AnnuityEndDate(PolicyDetail policyDetail)
        { 
            var custAgeAtAnuityStartDate = Helper.Age(NearBirthday, policyDetail.Holder.Dob,
                policyDetail.AnnuityStartDate);
            var annuityPayingYears = 100 - custAgeAtAnuityStartDate;
            var annuityEndingDate = policyDetail.AnnuityStartDate;
            annuityEndingDate = annuityEndingDate.AddYears(annuityPayingYears);
            return annuityEndingDate.AddMonths(-1*Helper.MonthsInMode(policyDetail.AnnuityMode));
        }

        /// <summary>
        /// Adds the mode period back onto AnnuityEndDate, which normally gives the same ending date
        /// SurvivalAmount computes; ReturnSchedule uses it for its final record.
        /// </summary>
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            var annuityEndingDate = AnnuityEndDate(policyDetail);
            annuityEndingDate = annuityEndingDate.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode));
            return annuityEndingDate;
        }

        /// <summary>
        /// Returns the last installment date within the guaranteed period: for For5, For10, For15
        /// and For20 the annuity start plus that many years less one mode period, e.g. For10 with a
        /// 12-month mode gives the start plus 9 years; ForLife and any other option return the
        /// maturity date.
        /// </summary>
        public virtual DateTime GuaranteedAnnuityUpto(PolicyDetail policyDetail)
        {
            var guaranteedUpto = policyDetail.MaturityDate;
            if (policyDetail.AnnuityOption != AnnuityOption.ForLife)
            {
                if (policyDetail.AnnuityOption == AnnuityOption.For5)
                {
                    guaranteedUpto = policyDetail.AnnuityStartDate;
                    guaranteedUpto = guaranteedUpto.AddYears(5);
                    guaranteedUpto = guaranteedUpto.AddMonths(-1 * Helper.MonthsInMode(policyDetail.AnnuityMode));
                }
                else if (policyDetail.AnnuityOption == AnnuityOption.For10)
                {
                    guaranteedUpto = policyDetail.AnnuityStartDate;
                    guaranteedUpto = guaranteedUpto.AddYears(10);
                    guaranteedUpto = guaranteedUpto.AddMonths(-1*Helper.MonthsInMode(policyDetail.AnnuityMode));
                }
                else if (policyDetail.AnnuityOption == AnnuityOption.For15)
                {
                    guaranteedUpto = policyDetail.AnnuityStartDate;
                    guaranteedUpto = guaranteedUpto.AddYears(15);
                    guaranteedUpto = guaranteedUpto.AddMonths(-1* Helper.MonthsInMode(policyDetail.AnnuityMode));
                }
                else if (policyDetail.AnnuityOption == AnnuityOption.For20)
                {
                    guaranteedUpto = policyDetail.AnnuityStartDate;
                    guaranteedUpto = guaranteedUpto.AddYears(20);
                    guaranteedUpto = guaranteedUpto.AddMonths(-1* Helper.MonthsInMode(policyDetail.AnnuityMode));
                }
            }
            return guaranteedUpto;
        }

        #endregion
    }
}
