using System;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Tax rate (service tax, GST from 1 July 2017) on a premium due on dueDate. Full is the whole
    /// rate (pure risk plans); General is a quarter of it in the first policy year and an eighth
    /// after (4.5% / 2.25% under GST); Plan189 (single premium annuity) is a tenth from April 2016
    /// (1.8% under GST). Traditional plans paid no tax on premiums due before April 2012.
    /// </summary>
    public static class ServiceTax
    {
        static readonly DateTime TraditionalFrom = new DateTime(2012, 4, 1);

        static decimal Rate(DateTime dueDate)
        {
            if (dueDate < TraditionalFrom) return 0.103M;
            if (dueDate < new DateTime(2015, 6, 1)) return 0.1236M;
            if (dueDate < new DateTime(2015, 11, 15)) return 0.14M;
            if (dueDate < new DateTime(2016, 6, 1)) return 0.145M;
            if (dueDate < new DateTime(2017, 7, 1)) return 0.15M;
            return 0.18M;
        }

        public static decimal FullServiceTax(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Rate(dueDate);
        }

        public static decimal General(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            if (dueDate < TraditionalFrom) return 0;
            return Rate(dueDate) / (dueDate < policyDetail.Doc.AddYears(1) ? 4 : 8);
        }

        public static decimal Plan189(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            if (dueDate < TraditionalFrom) return 0;
            return Rate(dueDate) / (dueDate < new DateTime(2016, 4, 1) ? 4 : 10);
        }
    }
}
