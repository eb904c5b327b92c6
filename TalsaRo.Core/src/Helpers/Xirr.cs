using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Annual internal rate of return of dated cash flows (payments negative, receipts positive),
    /// found by Newton-Raphson on the sum of amounts discounted by (1 + rate)^(days / 365).
    /// Returns the rate as a fraction (0.06 for 6%), or 0 when there is no answer.
    /// </summary>
    public static class Xirr
    {
        public class CashItem
        {
            public DateTime Date { get; set; }
            public double Amount { get; set; }
        }

        public static double Execute(IEnumerable<CashItem> items)
        {
            var list = items?.ToList() ?? new List<CashItem>();
            if (!list.Any(x => x.Amount > 0) || !list.Any(x => x.Amount < 0)) return 0;
            var start = list.Min(x => x.Date);
            double rate = 0.1;
            for (int i = 0; i < 100; i++)
            {
                double f = 0, df = 0;
                foreach (var c in list)
                {
                    double t = (c.Date - start).TotalDays / 365.0;
                    double v = c.Amount / Math.Pow(1 + rate, t);
                    f += v;
                    df -= t * v / (1 + rate);
                }
                if (df == 0) return 0;
                double next = rate - f / df;
                if (next <= -1) next = (rate - 1) / 2;
                if (double.IsNaN(next) || double.IsInfinity(next)) return 0;
                if (Math.Abs(next - rate) < 1e-9) return next;
                rate = next;
            }
            return 0;
        }
    }
}
