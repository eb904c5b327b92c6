/*
 * Works out the tax due on late fees by charging a rate on each overdue installment's own late fee
 * and summing them. Both Amount overloads pass the same fields straight through, with no
 * grace-period check or null check of their own.
 */
using TalsaRo.Core.Entities;
using System;
using System.Linq;

namespace TalsaRo.Core.Helpers
{
    public static class LateFeeServiceTax
    {
        public static decimal Amount(PolicyDetail policyDetail, DateTime calculationOn, int installment)
        {
            return LateFeeServiceTaxCalculation(policyDetail.PlanNo, policyDetail.Doc,
                        policyDetail.Fup, policyDetail.Mode, policyDetail.Premium, calculationOn, installment);
        }

        public static decimal Amount(MiniPolicy policyDetail, DateTime calculationOn, int installment)
        {
            return LateFeeServiceTaxCalculation(policyDetail.PlanNo, policyDetail.Doc,
                        policyDetail.Fup, policyDetail.Mode, policyDetail.Premium, calculationOn, installment);
        }

        /// <summary>
        /// Walks the first `installment` due dates from fup; each one already passed gets its own
        /// late fee from LateFee.LateFeeCalculation with a count of 1, so later installments are
        /// excluded from it.
        /// </summary>
        private static decimal LateFeeServiceTaxCalculation(string planNo, DateTime doc, DateTime fup, Mode mode, decimal premium, DateTime calculationOn, int installment)
        {
            decimal serviceTax = 0;
            decimal lateFee = 0;

            DateTime fupMonth = fup;
            for (int i = 0; i <= installment - 1; i++)
            {
                fupMonth = Helper.AddMonths(fup, i * Helper.MonthsInMode(mode));
                // Only due dates strictly before calculationOn are taxed; LateFeeCalculation then
                // returns 0 for any still in grace.
                if (fupMonth < calculationOn)
                {
                    lateFee = LateFee.LateFeeCalculation(planNo, fupMonth, mode, premium, calculationOn, 1);
                    if (lateFee > 0)
                    {
                        serviceTax += lateFee * LateFeeServiceTaxRate(planNo, doc, fupMonth);
                    }
                }
            }
            // Math.Round on a decimal uses banker's rounding, so a total of 12.5 becomes 12.
            return Math.Round(serviceTax);
        }

        /// <summary>
        /// Whichever plan list planNo falls in, and for plans in none of them, the rate returned is
        /// 0.18.
        /// </summary>
        private static decimal LateFeeServiceTaxRate(string planNo, DateTime Doc, DateTime fup)
        {
            decimal rate = 0;

            string[] oldRates = { "140", "172", "173", "180", "181", "187", "188", "191", "193", "194", "197", "801", "802", "803", "804", "811", "901", "902" };
            string[] newRates = { "111", "153", "164", "177", "190", "43", "822", "823", "835" };
            string[] negativeRates = { "903", "904" };
            if (oldRates.Contains(planNo))
            {
                rate = 0.18M;
            }
            else if (negativeRates.Contains(planNo))
            {
                rate = 0.18M;
            }
            else if (newRates.Contains(planNo))
            {
                rate = 0.18M;
            }
            else
            {
                rate = 0.18M;
            }

            return rate;
        }
    }
}
