/*
 * Looks up a fixed factor per 1000 of maturity amount for an installment count and Mode, then
 * scales a maturity amount by it to get a whole-unit installment amount. Factor is an extension on
 * int, so it can be called as count.Factor(mode). InstallmentAmount is built on it, and neither
 * method keeps any state.
 */
using System;

namespace TalsaRo.Core.Helpers
{
    public static class MaturityInstallment
    {
        public static decimal Factor(this int installment, Mode mode)
        {
            // Yly and Hly have factors for counts 1 to 10 and 15, while Qly and Mly have them only
            // for 1, 5, 10 and 15. Any other count returns 0 instead of throwing.
            switch (mode)
            {
                case Mode.Yly:
                    switch (installment)
                    {
                        case 1: return 1000.0m;
                        case 2: return 511.50m;
                        case 3: return 348.79m;
                        case 4: return 267.51m;
                        case 5: return 218.82m;
                        case 6: return 186.41m;
                        case 7: return 163.32m;
                        case 8: return 146.03m;
                        case 9: return 132.63m;
                        case 10: return 121.94m;
                        case 15: return 90.21m;
                        default: return 0m;
                    }
                case Mode.Hly:
                    switch (installment)
                    {
                        case 1: return 1000.00m;
                        case 2: return 258.69m;
                        case 3: return 176.40m;
                        case 4: return 135.30m;
                        case 5: return 110.67m;
                        case 6: return 94.28m;
                        case 7: return 82.60m;
                        case 8: return 73.86m;
                        case 9: return 67.08m;
                        case 10: return 61.67m;
                        case 15: return 45.63m;
                        default: return 0m;
                    }
                case Mode.Qly:
                    switch (installment)
                    {
                        case 1: return 1000.00m;
                        case 5: return 55.65m;
                        case 10: return 31.01m;
                        case 15: return 22.94m;
                        default: return 0m;
                    }
                case Mode.Mly:
                    switch (installment)
                    {
                        case 1: return 1000.00m;
                        case 5: return 18.62m;
                        case 10: return 10.38m;
                        case 15: return 7.68m;
                        default: return 0m;
                    }
            }
            // Reached for a Mode value that none of the cases above handle, which also gives 0.
            return 0m;
        }

        public static decimal InstallmentAmount(decimal maturityAmount, int installment, Mode mode)
        {
            // Divides by 1000 because the factors are per 1000. For example, 100000 with 5 Yly
            // installments gives 100000 × 218.82 / 1000 = 21882. Math.Round on a decimal uses
            // banker's rounding by default, and a 0 factor gives 0.
            return Math.Round((maturityAmount * Factor(installment, mode)) / 1000.0m, 0);
        }
    }
}
