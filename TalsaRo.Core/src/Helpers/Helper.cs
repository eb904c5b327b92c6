/*
 * Date arithmetic, payment-mode tables, Indian-culture formatting and parsing, a date-span struct,
 * a repeating timer and a loyalty rate lookup. Age, AgeInMonths, Installments, Interest, FutureNAV
 * and NextFup all measure time through DateTimeSpan.CompareDates. CompareDates walks forward from
 * the earlier date, counting whole years, then months, then days. Mode is turned into months per
 * installment and installments per year by two switch tables, which Installments, AnnualPremium
 * and NextFup rely on. LaRateHelper picks a loyalty rate from service rows that match a policy's
 * term and duration, or else spreads policyDetail.LaRate linearly over the eligible years. Timer
 * is the only type that keeps live state, its own cancellation token.
 */
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;
using TalsaRo.Core.Entities;
using System.Collections.Generic;
using static TalsaRo.Core.Helpers.Xirr;
using System.Linq;
using TalsaRo.Core.NavigationEntities;
using System.IO;
using System;
using System.Runtime.Serialization.Json;

namespace TalsaRo.Core.Helpers 
{
    public static class Helper
    {
        /// <summary>If <paramref name="nearBirthday"/> is true and at least 6 months have passed since the last birthday, adds 1</summary>
        public static int Age(bool nearBirthday, DateTime dob, DateTime calculationOn)
        {
            // A birth date after calculationOn yields 0 here. CompareDates swaps its arguments, so
            // without this guard the reversed span would come back as a positive age.
            if (dob > calculationOn) return 0;
            var dt = DateTimeSpan.CompareDates(dob, calculationOn);
            int age = dt.Years;
            // Example: dob 2000-01-15 and calculationOn 2030-08-20 give 30 years 7 months, so the
            // result is 31 with nearBirthday and 30 without.
            if (nearBirthday && dt.Months >= 6)
                age += 1;
            return age;
        }

        public static int AgeInMonths(bool nearBirthday, DateTime dob, DateTime calculationOn)
        {
            // There is no order guard here, so reversed dates give the same positive month count
            // because CompareDates swaps them.
            var dt = DateTimeSpan.CompareDates(dob, calculationOn);
            // Example: a span of 2 years 3 months 20 days gives 27 months, or 28 with
            // nearBirthday.
            int age = dt.Years * 12 + dt.Months;
            if (nearBirthday && dt.Days >= 14)  // 14 or more remaining days round up to the next month
                age += 1;
            return age;
        }

        /// <summary>
        /// Works out years, months and days by subtracting calendar fields, not through
        /// CompareDates, then rounds to the nearest half year. Months 0 to 2 give the whole years,
        /// months 3 to 8 add 0.5 and months 9 to 11 add 1.
        /// </summary>
        public static decimal AgeHalfYear(this DateTime dob, DateTime calculationOn)
        {
            decimal ageHalf;

            // Calculating the Time Difference
            int years = calculationOn.Year - dob.Year;
            int months;

            if (calculationOn.Month >= dob.Month)
                months = calculationOn.Month - dob.Month;
            else
            {
                // Borrows a year when the month of calculationOn is earlier. Example: dob month 10
                // and calculation month 3 give 12 - 10 + 3 = 5 months, with years reduced by one.
                months = 12 - dob.Month + calculationOn.Month;
                years--;
            }

            int days;
            if (calculationOn.Day >= dob.Day)
                days = calculationOn.Day - dob.Day;
            else
            {
                // Borrows a month and counts the days left in the month of dob. Example: dob
                // 1990-05-20 and calculationOn 2024-08-10 give days 31 - 20 + 10 = 21 and months
                // 2, so the result is 34.
                days = DateTime.DaysInMonth(dob.Year, dob.Month) - dob.Day + calculationOn.Day;
                months--;
                if (months < 0)
                {
                    months = 11;
                    years--;
                }
            }

            // Time Difference Calculation Over
            if (months < 3)
                ageHalf = years;
            else if (months == 3)
            {
                // After the borrow step days is never negative, so months == 3 always gives years
                // + 0.5 and months == 9 always gives years + 1.
                if (days >= 0)
                    ageHalf = years + 0.5m;
                else
                    ageHalf = years;
            }
            else if (months > 3 && months < 9)
                ageHalf = years + 0.5m;
            else if (months == 9)
            {
                if (days >= 0)
                    ageHalf = years + 1;
                else
                    ageHalf = years + 0.5M;
            }
            else
                ageHalf = years + 1;

            return ageHalf;
        }

        public static DateTime AddYears(DateTime date, int years)
        {
            //Account for years adding on periods between 28-29 Febuary.
            var newDate = date.AddYears(years);
            // Steps forward while going back the same number of years lands before the start.
            // Example: 2020-02-29 plus 1 year gives 2021-02-28, and going back from that reaches
            // 2020-02-28, so the result moves on to 2021-03-01.
            while (date > newDate.AddYears(-years))
            {
                newDate = newDate.AddDays(1);
            }

            return newDate;
        }

        public static DateTime AddMonths(DateTime date, int months)
        {
            //Account for years adding on periods between 28-29 Febuary.
            var newDate = date;
            // If AddMonths throws, for instance because the result falls outside the DateTime
            // range, the input date is returned unchanged.
            try
            {
                newDate = date.AddMonths(months);
                // Example: 2023-01-31 plus 1 month gives 2023-02-28, and one month back from that
                // is Jan 28, so the date moves forward to 2023-03-01.
                while (date > newDate.AddMonths(-months))
                {
                    newDate = newDate.AddDays(1);
                }
            }
            catch
            {
                date.AddDays(1);
            }

            return newDate;
        }

        public static int Installments(DateTime startDate, DateTime endDate, Mode mode)
        {
            var total = 0;
            // Single always counts one installment, and an end date before the start counts zero.
            if (mode == Mode.Single)
                total = 1;
            else if (startDate <= endDate)
            {
                var timeSpan = DateTimeSpan.CompareDates(startDate, endDate);
                // Whole months divided by the mode's interval, plus one for the first installment.
                // Example: 2020-01-01 to 2022-12-31 quarterly is 35 months, 35 / 3 = 11, giving
                // 12. A mode that MonthsInMode maps to 0 makes this division throw
                // DivideByZeroException.
                total = ((timeSpan.Years * 12) + timeSpan.Months) / MonthsInMode(mode);
                total++;
            }
            return total;
        }

        public static byte MonthsInMode(this Mode mode)
        {
            // Months between installments. Single is treated like yearly, and any unlisted mode
            // returns 0.
            switch (mode)
            {
                case Mode.Single:
                    return 12;

                case Mode.Yly:
                    return 12;

                case Mode.Hly:
                    return 6;

                case Mode.Qly:
                    return 3;

                case Mode.Mly:
                    return 1;

                case Mode.MlyECS:
                    return 1;

                case Mode.SSS:
                    return 1;

                default:
                    return 0;
            }
        }

        public static byte InstallmentInMode(this Mode mode)
        {
            // Installments per year, the counterpart of MonthsInMode. Any unlisted mode counts as
            // one payment a year.
            switch (mode)
            {
                case Mode.Single:
                    return 1;

                case Mode.Yly:
                    return 1;

                case Mode.Hly:
                    return 2;

                case Mode.Qly:
                    return 4;

                case Mode.Mly:
                    return 12;

                case Mode.MlyECS:
                    return 12;

                case Mode.SSS:
                    return 12;

                default:
                    return 1;
            }
        }

        public static int AnnualPremium(this decimal premium, Mode mode)
        {
            // Math.Round without a MidpointRounding argument rounds halves to even. Example:
            // 2500.125 quarterly gives 10000.5, which becomes 10000.
            return (int)(Math.Round(premium * InstallmentInMode(mode)));
        }

        public static DateTime FinancialYearStartDate(this DateTime date)
        {
            //April 1 to March 31
            var year = date.Year;
            // January to March belong to the financial year that began the previous April.
            // Example: 2024-02-10 gives 2023-04-01, and 2024-04-10 gives 2024-04-01.
            if (date.Month >= 1 && date.Month <= 3)
                year--;
            return new DateTime(year, 4, 1);
        }

        public static bool DateParse(string value, out DateTime date)
        {
            // Dates are read with the en-IN format, so an ambiguous numeric date is read day
            // first.
            var dateFormat = new CultureInfo("en-IN").DateTimeFormat;
            try
            {
                date = Convert.ToDateTime(value, dateFormat);
                return true;
            }
            catch
            {
                // Any conversion failure is reported by returning false with date set to
                // DateTime.MinValue, and never by an exception.
                date = default(DateTime);
            }
            return false;
        }

        public static decimal Interest(decimal rate, decimal amount, DateTime from, DateTime to)
        {
            var ts = DateTimeSpan.CompareDates(from, to);
            // Compounds annually for the whole years only and goes through double for the power.
            // The days left in the span are ignored.
            var t = Convert.ToDecimal(Math.Pow(Convert.ToDouble(decimal.One + rate / 100), Convert.ToDouble(ts.Years)));
            var interest = (amount * t);
            // Adds simple interest for the leftover months on the compounded amount, then
            // subtracts the principal, so only interest is returned. Example: 10% on 1000 over 2
            // years 6 months gives 1210, plus 60.5, minus 1000, which is 270.5.
            interest = interest + interest * (rate / 100.0M) * ts.Months / 12 - amount;
            return interest;
        }

        public static string CurrencyFormat(this decimal amount, bool showCurrency = false, bool showDecimal = false)
        {
            // A CultureInfo built by name is writable, so blanking CurrencySymbol below changes
            // only this instance. hi-IN grouping puts separators in lakhs and crores.
            CultureInfo info = new CultureInfo("hi-IN");
            string ans = "";

            if (showCurrency && showDecimal)
                ans = string.Format(info, "{0:C}", amount);
            else if (showCurrency && !showDecimal)
                ans = string.Format(info, "{0:C0}", amount);
            else if (!showCurrency && showDecimal)
            {
                // Clearing the symbol keeps the culture's grouping and decimals without the
                // currency sign. Example: 1234567.8 with both flags false gives "12,34,568".
                info.NumberFormat.CurrencySymbol = "";
                ans = string.Format(info, "{0:C}", amount);
            }
            else
            {
                info.NumberFormat.CurrencySymbol = "";
                ans = string.Format(info, "{0:C0}", amount);
            }
            return ans;
        }

        public static string AnnuityOptionDescripton(this AnnuityOption annuityOption)
        {
            // Maps each annuity option to its display label, and any other value gives "Unknown".
            switch (annuityOption)
            {
                case AnnuityOption.ForLife: return "Annuity For Life";
                case AnnuityOption.For5: return "Guaranteed For 5 Years & Life thereafter";
                case AnnuityOption.For10: return "Guaranteed For 10 Years & Life thereafter";
                case AnnuityOption.For15: return "Guaranteed For 15 Years & Life thereafter";
                case AnnuityOption.For20: return "Guaranteed For 20 Years & Life thereafter";
                case AnnuityOption.Increasing3Percent: return "Increasing 3% annualy";
                case AnnuityOption.ReturnOfPurchasePrice: return "Return of Purchase Price (RPP)";
                case AnnuityOption.ToSpouse100: return "100% To Spouse On Death";
                case AnnuityOption.ToSpouse50: return "50% To Spouse On Death";
                case AnnuityOption.ToSpouseRPP: return "100% to Spouse With RPP";
                default: return "Unknown";
            }
        }

        public static string CancerOptionDescripton(CancerCoverOption cancerOption)
        {
            // Same mapping for the cancer cover options.
            switch (cancerOption)
            {
                case CancerCoverOption.LevelSumInsured: return "Option I - Level Sum Assured";
                case CancerCoverOption.IncreasingSumAssured: return "Option II - Increasing Sum Assured";
                default: return "Unknown";
            }
        }

        public static bool IsEmailValid(string email)
        {
            // The local part is either a quoted string or unquoted characters with no leading,
            // trailing or doubled dot. The domain needs at least two characters before a dot and
            // ends in a letters-only suffix of two or more characters. Case is ignored.
            Regex r = new Regex(@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|" +
                @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)" +
                "@[a-z0-9][\\w\\.-]*[a-z0-9]\\.[a-z][a-z\\.]*[a-z]$", RegexOptions.IgnoreCase);
            return r.IsMatch(email);
        }

        public static decimal FutureNAV(DateTime startDate, decimal nav, decimal annualReturn, DateTime upto)
        {
            // Only completed years count, and an upto before startDate counts as zero years.
            var n = Math.Max(0, Age(false, startDate, upto));
            var multiplyer = Math.Pow(Convert.ToDouble(decimal.One + (annualReturn / 100)), n);

            // Example: NAV 10 at 12% over 3 years 5 months gives 10 × 1.12³ = 14.04928, which
            // rounds to 14.0493.
            return Convert.ToDecimal(Math.Round(Convert.ToDouble(nav) * multiplyer, 4));
        }

        public static IList<CashItem> CashInOutToCashItem(IList<CashInOutRecord> lst)
        {
            var cash = new List<CashItem>();
            foreach (var item in lst)
            {
                // Each record becomes one item, in the same order, with a net amount of Return
                // less Premium. Premium is cast to long first, which drops any fraction.
                cash.Add(new CashItem() { Date = item.Date, Amount = item.Return - (long)item.Premium });
            }
            return cash;
        }

        public static DateTime NextFup(DateTime doc, DateTime calculationOn, Mode mode)
        {
            var nextFup = doc;
            var months = MonthsInMode(mode);
            // Completed months divided by the interval counts the installments already due, and
            // adding one gives the next. Example: doc 2020-01-15 and calculationOn 2024-03-10
            // quarterly give 49 / 3 + 1 = 17, so the result is 2024-04-15. A calculation date that
            // falls exactly on a due date moves on to the following one.
            var installments = AgeInMonths(false, doc, calculationOn) / months + 1;
            nextFup = nextFup.AddMonths(installments * months);
            return nextFup;
        }

        public static string ToTitleCase(string str)
        {
            if (String.IsNullOrWhiteSpace(str))
                return str;
            // Lowercases and trims, collapses whitespace runs to single spaces and makes every
            // comma followed by exactly one space, then splits into words. Example: "  JOHN
            // smith,JR " becomes "john smith, jr".
            string[] str2 = Regex.Replace(str.ToLower().Trim(), @"\s+", " ").Replace(", ", ",").Replace(",", ", ").Split(' ');
            var str3 = "";
            var first = true;
            foreach (var s in str2)
            {
                if (!String.IsNullOrWhiteSpace(s))
                {
                    if (!first)
                        str3 += " ";
                    else
                        first = false;
                    // Upper-cases only the first character of each word. The rest stays lowercase
                    // from the earlier ToLower.
                    str3 += s.Substring(0, 1).ToUpper() + s.Substring(1, s.Length - 1);
                }
            }
            return str3;
        }

        public static Mode LicMode2Mode(string value)
        {
            if (value.ToUpper() == "YLY") return Mode.Yly;
            if (value.ToUpper() == "HLY") return Mode.Hly;
            if (value.ToUpper() == "QLY") return Mode.Qly;
            // "MLY" maps to MlyECS rather than Mly. Any unmatched code falls back to Yly.
            if (value.ToUpper() == "MLY") return Mode.MlyECS;
            if (value.ToUpper() == "SGL") return Mode.Single;
            return Mode.Yly;
        }

        /// <summary>
        /// Uses LINQ Contains with default equality for T.
        /// </summary>
        public static bool In<T>(this T item, params T[] list) => list.Contains(item);

        /// <summary>
        /// Formats with the current culture.
        /// </summary>
        public static string FormatWith(this string format, params object[] args) => string.Format(format, args);

        public static string RemoveTab(string s)
        {
            // Removes every tab character and leaves all other whitespace.
            return s.Replace('\t'.ToString(), "");
        }

    }

    #region From Internet

    //Cancelling the token source stops the timer.
    sealed class Timer : CancellationTokenSource, IDisposable
    {
        /// <summary>
        /// Waits dueTime, then loops until cancelled, starting the callback on the thread pool
        /// without awaiting it every period milliseconds. Callbacks that run longer than period can
        /// overlap.
        /// </summary>
        public Timer(TimerCallback callback, object state, int dueTime, int period)
        {
            var token = Token;
            // If the token is cancelled before dueTime, the delay is cancelled and
            // OnlyOnRanToCompletion keeps the loop from ever starting.
            Task.Delay(dueTime, token)
                .ContinueWith(async (t, s) =>
                {
                    var tuple = (Tuple<TimerCallback, object>)s;
                    while (true)
                    {
                        if (IsCancellationRequested)
                            break;
                        Task.Run(() => tuple.Item1(tuple.Item2)); //fire and forget
                        // This wait is not tied to the token, so a cancellation is noticed only
                        // after the current period ends.
                        await Task.Delay(period);
                    }
                }, Tuple.Create(callback, state),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }
        public void Dispose()
        {
            // Dispose only requests cancellation, which ends the loop at its next check.
            Cancel();
        }
    }

    /// <summary>
    /// An immutable calendar span in years, months and days, plus the time-of-day remainder. It
    /// also carries payment formulas that do not read its fields.
    /// </summary>
    public struct DateTimeSpan
    {
        private readonly int years;
        private readonly int months;
        private readonly int days;
        private readonly int hours;
        private readonly int minutes;
        private readonly int seconds;
        private readonly int milliseconds;

        public DateTimeSpan(int years, int months, int days, int hours, int minutes, int seconds, int milliseconds)
        {
            this.years = years;
            this.months = months;
            this.days = days;
            this.hours = hours;
            this.minutes = minutes;
            this.seconds = seconds;
            this.milliseconds = milliseconds;
        }

        public int Years
        {
            get { return years; }
        }

        public int Months
        {
            get { return months; }
        }

        public int Days
        {
            get { return days; }
        }

        public int Hours
        {
            get { return hours; }
        }

        public int Minutes
        {
            get { return minutes; }
        }

        public int Seconds
        {
            get { return seconds; }
        }

        public int Milliseconds
        {
            get { return milliseconds; }
        }

        enum Phase { Years, Months, Days, Done }

        public static DateTimeSpan CompareDates(DateTime date1, DateTime date2)
        {
            // Swaps the dates so the span is the same whatever order they are passed in.
            if (date2 < date1)
            {
                var sub = date1;
                date1 = date2;
                date2 = sub;
            }

            DateTime current = date1;
            int years = 0;
            int months = 0;
            int days = 0;

            Phase phase = Phase.Years;
            DateTimeSpan span = new DateTimeSpan();

            while (phase != Phase.Done)
            {
                switch (phase)
                {
                    case Phase.Years:
                        // Each test adds years + 1 to the fixed start rather than one year at a
                        // time to a running date, so month-end clamping does not build up. The
                        // month and day phases work the same way from the date reached.
                        if (current.AddYears(years + 1) > date2)
                        {
                            phase = Phase.Months;
                            current = current.AddYears(years);
                        }
                        else
                        {
                            years++;
                        }
                        break;
                    case Phase.Months:
                        if (current.AddMonths(months + 1) > date2)
                        {
                            phase = Phase.Days;
                            current = current.AddMonths(months);
                        }
                        else
                        {
                            months++;
                        }
                        break;
                    case Phase.Days:
                        if (current.AddDays(days + 1) > date2)
                        {

                            current = current.AddDays(days);
                            var timespan = date2 - current;
                            // Hours, minutes, seconds and milliseconds come from the TimeSpan left
                            // after the whole days.
                            span = new DateTimeSpan(years, months, days, timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
                            phase = Phase.Done;
                        }
                        else
                        {
                            days++;
                        }
                        break;
                }
            }

            DateTime p = date1.AddYears(years);
            p = p.AddMonths(months);
            DateTime dateplusdays = p.AddDays(days);

            DateTime pMinus = dateplusdays.AddYears(-years);
            pMinus = pMinus.AddMonths(-months);

            // Checks whether stepping back by the same years, months and days from the reached
            // date lands before date1, which can happen after month-end clamping. If it does, the
            // day count is recomputed directly as the whole days from date1 plus years and months
            // up to date2.
            if (pMinus.AddDays(-days) < date1)
            {
                days--;
                if (days < 0)
                    months--;
                if (months < 0)
                {
                    months = 11;
                    years--;
                }

                DateTime dt = date2;
                p = date1.AddYears(years);
                days = (dt - p.AddMonths(months)).Days;
                var timespan = date2 - current;
                span = new DateTimeSpan(years, months, days, timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
            }

            return span;
        }

        public double IPmt(double rate, int paymentPeriod, int numberOfPayments, double amount)
        {
            // paymentPeriod is 1-based and must lie within the schedule.
            if (paymentPeriod < 1 || paymentPeriod > numberOfPayments)
            {
                throw new ArgumentException("paymentPeriod must be between 1 and numberOfPayments");
            }
            if (rate == 0)
            {
                throw new ArgumentException("This implementation doesn't handle zero interest rate");
            }

            var pmt = Pmt(rate, numberOfPayments, amount);

            // The interest in a payment is the balance after the earlier payments times the rate,
            // with the same negative sign convention. Example: 1000 at 1% in period 1 gives -1000
            // × 0.01 = -10.
            return this.FV(rate, (paymentPeriod - 1), pmt, amount) * rate;
        }

        public double Pmt(double rate, int numberOfPayments, double amount)
        {
            double rateToPower = Math.Pow(rate + 1, numberOfPayments);
            // Level payment per period, negative as an outflow. Example: 1000 over 12 periods at
            // 1% gives about -88.85.
            return (-amount * rateToPower / (rateToPower - 1) * rate);
        }

        /// <summary>
        /// Indicates the future value of a series of payments
        /// </summary>
        /// <param name="rate">Interest rate per period</param>
        /// <param name="numberOfPayments">Number of payment periods</param>
        /// <param name="payment">Payment at each period</param>
        /// <param name="amount">The remaining amount</param>
        public double FV(double rate, int numberOfPayments, double payment, double amount)
        {
            double rateToPower = Math.Pow(rate + 1, numberOfPayments);
            // The division by rate has no guard here, so a zero rate gives an infinite or NaN
            // result in double.
            return (-amount * rateToPower) - payment / rate * (rateToPower - 1);
        }
    }

    public static class LaRateHelper
    {
        public static decimal RateCommon(TalsaRo.Core.Services.ILoyaltyService loyaltyService, PolicyDetail policyDetail, int duration)
        {
            var rate = 0.0M;

            // Materialised once because the rows are filtered twice below.
            var lastPost2014 = loyaltyService.LaRate(policyDetail.Plan.Id).ToList();
            // Looks for a row whose term range covers the policy term and whose year range covers
            // duration, preferring the highest ToYear. When one is found, its Rate is used as is.
            var la = lastPost2014.OrderByDescending(entity => entity.ToYear).Where(entity => policyDetail.Term >= entity.FromTerm && policyDetail.Term <= entity.ToTerm && duration >= entity.FromYear && duration <= entity.ToYear).FirstOrDefault();

            if (la == null)
            {
                la = lastPost2014.OrderByDescending(entity => entity.ToYear).Where(entity => policyDetail.Term >= entity.FromTerm && policyDetail.Term <= entity.ToTerm).FirstOrDefault();

                if (la != null)
                {
                    // A matching-term row whose years start after duration means no loyalty is due
                    // yet.
                    if (la.FromYear > duration)
                        rate = 0.0M;
                    else
                    {
                        if (policyDetail.LaRate > 0)
                        {
                            // If the term is not longer than the years before loyalty applies,
                            // bigTerm is 0 and the rate stays 0.
                            var bigTerm = Math.Max(0, policyDetail.Term - policyDetail.Plan.LaApplicableAfterYears(policyDetail));
                            if (bigTerm > 0)
                                rate = (policyDetail.LaRate / bigTerm) * (duration - policyDetail.Plan.LaApplicableAfterYears(policyDetail));
                        }
                        else
                            rate = policyDetail.LaRate;
                    }
                }
                else
                {
                    if (policyDetail.LaRate > 0)
                    {
                        var bigTerm = Math.Max(0, policyDetail.Term - policyDetail.Plan.LaApplicableAfterYears(policyDetail));
                        if (bigTerm > 0)
                            rate = (policyDetail.LaRate / bigTerm) * (duration - policyDetail.Plan.LaApplicableAfterYears(policyDetail));
                    }
                }
            }
            else
                rate = la.Rate;

            return rate;
        }
    }

    #endregion
}
