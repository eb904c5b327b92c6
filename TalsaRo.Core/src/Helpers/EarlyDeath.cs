/*
 * Builds a dated cash-in/out list for a policy on the assumption that the insured dies on
 * calculationOn. General takes the policy's own cash flow and adds the death cover on that date.
 * It then drops everything after the death. Annuity may first move the date of death forward, then
 * defers to General. JeevanLakshya and JeevanAnkur keep the maturity-side records and add a yearly
 * payout of a tenth of Sa on each anniversary left after the death. Every method returns an empty
 * list when the policy or its plan is missing.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Helpers
{
    public static class EarlyDeath
    {
        /// <summary>
        /// Returns the records dated on or before calculationOn, sorted by date, with the death
        /// claim added on calculationOn itself.
        /// </summary>
        public static IList<CashInOutRecord> General(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null)
            {
                var list = policyDetail.CashFlow();
                // The copy receives the adjusted Fup, so risk cover is worked out as if premiums
                // stopped at death while policyDetail keeps its own Fup.
                var pd = policyDetail.Copy(false);
                var fup = Helper.NextFup(policyDetail.Doc, calculationOn, policyDetail.Mode);
                // The next due date after death is used only when it is not later than the
                // premiums actually paid (Fup) or the last date premiums can run (MaxFupPossible);
                // otherwise the copy keeps the existing Fup.
                if (fup <= policyDetail.Fup && fup <= policyDetail.MaxFupPossible) { pd.Fup = fup; }
                var ros = pd.Plan.RiskCover(pd, calculationOn);
                if (ros > 0)
                {
                    // A claim falling on a date that already has a record is added to that
                    // record's Return, so each date keeps a single entry.
                    var rec = list.Where(x => x.Date == calculationOn).FirstOrDefault();
                    if (rec == null) { list.Add(new CashInOutRecord { Date = calculationOn, Return = ros }); }
                    else { rec.Return += ros; }
                }

                list = list.Where(x => x.Date <= calculationOn).OrderBy(x => x.Date).ToList();
                return list;
            }
            return new List<CashInOutRecord>();
        }

        public static IList<CashInOutRecord> Annuity(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && policyDetail.Plan is IAnnuity)
            {
                policyDetail.CashFlow();
                // After maturity, the date of death is pushed to the guaranteed-annuity end date
                // if that is later, so General still keeps the guaranteed payouts up to then.
                if (calculationOn > policyDetail.MaturityDate) { calculationOn = new DateTime(Math.Max(calculationOn.Ticks, ((LicAnnuityPlan)policyDetail.Plan).GuaranteedAnnuityUpto(policyDetail).Ticks)); }
                return General(policyDetail, calculationOn);
            }
            return new List<CashInOutRecord>();
        }

        public static IList<CashInOutRecord> JeevanLakshya(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A date of death before Doc yields an empty list.
            if (policyDetail != null && policyDetail.Plan != null && calculationOn >= policyDetail.Doc)
            {
                var list = policyDetail.CashFlow();
                // Records between the death and maturity are dropped, but those on or after
                // MaturityDate are kept.
                list = list.Where(x => x.Date <= calculationOn || x.Date >= policyDetail.MaturityDate).ToList();
                var pd = policyDetail.Copy(false);
                var fup = Helper.NextFup(policyDetail.Doc, calculationOn, policyDetail.Mode);
                if (fup <= policyDetail.Fup && fup <= policyDetail.MaxFupPossible) { pd.Fup = fup; }
                var ros = pd.Plan.RiskCover(pd, calculationOn);
                if (ros > 0)
                {
                    var rec = list.Where(x => x.Date == calculationOn).FirstOrDefault();
                    if (rec == null) { list.Add(new CashInOutRecord { Date = calculationOn, Return = ros }); }
                    else { rec.Return += ros; }
                }

                // Finds the first anniversary on or after calculationOn. For example, with Doc 1
                // Mar 2010 and a death on 10 Jun 2015, if YearsCompleted gives 5, then 1 Mar 2015
                // is before the death, so payouts start on 1 Mar 2016.
                var years = policyDetail.YearsCompleted(calculationOn);
                var anniversaryDate = policyDetail.Doc.AddYears(years);
                if (anniversaryDate < calculationOn) { anniversaryDate = anniversaryDate.AddYears(1); }
                // Uses <=, so an anniversary falling on MaturityDate also gets Sa / 10, merged
                // into any record already there. With Sa 500000, that is 50000 per anniversary.
                while (anniversaryDate <= policyDetail.MaturityDate)
                {
                    var rec = list.Where(x => x.Date == anniversaryDate).FirstOrDefault();
                    if (rec == null) { list.Add(new CashInOutRecord { Date = anniversaryDate, Return = policyDetail.Sa / 10 }); }
                    else { rec.Return += policyDetail.Sa / 10; }
                    anniversaryDate = anniversaryDate.AddYears(1);
                }

                return list.OrderBy(x => x.Date).ToList();
            }
            return new List<CashInOutRecord>();
        }

        public static IList<CashInOutRecord> JeevanAnkur(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && calculationOn >= policyDetail.Doc)
            {
                var list = policyDetail.CashFlow();
                list = list.Where(x => x.Date <= calculationOn || x.Date >= policyDetail.MaturityDate).ToList();
                var pd = policyDetail.Copy(false);
                var fup = Helper.NextFup(policyDetail.Doc, calculationOn, policyDetail.Mode);
                if (fup <= policyDetail.Fup && fup <= policyDetail.MaxFupPossible) { pd.Fup = fup; }
                var ros = pd.Plan.RiskCover(pd, calculationOn);
                if (ros > 0)
                {
                    var rec = list.Where(x => x.Date == calculationOn).FirstOrDefault();
                    if (rec == null) { list.Add(new CashInOutRecord { Date = calculationOn, Return = ros }); }
                    else { rec.Return += ros; }
                }

                var years = policyDetail.YearsCompleted(calculationOn);
                var anniversaryDate = policyDetail.Doc.AddYears(years);
                if (anniversaryDate < calculationOn) { anniversaryDate = anniversaryDate.AddYears(1); }
                // Unlike JeevanLakshya, this loop uses <, so no Sa / 10 is added on MaturityDate
                // itself.
                while (anniversaryDate < policyDetail.MaturityDate)
                {
                    var rec = list.Where(x => x.Date == anniversaryDate).FirstOrDefault();
                    if (rec == null) { list.Add(new CashInOutRecord { Date = anniversaryDate, Return = policyDetail.Sa / 10 }); }
                    else { rec.Return += policyDetail.Sa / 10; }
                    anniversaryDate = anniversaryDate.AddYears(1);
                }

                return list.OrderBy(x => x.Date).ToList();
            }
            return new List<CashInOutRecord>();
        }
    }
}
