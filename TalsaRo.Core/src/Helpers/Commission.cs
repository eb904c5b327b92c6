/*
 * Computes a decimal rate for one policy on one date, with one static method per plan or rate
 * schedule. The methods return zero when the date falls outside a window that starts at Doc and
 * ends at LastPaymentDate or MaxFupPossible, either directly or through the method they delegate
 * to. Inside the window, each method turns YearsCompleted into a 1-based policy year. It then
 * picks a fixed rate by that year and, for some plans, by Ppt, Term, Mode or Premium. The class
 * holds no state, so calls need no order. Plan861, Plan863 and NavJeevan choose among other
 * methods here by Ppt.
 */
using System;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Helpers
{
    public static class Commission
    {
        /// <summary>
        /// Year 1 returns 0.2 or 0.25, decided by Term. Years 2 and 3 return 0.075, and every later
        /// in-window year returns 0.05.
        /// </summary>
        public static decimal Rate2575(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Both bounds are inclusive: a calculation date equal to Doc or to LastPaymentDate
            // passes and gets a rate. Only a date strictly before or after them yields zero.
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                // The year is one more than YearsCompleted returns. A result of 0 makes year 1,
                // and a result of 3 makes year 4, which falls through to 0.05.
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    // Term, not Ppt, decides the first-year split here. For example, Term 14 gives
                    // 0.2 and Term 15 gives 0.25.
                    if (policyDetail.Term <= 14)
                        return 0.2M;
                    return 0.25M;
                }
                else if (year == 2 || year == 3) //second & third year
                    return 0.075M;
                else
                    return 0.05M;
            }
        }
        /// <summary>
        /// Returns 0.4 only in year 1, and only when Ppt is above 1. Every other in-window case
        /// returns zero, including a Ppt of 1 and any year after the first.
        /// </summary>
        public static decimal Bonus40(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    if (policyDetail.Ppt > 1)
                    {
                        return 0.4M;
                    }
                }
                // Reached for every year after the first, and for year 1 when Ppt is 1 or less.
                return decimal.Zero;
            }
        }
        /// <summary>
        /// Returns 0.02 in year 1 whatever Ppt or Mode is, and zero in later years. Plan861 and
        /// Plan863 send Ppt 1 policies here.
        /// </summary>
        public static decimal SinglePremium(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    return 0.02M;
                }
                return decimal.Zero;
            }
        }
        /// <summary>
        /// Same schedule as Rate2575, except that year 1 always returns 0.2, with no Term check.
        /// </summary>
        public static decimal Rate2075(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                    return 0.2M;
                else if (year == 2 || year == 3) //second & third year
                    return 0.075M;
                else
                    return 0.05M;
            }
        }
        /// <summary>
        /// Picks a band by Ppt, then a rate by year within the band. Ppt 9 or less gives 0.1, then
        /// 0.05. Ppt 10 to 14 gives 0.15, then 0.075 for years 2 and 3, then 0.05. Ppt 15 or more
        /// gives 0.25, then 0.075, then 0.05.
        /// </summary>
        public static decimal AnmolJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal commission = 0.0M;
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                // The three band tests together cover every integer Ppt. Zero or a negative Ppt
                // lands in the first band, so the initial 0.0 is never what gets returned from
                // here.
                if (policyDetail.Ppt <= 9)
                {

                    // In this band, years 2 and 3 take the same 0.05 as later years, so only year
                    // 1 differs.
                    if (year == 1) //first year
                        commission = 0.1M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.05M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 10 && policyDetail.Ppt <= 14)
                {
                    // For example, with Ppt 12, year 3 gives 0.075 and year 4 gives 0.05.
                    if (year == 1) //first year
                        commission = 0.15M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.075M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 15)
                {
                    if (year == 1) //first year
                        commission = 0.25M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.075M;
                    else
                        commission = 0.05M;
                }

                return commission;
            }
        }
        /// <summary>
        /// Uses the same band layout and date window as AnmolJeevan. It differs only in the 10 to
        /// 14 Ppt band, where year 1 returns 0.2 instead of 0.15.
        /// </summary>
        public static decimal AmulyaJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            //For 764-100,818-100,826-100,739
            decimal commission = 0.0M;
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (policyDetail.Ppt <= 9)
                {
                    if (year == 1) //first year
                        commission = 0.1M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.05M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 10 && policyDetail.Ppt <= 14)
                {
                    if (year == 1) //first year
                        commission = 0.2M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.075M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 15)
                {
                    if (year == 1) //first year
                        commission = 0.25M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.075M;
                    else
                        commission = 0.05M;
                }
                return commission;
            }
        }
        /// <summary>
        /// Ppt 1 returns 0.02 in year 1 and 0 afterwards. Ppt 2 to 9 returns a flat 0.05 every
        /// year. Ppt 10 to 14 returns 0.1 in year 1, then 0.05. Ppt 15 or more returns 0.125 in
        /// year 1, then 0.05.
        /// </summary>
        public static decimal SaralJeevanBima(PolicyDetail policyDetail, DateTime calculationOn)
        {
            //For 791-100
            decimal commission = 0.0M;
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                // A Ppt of 0 or below matches none of the four branches, so the method returns the
                // initial 0.0 even inside the window.
                if (policyDetail.Ppt == 1)
                {
                    if (year == 1) //first year
                        commission = 0.02M;
                    else
                        commission = 0.0M;
                }
                else if (policyDetail.Ppt >= 2 && policyDetail.Ppt <= 9)
                {
                    if (year == 1) //first year
                        commission = 0.05M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.05M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 10 && policyDetail.Ppt <= 14)
                {
                    if (year == 1) //first year
                        commission = 0.1M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.05M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 15)
                {
                    if (year == 1) //first year
                        commission = 0.125M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.05M;
                    else
                        commission = 0.05M;
                }
                return commission;
            }
        }
        /// <summary>
        /// The upper bound here is MaxFupPossible rather than LastPaymentDate, so the window can
        /// end on a different date than in the LastPaymentDate-bounded methods.
        /// </summary>
        public static decimal JeevanNidhi(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.MaxFupPossible)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    // Single mode returns 0.02 in year 1 and zero afterwards. Any other Mode
                    // returns 0.075 in year 1 and 0.02 in every later year until the window
                    // closes.
                    if (policyDetail.Mode == Mode.Single)
                        return 0.02M;
                    return 0.075M;
                }
                else
                {
                    if (policyDetail.Mode == Mode.Single)
                        return decimal.Zero;
                    return 0.02M;
                }
            }
        }
        /// <summary>
        /// Same shape as Rate2575, with smaller rates and MaxFupPossible as the upper bound. Year 1
        /// returns 0.15 when Term is 14 or less and 0.1875 otherwise. Years 2 and 3 return 0.055,
        /// and later years 0.0375.
        /// </summary>
        public static decimal JeevanRakshak(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.MaxFupPossible)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    if (policyDetail.Term <= 14)
                        return 0.15M;
                    return 0.1875M;
                }
                else if (year == 2 || year == 3) //second & third year
                    return 0.055M;
                else
                    return 0.0375M;
            }
        }
        /// <summary>
        /// Returns 0.001 in year 1 and zero in every later in-window year.
        /// </summary>
        public static decimal Varishtha(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    return 0.001M;
                }
                return decimal.Zero;
            }
        }
        /// <summary>
        /// Windowed by MaxFupPossible. Returns 0.15 in year 1, 0.1 in years 2 and 3, and 0.06 from
        /// year 4 on.
        /// </summary>
        public static decimal Rate15106(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.MaxFupPossible)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                    return 0.15M;
                else if (year == 2 || year == 3) //second & third year
                    return 0.1M;
                else
                    return 0.06M;
            }
        }
        /// <summary>
        /// Windowed by MaxFupPossible. Returns 0.1 in year 1 and 0.05 in every later year.
        /// NavJeevan and Plan861 also reach this schedule.
        /// </summary>
        public static decimal Rate1055(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.MaxFupPossible)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                    return 0.1M;
                else
                    return 0.05M;
            }
        }
        /// <summary>
        /// Windowed by MaxFupPossible. Returns 0.05 in year 1, 0.035 in years 2 and 3, and 0.025
        /// from year 4 on.
        /// </summary>
        public static decimal RateEndowmentPlus(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.MaxFupPossible)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                    return 0.05M;
                else if (year == 2 || year == 3) //second & third year
                    return 0.035M;
                else
                    return 0.025M;
            }
        }
        /// <summary>
        /// Windowed by MaxFupPossible, with the rate split by Mode: Single against any other value.
        /// </summary>
        public static decimal JeevanKishore(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.MaxFupPossible)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    // With a regular mode, year 1 here pays 15%, then 5% in later years.
                    if (policyDetail.Mode == Mode.Single)
                        return 0.02M;
                    return 0.15M;
                }
                else
                {
                    // A single-mode policy earns nothing after year 1, even while the date is
                    // still inside the window.
                    if (policyDetail.Mode == Mode.Single)
                        return decimal.Zero;
                    return 0.05M;
                }
            }
        }
        /// <summary>
        /// Bands by Ppt as in AmulyaJeevan, except that Ppt 1 is handled separately and tested
        /// last.
        /// </summary>
        public static decimal JeevanAnkur(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal commission = 0.0M;
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                // The lower bound Ppt > 1 keeps Ppt 1 out of this band so that it reaches the
                // final branch. A Ppt of 0 or below matches no branch and returns 0.0.
                if (policyDetail.Ppt > 1 && policyDetail.Ppt <= 9)
                {
                    if (year == 1) //first year
                        commission = 0.1M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.05M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 10 && policyDetail.Ppt <= 14)
                {
                    if (year == 1) //first year
                        commission = 0.2M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.075M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt >= 15)
                {
                    if (year == 1) //first year
                        commission = 0.25M;
                    else if (year == 2 || year == 3) //second & third year
                        commission = 0.075M;
                    else
                        commission = 0.05M;
                }
                else if (policyDetail.Ppt == 1)
                {
                    // Ppt 1 returns 0.02 in year 1 only. Later years leave commission at its
                    // initial 0.0.
                    if (year == 1) //first year
                        commission = 0.02M;
                }

                return commission;
            }
        }
        /// <summary>
        /// Like Rate2575, but the year-1 split uses Ppt instead of Term. Ppt 14 or less gives 0.2,
        /// and a larger Ppt gives 0.25.
        /// </summary>
        public static decimal BimaDiamond(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    if (policyDetail.Ppt <= 14)
                        return 0.2M;
                    return 0.25M;
                }
                else if (year == 2 || year == 3) //second & third year
                    return 0.075M;
                else
                    return 0.05M;
            }
        }
        /// <summary>
        /// Returns 0.001 in year 1 and zero afterwards, the same schedule as Varishtha.
        /// </summary>
        public static decimal Plan842(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    return 0.001M;
                }
                return decimal.Zero;
            }
        }
        /// <summary>
        /// Year 1 returns 0.2 when Ppt is 14 or less and 0.25 otherwise. Years 2 and 3, and the
        /// year equal to Ppt, return 0.075; the rest return 0.05. With Ppt 12: year 1 gives 0.2,
        /// years 2, 3 and 12 give 0.075, and years 4 to 11 give 0.05. Year 1 is tested first, so a
        /// Ppt of 1 still takes the first-year rate.
        /// </summary>
        public static decimal Plan847(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    if (policyDetail.Ppt <= 14)
                        return 0.2M;
                    return 0.25M;
                }
                else if (year == 2 || year == 3 || year == policyDetail.Ppt) //second, third & last paying year
                    return 0.075M;
                else
                    return 0.05M;
            }
        }
        /// <summary>
        /// Returns 0.1 in year 1 and 0.06 in every later in-window year.
        /// </summary>
        public static decimal MicroBachat(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                    return 0.1M;
                return 0.06M;
            }
        }
        /// <summary>
        /// Ppt 1 returns 0.02 for every year in the window, not only the first. Other Ppt values go
        /// to Rate1055, which checks the date again against MaxFupPossible. For those values the
        /// date must therefore be on or before both LastPaymentDate and MaxFupPossible.
        /// </summary>
        public static decimal NavJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (policyDetail.Ppt == 1)
                {
                    return 0.02M;
                }
                return Rate1055(policyDetail, calculationOn);
            }
        }
        /// <summary>
        /// The rate depends on whether Premium lies in an inclusive band and on how the year
        /// compares with Ppt.
        /// </summary>
        public static decimal Plan852(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                // Inside the Premium band 40000 to 74999 inclusive: year 1 returns 0.025, years 2
                // and 3 return 0.035, and every later year returns 0.045.
                if (policyDetail.Premium >= 40000 && policyDetail.Premium <= 74999)
                {
                    if (year == 1) //first year
                    {  
                        return 0.025M;
                    }
                    else if (year == 2 || year == 3) //second & third year
                        return 0.035M;
                    else if (year >= 4)
                    {
                        if (year <= (policyDetail.Ppt - 1))
                        {
                            return 0.045M;
                        }
                        return 0.045M;
                    }
                    else
                        return 0.045M;
                }
                else if (year == 1) //first year
                    return 0.04M;
                else if (year == 2 || year == 3) //second & third year
                    return 0.045M;
                else if (year >= 4 && year <= (policyDetail.Ppt - 1))
                {
                    // Outside the Premium band: year 1 returns 0.04, and years 2 up to Ppt - 1
                    // return 0.045. Any year from Ppt on returns 0.07. For example, with Ppt 10,
                    // year 9 gives 0.045 and year 10 gives 0.07.
                    return 0.045M;
                }
                else
                    return 0.07M;
            }
        }
        /// <summary>
        /// Same structure as Plan847, with higher first-year rates. Year 1 returns 0.25 when Ppt is
        /// 14 or less and 0.3 otherwise. Years 2, 3 and the year equal to Ppt return 0.075, and the
        /// rest return 0.05.
        /// </summary>
        public static decimal Plan860(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1) //first year
                {
                    if (policyDetail.Ppt <= 14)
                        return 0.25M;
                    return 0.3M;
                }
                else if (year == 2 || year == 3 || year == policyDetail.Ppt) //second, third & last paying year
                    return 0.075M;
                else
                    return 0.05M;
            }
        }
        /// <summary>
        /// Has no date check of its own. SinglePremium windows by LastPaymentDate and Rate1055 by
        /// MaxFupPossible, so which end date applies depends on Ppt.
        /// </summary>
        public static decimal Plan861(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.Ppt == 1)
            {
                return SinglePremium(policyDetail, calculationOn);
            }
            else
            {
                return Rate1055(policyDetail, calculationOn);
            }
        }

        //For 863
        public static decimal Plan863(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Ppt 1 goes to SinglePremium. Only a Ppt of exactly 10 takes the 0.2 first-year
            // schedule; every other Ppt, above or below, takes the 0.25 schedule.
            if (policyDetail.Ppt == 1)
            {
                return SinglePremium(policyDetail, calculationOn);
            }
            else if (policyDetail.Ppt == 10)
            {
                return DhanRekhaRate2075(policyDetail, calculationOn);
            }
            else
            {
                return DhanRekhaRate2575(policyDetail, calculationOn);
            }
        }
        /// <summary>
        /// Returns 0.2 in year 1 and 0.075 in years 2, 3, 10, 15 and 20. Every other in-window year
        /// returns 0.05. For example, year 10 gives 0.075 and year 11 gives 0.05.
        /// </summary>
        public static decimal DhanRekhaRate2075(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1)
                {
                    return 0.2M;
                }
                else if ((year == 2) || (year == 3) ||
                    (year == 10) || (year == 15) || (year == 20))
                {
                    return 0.075M;
                }
                else
                {
                    return 0.05M;
                }
            }
        }
        /// <summary>
        /// Identical to DhanRekhaRate2075 apart from returning 0.25 in year 1.
        /// </summary>
        public static decimal DhanRekhaRate2575(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc || calculationOn > policyDetail.LastPaymentDate)
            {
                return decimal.Zero;
            }
            else
            {
                int year = policyDetail.YearsCompleted(calculationOn) + 1;
                if (year == 1)
                {
                    return 0.25M;
                }
                else if ((year == 2) || (year == 3) ||
                    (year == 10) || (year == 15) || (year == 20))
                {
                    return 0.075M;
                }
                else
                {
                    return 0.05M;
                }
            }
        }
    }
}
