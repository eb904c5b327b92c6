/*
 * Computes accumulated bonus for a policy as per-thousand rates. Each whole year between two dates
 * gets a rate from the bonus table, matched by term, sum assured and that year's start date, or
 * else the supplied rate, plus a yearly step; leftover months can get a pro-rated rate. Revision
 * rates from the same table are summed and added on top. The total is then scaled by the sum
 * assured, or by premium paid, or split at the end of the premium paying term into two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Helpers
{

    /// <summary>
    /// Service responsible for bonus calculations - Both Simple Reversionary and Cash Bonus
    /// </summary>
    public static class BonusCalculationService
    {


        /// <summary>
        /// Primary Method of Bonus calculation
        /// </summary>
        /// <param name="fromDate">The starting date</param>
        /// <param name="toDate">The ending date</param>
        /// <param name="bonusRate">The bonus rate</param>
        /// <param name="stepRate">Bonus rate increase per year</param>
        /// <param name="includeForRemainderMonths">Should we calculate for remainder months apart from interval</param>
        /// <param name="term">Term of policy</param>
        /// <param name="sa">Sum assured of policy</param>
        /// <param name="valuationUpto">After this date the given bonus rate is used instead of the recorded rates.</param>
        /// <param name="bonusRecords">The collection of bonus table</param>
        /// <returns>Bonus amount on the sum assured</returns>
        public static long BonusCalculation(DateTime fromDate , DateTime toDate , decimal bonusRate , decimal stepRate,bool includeForRemainderMonths , int term , long sa , DateTime valuationUpto , IList<Entities.Bonus> bonusRecords)
        {
            // A reversed range gives zero. Equal dates still continue and can pick up revision
            // bonus for that year.
            if (fromDate > toDate)
            {
                return 0;
            }

            var years = Helper.Age(false,fromDate,toDate);
            // months drops by 12 per whole year in the loop, so if it starts as the total month
            // count it ends as the leftover months (29 after 2 years leaves 5).
            var months = Helper.AgeInMonths(false, fromDate, toDate);
            // i lives outside the loop so that afterwards it equals years and dates the remainder
            // at the anniversary after the last whole year.
            var i = 0;
            decimal result = 0;
            for (; i < years; i++)
            {
                var fromDateNow = Helper.AddYears(fromDate,i);
                decimal currentBonus = 0;
                // Years starting after valuationUpto use the supplied rate; earlier years use the
                // table rate for that year's start.
                if (fromDateNow > valuationUpto)
                {
                    currentBonus = bonusRate;
                }
                else
                {
                    currentBonus = BonusRate(term, sa, fromDateNow, bonusRecords);
                }
                // A missing table entry reads as 0 and falls back to the supplied rate.
                if (currentBonus == 0)
                {
                    currentBonus = bonusRate;
                }
                // The step grows by stepRate per elapsed year, and the floor at 0 keeps a negative
                // step from subtracting bonus: rate 40 with step -5 gives 40, 35, 30.
                result = result + Math.Max(0,currentBonus + stepRate* i);
                months = months - 12;
            }
            if (months > 0 &  includeForRemainderMonths)
            {
                var fromDateNow = Helper.AddYears(fromDate, i);
                decimal currentBonus = 0;
                if (fromDateNow > valuationUpto)
                {
                    currentBonus = bonusRate;
                }
                else
                {
                    currentBonus = BonusRate(term, sa, fromDateNow, bonusRecords);
                }
                // Leftover months get rate/12 per month with no step added.
                result = result + currentBonus / 12 * months;
                
            }

            // Revision rates are added once in total, not once per year.
            result += RevisionaryBonus(term, sa, fromDate, toDate.Year, bonusRecords);
            // All rates are per 1000 of sum assured: a total of 100 with sa 100000 gives 10000.
            // Math.Round on decimal rounds halves to even.
            return (long)Math.Round(result/1000 * sa);
        }

        /// <summary>
        /// Walks the years like BonusCalculation, but each year's rate applies to premium paid by
        /// the end of that year instead of the sum assured, and whole years have no valuation
        /// cut-off.
        /// </summary>
        public static long BonusCalculationOnPremiumPaid(DateTime fromDate, DateTime toDate, decimal bonusRate, decimal stepRate, bool includeForRemainderMonths, Entities.PolicyDetail policyDetail, IList<Entities.Bonus> bonusRecords)
        {
            if (fromDate > toDate)
            {
                return 0;
            }

            var years = Helper.Age(false, fromDate, toDate);
            var months = Helper.AgeInMonths(false, fromDate, toDate);
            decimal result = 0;
            for (int i = 0; i <= years - 1; i++)
            {
                var fromDateNow = Helper.AddYears(fromDate, i);
                decimal currentBonus = 0;
                currentBonus = BonusRate(policyDetail.Term, policyDetail.Sa, fromDateNow, bonusRecords);
                if (currentBonus == 0)
                {
                    currentBonus = bonusRate;
                }
                var totalPremiumPaid = policyDetail.TotalPremiumPaid(true, true, Helper.AddYears(fromDate, i + 1));
                // Rate 50 on 20000 paid gives 50 * 20000 / 1000 = 1000.
                result = result + Math.Max(0, currentBonus + stepRate * i) * totalPremiumPaid/1000;
                months = months - 12;
            }
            if (months > 0 & includeForRemainderMonths)
            {
                var fromDateNow = Helper.AddYears(fromDate, years);
                decimal currentBonus = 0;
                // Here the current clock time decides whether the supplied rate replaces the table
                // rate.
                if (fromDateNow > DateTime.Now)
                {
                    currentBonus = bonusRate;
                }
                else
                {
                    currentBonus = BonusRate(policyDetail.Term, policyDetail.Sa, fromDateNow, bonusRecords);
                }
                var totalPremiumPaid = policyDetail.TotalPremiumPaid(true,true, fromDateNow);
                result = result + currentBonus / 12 * months * totalPremiumPaid/1000;

            }

            var revisionaryBonus = RevisionaryBonus(policyDetail.Term, policyDetail.Sa, fromDate, toDate.Year, bonusRecords);
            result += revisionaryBonus / 1000 * policyDetail.TotalPremiumPaid(true,true,toDate);
            // Rounding happens once, at the end.
            return (long)Math.Round(result);
        }


        /// <summary>
        /// Calculated Bonus till limit of premium payment term, then remainder at other Bonus Rate
        /// </summary>
        public static long BonusCalculationUsingDifferentRateAfterPpt(DateTime fromDate, DateTime toDate, decimal bonusRate, decimal stepRate, decimal bonusRateAfterPpt, bool includeForRemainderMonths, int term, int ppt, long sa, DateTime valuationUpto, IList<Entities.Bonus> bonusRecords)
        {
            long result = 0;

            // The span is split only when the premium paying term ends strictly before toDate.
            if (Helper.AddYears(fromDate, ppt) < toDate)
            {
                DateTime dateWhenPptOver = Helper.AddYears(fromDate, ppt);
                // The first part always counts leftover months. Each part is its own
                // BonusCalculation call, so each rounds separately, restarts the step count at 0
                // and adds its own revision bonus.
                result = BonusCalculation(fromDate, dateWhenPptOver, bonusRate, stepRate, true, term, sa, valuationUpto, bonusRecords);
                result += BonusCalculation(dateWhenPptOver, toDate, bonusRateAfterPpt, stepRate, includeForRemainderMonths, term, sa, valuationUpto, bonusRecords);
            }
            else
            {
                result = BonusCalculation(fromDate, toDate, bonusRate, stepRate, includeForRemainderMonths, term, sa, valuationUpto, bonusRecords);
            }

            return result;

        }


        /// <summary>
        /// Returns the rate of the first non-revision record whose term, sum assured and date
        /// ranges all include the inputs, with bounds inclusive; list order decides overlaps, and 0
        /// means no match.
        /// </summary>
        private static decimal BonusRate(int term, long sa, DateTime doc,IList<Entities.Bonus> bonusRecords)
        {
            decimal result = bonusRecords.Where(br => br.FromTerm <= term && br.ToTerm >= term && br.FromSa <= sa && br.ToSa >= sa && br.FromDoc <= doc && br.ToDoc >= doc && br.Revision == false).Select(x=>x.Rate).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Sums revision rates for matching records whose valuation year lies between the start
        /// year and uptoYear inclusive; 0 when none match.
        /// </summary>
        private static decimal RevisionaryBonus(int term, long sa, DateTime doc, int uptoYear, IList<Entities.Bonus> bonusRecords)
        {
            return bonusRecords.Where(br => br.FromTerm <= term && br.ToTerm >= term && br.FromSa <= sa && br.ToSa >= sa && br.FromDoc <= doc && br.ToDoc >= doc && br.ValuationYear.Year >= doc.Year && br.ValuationYear.Year <= uptoYear  && br.Revision == true).Select(x => x.Rate).Sum();
        }



    }
}
