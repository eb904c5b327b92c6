/*
 * Looks up a rebate figure for a PolicyDetail from tiers on its Sa, with one static method per
 * plan. Every method has the shape (PolicyDetail, DateTime) returning decimal, so any of them fits
 * the same delegate type. Each method starts from 0 and returns 0 for a null policyDetail.
 * Otherwise it replaces that 0 with a zero or negative value picked from ranges of Sa, and some
 * methods also split on Ppt, Term, Mode or the policy's Doc. Nothing is shared between calls, so
 * the methods can be called in any order, and only JeevanAmrit reads the DateTime argument.
 */
namespace TalsaRo.Core.Helpers
{
    using TalsaRo.Core.Entities;
    using System;

    /// <summary>
    /// A holder of pure lookups: a result depends only on the policyDetail fields read and, in one
    /// method, on calculationOn.
    /// </summary>
    public static class SaRebate
    {
        /// <summary>
        /// Chooses between two tier tables by Doc. Policies starting on or after the cut-off date
        /// in the first test use bounds of 50000 and 100000, and earlier policies use bounds of
        /// 25000 and 50000.
        /// </summary>
        public static decimal Common(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Starting at 0 makes 0 the answer for a null policyDetail and for any Sa below the
            // lowest band, a pattern every method in this class repeats.
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                // The comparison is inclusive, so a Doc exactly at the cut-off uses the newer
                // table. Example: Sa 75000 gives -1 with a later Doc but -2 with an earlier one,
                // because the older table's top tier already starts at 50000.
                if (policyDetail.Doc >= new DateTime(2003, 11, 1))
                {
                    // Sa of 50000 or less matches neither branch and keeps 0, while exactly 100000
                    // still gets -1 because the upper bound is inclusive.
                    if (policyDetail.Sa > 50000 && policyDetail.Sa <= 100000)
                    {
                        saRebate = -1;
                    }
                    else if (policyDetail.Sa > 100000)
                    {
                        saRebate = -2;
                    }
                }
                else
                {
                    // In the older table, Sa of 25000 or less keeps 0.
                    if (policyDetail.Sa > 25000 && policyDetail.Sa <= 49999)
                    {
                        saRebate = -1;
                    }
                    else if (policyDetail.Sa >= 50000)
                    {
                        saRebate = -2;
                    }
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Three ascending tiers start at 300000, and anything below that keeps 0. Example: Sa
        /// 750000 fails the first range and lands in the second, giving -1.5.
        /// </summary>
        public static decimal Anand(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 300000 && policyDetail.Sa <= 499999)
                {
                    saRebate = -1;
                }
                else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                {
                    saRebate = -1.5m;
                }
                else if (policyDetail.Sa >= 1000000)
                {
                    saRebate = -1.75m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// A single threshold: any Sa of 200000 or more gets -1 however large it is. The null test
        /// short-circuits before Sa is read.
        /// </summary>
        public static decimal KomalJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null && policyDetail.Sa >= 200000)
            {
                saRebate = -1;
            }
            return saRebate;
        }

        /// <summary>
        /// Only Sa of 5100000 or more earns -0.5, and every smaller Sa returns 0.
        /// </summary>
        public static decimal JeevanPramukh(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 5100000)
                {
                    saRebate = -0.5m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// The comparison is strict, so Sa of exactly 100000 returns 0 and 100001 returns -2.
        /// </summary>
        public static decimal Anurag(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Sa > 100000)
                {
                    saRebate = -2;
                }
            }

            return saRebate;
        }

        /// <summary>
        /// Two Sa tiers are each split on Ppt. Ppt greater than 1 gets the smaller figure, and Ppt
        /// of 1 or less, including 0 or a negative value, gets the larger one. Example: Sa 300000
        /// gives -7.5 with Ppt 1 and -1.25 with Ppt 10.
        /// </summary>
        public static decimal Tarang(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                {
                    if (policyDetail.Ppt > 1)
                    {
                        saRebate = -1.25m;
                    }
                    else
                    {
                        saRebate = -7.5m;
                    }
                }
                else if (policyDetail.Sa >= 500000)
                {
                    if (policyDetail.Ppt > 1)
                    {
                        saRebate = -2.25m;
                    }
                    else
                    {
                        saRebate = -12.5m;
                    }
                }
            }

            return saRebate;
        }

        /// <summary>
        /// Sa from 100000 up to but not including 200000 gives -5, 200000 and above gives -7.5, and
        /// smaller Sa returns 0.
        /// </summary>
        public static decimal BimaGold(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 100000 && policyDetail.Sa < 200000)
                {
                    saRebate = -5;
                }
                else if (policyDetail.Sa >= 200000)
                {
                    saRebate = -7.5m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Sa from 300000 to 499999 inclusive gives -1.5, 500000 or more gives -2.0, and anything
        /// under 300000 keeps 0.
        /// </summary>
        public static decimal ChildCareer(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 300000 && policyDetail.Sa <= 499999)
                {
                    saRebate = -1.5m;
                }
                else if (policyDetail.Sa >= 500000)
                {
                    saRebate = -2.0m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// The only method here that reads calculationOn. It passes Doc and calculationOn to
        /// Helper.Age, uses the first table when that call returns 0, and otherwise uses a separate
        /// table for Ppt 3, 4 or 5.
        /// </summary>
        public static decimal JeevanAmrit(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;

            if (policyDetail != null)
            {
                // Any other result from Helper.Age sends control to the Ppt tables. The same
                // policy can therefore get different figures for different calculationOn values.
                if (Helper.Age(false, policyDetail.Doc, calculationOn) == 0)
                {
                    // The four Sa bands used in every table of this method are 200000–299999,
                    // 300000–499999, 500000–999999 and 1000000 upward, and Sa under 200000 returns
                    // 0.
                    if (policyDetail.Sa >= 200000 && policyDetail.Sa <= 299999)
                    {
                        saRebate = -7.5m;
                    }
                    else if (policyDetail.Sa >= 300000 && policyDetail.Sa <= 499999)
                    {
                        saRebate = -10.0m;
                    }
                    else if (policyDetail.Sa >= 500000 && policyDetail.Sa <= 999999)
                    {
                        saRebate = -12.5m;
                    }
                    else if (policyDetail.Sa >= 1000000)
                    {
                        saRebate = -15.0m;
                    }
                }
                else
                {
                    // A Ppt other than 3, 4 or 5 matches none of these branches and returns 0. The
                    // figures shrink as Ppt grows: for Sa 400000 they are -5.0 at Ppt 3, -3.3 at
                    // Ppt 4 and -2.5 at Ppt 5.
                    if (policyDetail.Ppt == 3)
                    {
                        // Each Ppt 3 figure is exactly half of the matching first-table figure,
                        // for example -15.0 becomes -7.5.
                        if (policyDetail.Sa >= 200000 && policyDetail.Sa <= 299999)
                        {
                            saRebate = -3.75m;
                        }
                        else if (policyDetail.Sa >= 300000 && policyDetail.Sa <= 499999)
                        {
                            saRebate = -5.0m;
                        }
                        else if (policyDetail.Sa >= 500000 && policyDetail.Sa <= 999999)
                        {
                            saRebate = -6.25m;
                        }
                        else if (policyDetail.Sa >= 1000000)
                        {
                            saRebate = -7.5m;
                        }
                    }
                    else if (policyDetail.Ppt == 4)
                    {
                        if (policyDetail.Sa >= 200000 && policyDetail.Sa <= 299999)
                        {
                            saRebate = -2.5m;
                        }
                        else if (policyDetail.Sa >= 300000 && policyDetail.Sa <= 499999)
                        {
                            saRebate = -3.3m;
                        }
                        else if (policyDetail.Sa >= 500000 && policyDetail.Sa <= 999999)
                        {
                            saRebate = -4.15m;
                        }
                        else if (policyDetail.Sa >= 1000000)
                        {
                            // This value is one third of the first-year top rate, in line with the
                            // other figures in the Ppt 4 table, so any change here should be
                            // checked against the plan table.
                            saRebate = -5.0m;
                        }
                    }
                    else if (policyDetail.Ppt == 5)
                    {
                        // The Ppt 5 table is the smallest of the three, ranging from -1.85 for the
                        // lowest band to -3.75 for the top band.
                        if (policyDetail.Sa >= 200000 && policyDetail.Sa <= 299999)
                        {
                            saRebate = -1.85m;
                        }
                        else if (policyDetail.Sa >= 300000 && policyDetail.Sa <= 499999)
                        {
                            saRebate = -2.5m;
                        }
                        else if (policyDetail.Sa >= 500000 && policyDetail.Sa <= 999999)
                        {
                            saRebate = -3.1m;
                        }
                        else if (policyDetail.Sa >= 1000000)
                        {
                            saRebate = -3.75m;
                        }
                    }
                }
            }

            return saRebate;
        }

        /// <summary>
        /// A rebate needs both Ppt exactly 1 and Sa of at least 10000000, and any other combination
        /// returns 0.
        /// </summary>
        public static decimal AmulyaJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Ppt == 1)
                {
                    if (policyDetail.Sa >= 10000000)
                    {
                        saRebate = -0.5m;
                    }
                }
            }

            return saRebate;
        }

        /// <summary>
        /// Two tiers: -2 for Sa from 100000 up to but not including 500000, and -4 from 500000 up.
        /// </summary>
        public static decimal JeevanBharati1(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 100000 && policyDetail.Sa < 500000)
                {
                    saRebate = -2;
                }
                else if (policyDetail.Sa >= 500000)
                {
                    saRebate = -4;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Ppt exactly 1 gets double the figures of any other Ppt: -4 against -2 in the lower band
        /// and -6 against -3 in the upper. Sa below 200000 returns 0 on both paths.
        /// </summary>
        public static decimal JeevanAnkur(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Ppt == 1)
                {
                    if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        saRebate = -4;
                    }
                    else if (policyDetail.Sa >= 500000)
                    {
                        saRebate = -6;
                    }
                }
                else
                {
                    if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        saRebate = -2;
                    }
                    else if (policyDetail.Sa >= 500000)
                    {
                        saRebate = -3;
                    }
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Three adjoining half-open bands start at 100000. Example: Sa 250000 falls in the second
        /// band and gives -25, and Sa under 100000 gives 0.
        /// </summary>
        public static decimal NewSinglePremiumEndowment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 100000 && policyDetail.Sa < 200000)
                {
                    saRebate = -18;
                }
                else if (policyDetail.Sa >= 200000 && policyDetail.Sa < 300000)
                {
                    saRebate = -25;
                }
                else if (policyDetail.Sa >= 300000)
                {
                    saRebate = -30;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// -2 for Sa from 200000 up to but not including 500000, -3 from 500000 up, and 0 below
        /// 200000.
        /// </summary>
        public static decimal NewEndowment(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                {
                    saRebate = -2;
                }
                else if (policyDetail.Sa >= 500000)
                {
                    saRebate = -3;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// The bands are tested in order. The third condition repeats the 500000 lower bound, but
        /// Sa from 500000 up to 1000000 is already taken by the second branch, so only Sa of
        /// 1000000 or more reaches it and gets -3.
        /// </summary>
        public static decimal NewJeevanAnand(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                {
                    saRebate = -1.5m;
                }
                else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                {
                    saRebate = -2.5m;
                }
                else if (policyDetail.Sa >= 500000)
                {
                    saRebate = -3;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Mode picks the figure. Mode.Single with Sa of 300000 or more gives -5, and any other
        /// Mode with such an Sa gives -2.
        /// </summary>
        public static decimal NewJeevanNidhi(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                // A Single policy under 300000 enters this branch and keeps 0 without ever
                // reaching the else-if below.
                if (policyDetail.Mode == Mode.Single)
                {
                    if (policyDetail.Sa >= 300000)
                    {
                        saRebate = -5;
                    }
                }
                else if (policyDetail.Sa >= 300000)
                {
                    saRebate = -2;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Any Sa of 150000 or more gets -1.5, and the null test guards the Sa read in the same
        /// condition.
        /// </summary>
        public static decimal JeevanRakshak(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null && policyDetail.Sa >= 150000)
            {
                saRebate = -1.5m;
            }
            return saRebate;
        }

        /// <summary>
        /// Sa from 150000 through 195000 inclusive gives -1.5, Sa of 200000 and above gives -2.0,
        /// and Sa under 150000 gives 0.
        /// </summary>
        public static decimal MicroBachat(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 150000 && policyDetail.Sa <= 195000)
                {
                    saRebate = -1.5m;
                }
                else if (policyDetail.Sa >= 200000)
                {
                    saRebate = -2.0m;
                }
            }

            return saRebate;
        }

        /// <summary>
        /// -0.5 for Sa from 500000 up to but not including 1000000, -0.75 from 1000000 up, and 0
        /// below 500000.
        /// </summary>
        public static decimal Plan830(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                {
                    saRebate = -0.5m;
                }
                else if (policyDetail.Sa >= 1000000)
                {
                    saRebate = -0.75m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Three half-open tiers with lower bounds of 500000, 1000000 and 1500000. Example: Sa
        /// 1200000 gives -1.5.
        /// </summary>
        public static decimal Plan836(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                {
                    saRebate = -1.25m;
                }
                else if (policyDetail.Sa >= 1000000 && policyDetail.Sa < 1500000)
                {
                    saRebate = -1.5m;
                }
                else if (policyDetail.Sa >= 1500000)
                {
                    saRebate = -1.75m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Tiers with lower bounds of 300000, 500000 and 1000000 give -1.5, -2.0 and -2.25, and
        /// smaller Sa gives 0.
        /// </summary>
        public static decimal Plan838(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 300000 && policyDetail.Sa < 500000)
                {
                    saRebate = -1.5m;
                }
                else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                {
                    saRebate = -2.0m;
                }
                else if (policyDetail.Sa >= 1000000)
                {
                    saRebate = -2.25m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// -2.5 for Sa from 200000 up to but not including 500000, and -3 for any larger Sa.
        /// </summary>
        public static decimal Plan841(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                {
                    saRebate = -2.5m;
                }
                else if (policyDetail.Sa >= 500000)
                {
                    saRebate = -3;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Sa from 200000 through 299999 gives -1.5, 300000 and up gives -2, and anything under
        /// 200000 gives 0.
        /// </summary>
        public static decimal Plan843(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 200000 && policyDetail.Sa <= 299999)
                {
                    saRebate = -1.5m;
                }
                else if (policyDetail.Sa >= 300000)
                {
                    saRebate = -2;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Example: Sa 2500000 fails the strict upper bound of the second band and falls through to
        /// -2.
        /// </summary>
        public static decimal JeevanUmang(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                {
                    saRebate = -1.25m;
                }
                else if (policyDetail.Sa >= 1000000 && policyDetail.Sa < 2500000)
                {
                    saRebate = -1.75m;
                }
                else if (policyDetail.Sa >= 2500000)
                {
                    saRebate = -2;
                }
            }

            return saRebate;
        }

        /// <summary>
        /// The explicit 0 branch for Sa under 20000000 leaves the starting value unchanged. The
        /// final else catches every Sa of 50000000 or more, giving -0.05.
        /// </summary>
        public static decimal JeevanShiromani(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa < 20000000)
                {
                    saRebate = 0;
                }
                else if (policyDetail.Sa >= 20000000 && policyDetail.Sa < 50000000)
                {
                    saRebate = -0.03m;
                }
                else
                {
                    saRebate = -0.05m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Same shape as the method above with bounds of 2000000 and 5000000: Sa under 2000000
        /// gives 0, the middle band gives -0.3 and the rest gives -0.5.
        /// </summary>
        public static decimal BimaShree(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa < 2000000)
                {
                    saRebate = 0;
                }
                else if (policyDetail.Sa >= 2000000 && policyDetail.Sa < 5000000)
                {
                    saRebate = -0.3m;
                }
                else
                {
                    saRebate = -0.5m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Ppt exactly 1 uses the larger figures (-20, -25, -35) and any other Ppt the smaller ones
        /// (-5, -7, -9). On both paths Sa under 200000 gives 0, and the final else covers Sa of
        /// 1000000 and up.
        /// </summary>
        public static decimal NavJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Ppt == 1)
                {
                    if (policyDetail.Sa < 200000)
                    {
                        saRebate = 0;
                    }
                    else if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        saRebate = -20.0m;
                    }
                    else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                    {
                        saRebate = -25.0m;
                    }
                    else
                    {
                        saRebate = -35;
                    }
                }
                else
                {
                    if (policyDetail.Sa < 200000)
                    {
                        saRebate = 0;
                    }
                    else if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        saRebate = -5;
                    }
                    else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                    {
                        saRebate = -7;
                    }
                    else
                    {
                        saRebate = -9;
                    }
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Lower bounds of 300000, 500000 and 1000000 give -4, -5 and -6, and Sa under 300000
        /// returns 0.
        /// </summary>
        public static decimal BimaJyoti(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 300000 && policyDetail.Sa < 500000)
                {
                    saRebate = -4;
                }
                else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                {
                    saRebate = -5;
                }
                else if (policyDetail.Sa >= 1000000)
                {
                    saRebate = -6;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// The bands have inclusive upper bounds: 1000000–1450000 gives -0.1, 1500000–1950000 gives
        /// -0.2, 2000000 and up gives -0.25, and Sa below 1000000 gives 0.
        /// </summary>
        public static decimal SaralJeevanBima(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Sa >= 1000000 && policyDetail.Sa <= 1450000)
                {
                    saRebate = -0.1m;
                }
                else if (policyDetail.Sa >= 1500000 && policyDetail.Sa <= 1950000)
                {
                    saRebate = -0.2m;
                }
                else if (policyDetail.Sa >= 2000000)
                {
                    saRebate = -0.25m;
                }
            }
            return saRebate;
        }

        /// <summary>
        /// Three nested choices decide the figure: whether Ppt is exactly 1, then the Sa band, then
        /// whether Term lies in 10 through 20 inclusive. Example: Ppt 1, Sa 600000 and Term 25 give
        /// -55, while the same values with Ppt 5 give -11.
        /// </summary>
        public static decimal BachatPlus(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Ppt == 1)
                {
                    if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        // Both ends of the Term window are inclusive, so Term 10 and Term 20 get
                        // the smaller figure, and a Term that is either shorter or longer takes
                        // the larger one.
                        if (policyDetail.Term >= 10 && policyDetail.Term <= 20)
                        {
                            saRebate = -25;
                        }
                        else
                        {
                            saRebate = -35;
                        }
                    }
                    else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                    {
                        if (policyDetail.Term >= 10 && policyDetail.Term <= 20)
                        {
                            saRebate = -45;
                        }
                        else
                        {
                            saRebate = -55;
                        }
                    }
                    else if (policyDetail.Sa >= 1000000)
                    {
                        if (policyDetail.Term >= 10 && policyDetail.Term <= 20)
                        {
                            saRebate = -50;
                        }
                        else
                        {
                            saRebate = -60;
                        }
                    }
                }
                else
                {
                    // Any Ppt other than 1 uses this smaller table, and Sa under 200000 returns 0
                    // on either path.
                    if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        if (policyDetail.Term >= 10 && policyDetail.Term <= 20)
                        {
                            saRebate = -7;
                        }
                        else
                        {
                            saRebate = -9;
                        }
                    }
                    else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
                    {
                        if (policyDetail.Term >= 10 && policyDetail.Term <= 20)
                        {
                            saRebate = -9;
                        }
                        else
                        {
                            saRebate = -11;
                        }
                    }
                    else if (policyDetail.Sa >= 1000000)
                    {
                        if (policyDetail.Term >= 10 && policyDetail.Term <= 20)
                        {
                            saRebate = -11;
                        }
                        else
                        {
                            saRebate = -13;
                        }
                    }
                }
            }
            return saRebate;
        }

        /// <summary>
        /// The 200000–499999 band returns 0 explicitly, the same as Sa under 200000 which matches
        /// no branch, so rebates begin at 500000. Ppt 1 gives -5, -10 and -15, and any other Ppt
        /// gives -1, -2 and -3. Example: Sa 800000 with Ppt 2 gives -2.
        /// </summary>
        public static decimal DhanRekha(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal saRebate = 0;
            if (policyDetail != null)
            {
                if (policyDetail.Ppt == 1)
                {
                    if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        saRebate = 0;
                    }
                    else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 750000)
                    {
                        saRebate = -5;
                    }
                    else if (policyDetail.Sa >= 750000 && policyDetail.Sa < 1000000)
                    {
                        saRebate = -10;
                    }
                    else if (policyDetail.Sa >= 1000000)
                    {
                        saRebate = -15;
                    }
                }
                else
                {
                    if (policyDetail.Sa >= 200000 && policyDetail.Sa < 500000)
                    {
                        saRebate = 0;
                    }
                    else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 750000)
                    {
                        saRebate = -1;
                    }
                    else if (policyDetail.Sa >= 750000 && policyDetail.Sa < 1000000)
                    {
                        saRebate = -2;
                    }
                    else if (policyDetail.Sa >= 1000000)
                    {
                        saRebate = -3;
                    }
                }
            }
            return saRebate;
        }
    }
}
