/*
 * Looks up a fixed factor for a policy from the month count that Helper.AgeInMonths gives between
 * the calculation date and MaturityDate. It returns zero on or after maturity. The calculation
 * date picks one of two hard-coded tables, and any month count outside 0 to 12 yields 100.
 */
using System;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Helpers
{
    public static class DiscountedFactor
    {
        public static decimal Rate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The maturity day itself already yields zero, not a table value.
            if (calculationOn >= policyDetail.MaturityDate)
            {
                return decimal.Zero;
            }
            else
            {
                int monthsCompleted = Helper.AgeInMonths(true, calculationOn, policyDetail.MaturityDate);
                // Calculation dates on or before the cutoff written here use the first table;
                // later dates use the second.
                if (calculationOn <= new DateTime(2005, 8, 23))
                {
                    switch (monthsCompleted)
                    {
                        case 0:
                            return 99.174M;
                        case 1:
                            return 99.171M;
                        case 2:
                            return 98.350M;
                        case 3:
                            return 97.535M;
                        case 4:
                            return 96.727M;
                        case 5:
                            return 95.925M;
                        case 6:
                            return 95.130M;
                        case 7:
                            return 94.342M;
                        case 8:
                            return 93.560M;
                        case 9:
                            return 92.785M;
                        case 10:
                            return 92.016M;
                        case 11:
                            return 91.254M;
                        case 12:
                            return 91.254M;
                        default:
                            return 100M;
                    }
                }
                else
                {
                    // For example, 3 months after the cutoff gives 97.869. Months 0 and 1 share a
                    // value, as do months 11 and 12.
                    switch (monthsCompleted)
                    {
                        case 0:
                            return 99.284M;
                        case 1:
                            return 99.284M;
                        case 2:
                            return 98.574M;
                        case 3:
                            return 97.869M;
                        case 4:
                            return 97.168M;
                        case 5:
                            return 96.473M;
                        case 6:
                            return 95.783M;
                        case 7:
                            return 95.097M;
                        case 8:
                            return 94.417M;
                        case 9:
                            return 93.741M;
                        case 10:
                            return 93.070M;
                        case 11:
                            return 92.404M;
                        case 12:
                            return 92.404M;
                        default:
                            // Any month count above 12, or a negative one, falls through to 100.
                            return 100M;
                    }
                }
            }
        }
    }
}
