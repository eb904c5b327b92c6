/*
 * Works out the late fee owed on overdue premiums for a policy as of a given date, and the date up
 * to which such a quote stays valid. Both Amount overloads first test whether the due date is
 * still inside its grace period, via FupAfterGracePeriod, and only then call LateFeeCalculation.
 * LateFeeCalculation picks a multiplier from a per-mode table and scales it by a broken-month
 * factor through LateFeeFactor95. It then recurses to remove the share of installments beyond the
 * requested count. LateFeeServiceTax calls LateFeeCalculation directly, one due date at a time.
 */
using TalsaRo.Core.Entities;
using System;

namespace TalsaRo.Core.Helpers
{
    public static class LateFee
    {
        /// <summary>
        /// Returns 0 when the policy or its plan is missing, or when calculationOn is still on or
        /// before the end of grace; otherwise the fee comes from LateFeeCalculation.
        /// </summary>
        public static decimal Amount(PolicyDetail policyDetail, DateTime calculationOn, int installment)
        {
            decimal amount = 0;
            if (policyDetail != null && policyDetail.Plan != null)
            {
                // The grace end here comes from the plan object's own method, not from the static
                // FupAfterGracePeriod below, which the MiniPolicy overload uses.
                if (policyDetail.Plan.FupAfterGracePeriod(policyDetail.Mode, policyDetail.Fup) >= calculationOn)
                {
                    amount = 0;
                }
                else
                {
                    amount = LateFeeCalculation(policyDetail.PlanNo,
                        policyDetail.Fup, policyDetail.Mode, policyDetail.Premium, calculationOn, installment);
                }
            }
            return amount;
        }

        /// <summary>
        /// Same flow as the PolicyDetail overload, but an Incomplete policy yields 0 and there is
        /// no null check, so a null policyDetail throws.
        /// </summary>
        public static decimal Amount(MiniPolicy policyDetail, DateTime calculationOn, int installment)
        {
            decimal amount = 0;
            if (!policyDetail.Incomplete)
            {
                // With no plan object available, the grace end is derived from the plan number and
                // mode through the static FupAfterGracePeriod.
                if (FupAfterGracePeriod(policyDetail.PlanNo, policyDetail.Mode, policyDetail.Fup) >= calculationOn)
                {
                    amount = 0;
                }
                else
                {
                    amount = LateFeeCalculation(policyDetail.PlanNo,
                        policyDetail.Fup, policyDetail.Mode, policyDetail.Premium, calculationOn, installment);
                }
            }
            return amount;
        }

        /// <summary>
        /// Computes the fee for every installment due between fup and calculationOn, then subtracts
        /// the fee on installments after the first `installment` ones, so the result covers only
        /// that many. A positive result is rounded to whole units with a floor of 5.
        /// </summary>
        public static decimal LateFeeCalculation(string planNo, DateTime fup, Mode mode, decimal premium, DateTime calculationOn, int installment)
        {
            decimal amount = 0;
            // installments is the count due from fup up to calculationOn, as counted by
            // Helper.Installments; both branches and the recursion below depend on it.
            int installments = Helper.Installments(fup, calculationOn, mode);
            // Within six months, each due date is charged separately on its own elapsed months;
            // past six months, one table factor for the whole count is used instead.
            if (Helper.AgeInMonths(true, fup, calculationOn) <= 6)
            {
                for (int i = 1; i <= installments; i++)
                {
                    // Due date of the i-th installment, stepping forward by the mode's month
                    // length from fup.
                    DateTime fupMonth = Helper.AddMonths(fup, (i - 1) * Helper.MonthsInMode(mode));
                    // Installments still inside their grace period add nothing to the fee.
                    if (FupAfterGracePeriod(planNo, mode, fupMonth) <= calculationOn)
                    {
                        int period = Helper.AgeInMonths(true, fupMonth, calculationOn);
                        // With installment 1, every mode table gives 1, so the factor is just
                        // BrokenFactor(period); with premium 1000 and period 3 that is 1000 ×
                        // 1.02375 − 1000 = 23.75.
                        decimal factor = LateFeeFactor95(1, period, mode);
                        amount += premium * factor - premium;
                    }
                }
            }
            else
            {
                if (Helper.Age(false, fup, calculationOn) > 5)
                    amount = 0;
                // brokenPeriod is the months left after the whole installment periods but the
                // last; for Qly with 7 elapsed months and 3 installments, 7 − 3 × 2 = 1.
                int brokenPeriod = Helper.AgeInMonths(true, fup, calculationOn) - Helper.MonthsInMode(mode) * (installments - 1);
                // Continuing that example with premium 1000: 3.07097 × 1.00792 × 1000 − 3000 ≈
                // 95.29, which rounds to 95 below.
                amount = LateFeeFactor95(installments, brokenPeriod, mode) * premium - premium * installments;
            }
            // When the caller asked for fewer installments than are due, the fee on the remainder
            // is computed separately and taken off the total.
            if (installment < installments)
            {
                int installmentLeft = installments - installment;
                // The remainder starts one full mode step after the last requested installment;
                // e.g. installment 1 with Qly moves fup on by 3 months.
                DateTime fupMonth = Helper.AddMonths(fup, Helper.MonthsInMode(mode) * installment);
                var fupTemp = fup;
                try
                {
                    fup=fupMonth;
                    // The recursive result is already rounded and raised to at least 5, and only a
                    // positive one is subtracted.
                    decimal late = LateFeeCalculation(planNo, fup, mode, premium, calculationOn, installmentLeft);
                    if (late > 0)
                        amount -= late;
                }
                finally
                {
                    fup = fupTemp;
                }
            }            

            // Math.Round with 0 digits on a decimal uses banker's rounding, so 23.5 becomes 24 and
            // 22.5 becomes 22; a fee of 3 is raised to 5 first.
            if (amount > 0)
            {
                amount = Math.Round(Math.Max(5, amount), 0);
            }

            return amount;
        }

        /// <summary>
        /// Finds the monthly anniversary of fup reached by calculationOn, then gives a date 13 days
        /// after it, or after the next anniversary when calculationOn is already 14 or more days
        /// past it.
        /// </summary>
        public static DateTime ValidUpto(PolicyDetail policyDetail, DateTime calculationOn)
        {
            DateTime validityDate = calculationOn;
            int period = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
            DateTime validtillDate = Helper.AddMonths(policyDetail.Fup, period);
            // E.g. fup Jan 10 and Helper.AgeInMonths giving 2: calculationOn Mar 20 is 10 days
            // past Mar 10, so the result is Mar 23; Mar 28 is 18 days past, so the result is Apr
            // 23.
            if ((calculationOn - validtillDate).Days < 14)
            {
                validityDate = validtillDate.AddDays(13);
            }
            else
            {
                validityDate = validtillDate.AddMonths(1);
                validityDate = validityDate.AddDays(13);
            }

            return validityDate;
        }

        /// <summary>
        /// Same computation as the PolicyDetail overload, taking the due date directly.
        /// </summary>
        public static DateTime ValidUpto(DateTime fup, DateTime calculationOn)
        {
            DateTime validityDate = calculationOn;
            int period = Helper.AgeInMonths(false, fup, calculationOn);
            DateTime validtillDate = Helper.AddMonths(fup, period);
            if ((calculationOn - validtillDate).Days < 14)
            {
                validityDate = validtillDate.AddDays(13);
            }
            else
            {
                validityDate = validtillDate.AddMonths(1);
                validityDate = validityDate.AddDays(13);
            }

            return validityDate;
        }

        /// <summary>
        /// Multiplies the mode's table factor for the installment count by the broken-month factor;
        /// monthly, MlyECS and SSS modes share the monthly table.
        /// </summary>
        private static decimal LateFeeFactor95(int installment, int brokenMonth, Mode mode)
        {
            decimal factor = 1;
            decimal brokenFactor = 1;
            switch (mode)
            {
                case Mode.Yly:
                    factor = YlyFactor(installment);
                    break;
                case Mode.Hly:
                    factor = HlyFactor(installment);
                    break;
                case Mode.Qly:
                    factor = QlyFactor(installment);
                    break;
                case Mode.Mly:
                    factor = MlyFactor(installment);
                    break;
                case Mode.MlyECS:
                    factor = MlyFactor(installment);
                    break;
                case Mode.SSS:
                    factor = MlyFactor(installment);
                    break;
                // Any other mode, Single among them, gives a factor of 0, so the product is 0
                // whatever brokenMonth is.
                default:
                    factor = 0;
                    break;
            }

            // A broken month of 0 or less leaves brokenFactor at 1.
            if (brokenMonth > 0)
            {
                brokenFactor = BrokenFactor(brokenMonth);
            }
            return factor * brokenFactor;
        }

        /// <summary>
        /// Yearly table for 1–6 installments; any other count returns 1, the same as a single
        /// installment.
        /// </summary>
        private static decimal YlyFactor(int installment)
        {
            switch (installment)
            {
                case 1:
                    return 1;
                case 2:
                    return 2.09726M;
                case 3:
                    return 3.30123M;
                case 4:
                    return 4.62229M;
                case 5:
                    return 6.07184M;
                case 6:
                    return 7.66236M;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Half-yearly table for 1–12 installments; any other count returns 1.
        /// </summary>
        private static decimal HlyFactor(int installment)
        {
            switch (installment)
            {
                case 1:
                    return 1;
                case 2:
                    return 2.04750M;
                case 3:
                    return 3.14476M;
                case 4:
                    return 4.29413M;
                case 5:
                    return 5.49810M;
                case 6:
                    return 6.75926M;
                case 7:
                    return 8.08033M;
                case 8:
                    return 9.46414M;
                case 9:
                    return 10.91369M;
                case 10:
                    return 12.43209M;
                case 11:
                    return 14.02262M;
                case 12:
                    return 15.68869M;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Quarterly table for 1–24 installments; any other count returns 1.
        /// </summary>
        private static decimal QlyFactor(int installment)
        {
            switch (installment)
            {
                case 1:
                    return 1;
                case 2:
                    return 2.02347M;
                case 3:
                    return 3.07097M;
                case 4:
                    return 4.14306M;
                case 5:
                    return 5.24032M;
                case 6:
                    return 6.36333M;
                case 7:
                    return 7.51271M;
                case 8:
                    return 8.68907M;
                case 9:
                    return 9.89304M;
                case 10:
                    return 11.12527M;
                case 11:
                    return 12.38643M;
                case 12:
                    return 13.67720M;
                case 13:
                    return 14.99826M;
                case 14:
                    return 16.35034M;
                case 15:
                    return 17.73415M;
                case 16:
                    return 19.15045M;
                case 17:
                    return 20.60000M;
                case 18:
                    return 22.08357M;
                case 19:
                    return 23.60198M;
                case 20:
                    return 25.15602M;
                case 21:
                    return 26.74654M;
                case 22:
                    return 28.37440M;
                case 23:
                    return 30.04048M;
                case 24:
                    return 31.74566M;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Monthly table for 1–72 installments; any other count returns 1.
        /// </summary>
        private static decimal MlyFactor(int installment)
        {
            switch (installment)
            {
                case 1:
                    return 1;
                case 2:
                    return 2.00776M;
                case 3:
                    return 3.02335M;
                case 4:
                    return 4.04683M;
                case 5:
                    return 5.07825M;
                case 6:
                    return 6.11768M;
                case 7:
                    return 7.16518M;
                case 8:
                    return 8.22081M;
                case 9:
                    return 9.28464M;
                case 10:
                    return 10.35673M;
                case 11:
                    return 11.43714M;
                case 12:
                    return 12.52595M;
                case 13:
                    return 13.62320M;
                case 14:
                    return 14.72898M;
                case 15:
                    return 15.84334M;
                case 16:
                    return 16.96635M;
                case 17:
                    return 18.09809M;
                case 18:
                    return 19.23861M;
                case 19:
                    return 20.38798M;
                case 20:
                    return 21.54628M;
                case 21:
                    return 22.71358M;
                case 22:
                    return 23.88993M;
                case 23:
                    return 25.07542M;
                case 24:
                    return 26.27012M;
                case 25:
                    return 27.47409M;
                case 26:
                    return 28.68741M;
                case 27:
                    return 29.91015M;
                case 28:
                    return 31.14238M;
                case 29:
                    return 32.38419M;
                case 30:
                    return 33.63563M;
                case 31:
                    return 34.89679M;
                case 32:
                    return 36.16774M;
                case 33:
                    return 37.44856M;
                case 34:
                    return 38.73933M;
                case 35:
                    return 40.04011M;
                case 36:
                    return 41.35100M;
                case 37:
                    return 42.67207M;
                case 38:
                    return 44.00339M;
                case 39:
                    return 45.34505M;
                case 40:
                    return 46.69712M;
                case 41:
                    return 48.05970M;
                case 42:
                    return 49.43285M;
                case 43:
                    return 50.81667M;
                case 44:
                    return 52.21123M;
                case 45:
                    return 53.61661M;
                case 46:
                    return 55.03291M;
                case 47:
                    return 56.46021M;
                case 48:
                    return 57.89859M;
                case 49:
                    return 59.34814M;
                case 50:
                    return 60.80894M;
                case 51:
                    return 62.28108M;
                case 52:
                    return 63.76466M;
                case 53:
                    return 65.25975M;
                case 54:
                    return 66.76645M;
                case 55:
                    return 68.28485M;
                case 56:
                    return 69.81504M;
                case 57:
                    return 71.35711M;
                case 58:
                    return 72.91116M;
                case 59:
                    return 74.47727M;
                case 60:
                    return 76.05554M;
                case 61:
                    return 77.64606M;
                case 62:
                    return 79.24893M;
                case 63:
                    return 80.86425M;
                case 64:
                    return 82.49211M;
                case 65:
                    return 84.13262M;
                case 66:
                    return 85.78585M;
                case 67:
                    return 87.45193M;
                case 68:
                    return 89.13094M;
                case 69:
                    return 90.82298M;
                case 70:
                    return 92.52817M;
                case 71:
                    return 94.24659M;
                case 72:
                    return 95.97836M;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Extra factor for 1–12 part months, growing with the month count; any other value returns
        /// 1.
        /// </summary>
        private static decimal BrokenFactor(int brokenMonth)
        {
            switch (brokenMonth)
            {
                case 1:
                    return 1.00792M;
                case 2:
                    return 1.01583M;
                case 3:
                    return 1.02375M;
                case 4:
                    return 1.03167M;
                case 5:
                    return 1.03958M;
                case 6:
                    return 1.04750M;
                case 7:
                    return 1.05579M;
                case 8:
                    return 1.06409M;
                case 9:
                    return 1.07238M;
                case 10:
                    return 1.08067M;
                case 11:
                    return 1.08896M;
                case 12:
                    return 1.09726M;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Returns the last day of grace for a due date: 15 days for plans "190" and "164" in any
        /// mode and for monthly-type modes, and the later of one calendar month or 30 days for
        /// yearly, half-yearly, quarterly and single modes.
        /// </summary>
        public static DateTime FupAfterGracePeriod(string planNo, Mode mode, DateTime fup)
        {
            if (planNo == "190" || planNo == "164")
            {
                return fup.AddDays(15);
            }

            if (mode == Mode.Yly || mode == Mode.Hly || mode == Mode.Qly || mode == Mode.Single)
            {
                // AddMonths clamps to month end, so for fup Jan 31 (non-leap year) one month gives
                // Feb 28 while 30 days gives Mar 2, and Mar 2 wins; for fup Mar 1 it is Apr 1
                // against Mar 31.
                return new DateTime(Math.Max(fup.AddMonths(1).Ticks, fup.AddDays(30).Ticks));
            }
            return fup.AddDays(15);
        }
    }
}
