using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.Report
{
    /// <summary>
    /// Builds one row per policy year for all policies together: the covers in force on the row's
    /// date, and the premiums and returns when the holder is permanently disabled in the first
    /// interval's year.
    /// </summary>
    public class PermanentDisabilityBenefit
    {
        public IList<PermanentDisabilityRecord> DocWise(IList<PolicyDetail> policyDetails, IList<int> intervals)
        {
            var minDate = new DateTime(policyDetails.Min(x => x.Doc.Ticks));
            var maxDate = new DateTime(policyDetails.Max(x => x.MaturityDate.Ticks));
            var years = Helper.Age(false, minDate, maxDate);
            if (minDate.AddYears(years) < maxDate)
                years++;
            var items = Enumerable.Range(0, years + 1).Select(year => new PermanentDisabilityRecord
            {
                Date = minDate.AddYears(year),
                Age = policyDetails[0].AgeOnDate(minDate.AddYears(year))
            }).ToList();

            foreach (var policyDetail in policyDetails.Where(x => x.Plan != null))
            {
                foreach (var item in items.Where(x => x.Date >= policyDetail.Doc && x.Date < policyDetail.MaturityDate))
                {
                    var normalRiskCover = policyDetail.Plan.RiskCover(policyDetail, item.Date);
                    item.NormalRiskCover += normalRiskCover;
                    item.AccidentRiskCover += policyDetail.Plan.AccidentRiskCover(policyDetail, item.Date, normalRiskCover);
                }
                var disabilityDate = policyDetail.Doc.AddYears(intervals[0]);
                foreach (var cash in policyDetail.Plan.PermanentDisabilityCashFlow(policyDetail, disabilityDate))
                {
                    var item = items.FirstOrDefault(x => x.Date <= cash.Date && x.Date.AddYears(1) > cash.Date);
                    if (item != null)
                    {
                        item.Premium += (int)cash.Premium;
                        item.Returns += cash.Return;
                    }
                }
            }
            return items;
        }
    }
}
