/*
 * Builds a year-by-year table of cancer cover cash flows over a set of policies for two cover
 * stages. DocWise first lays out one row per year from the earliest commencement date to past the
 * latest maturity. For each requested interval, it asks every cancer cover plan for stage 1 and
 * stage 2 cash flows dated that many years after its commencement, adding each record into the row
 * covering its date. Stage 1 sums into the Scenario1 columns and stage 2 into Scenario2,
 * accumulated over all intervals, while progress goes out through the MvvmCross messenger.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Helpers.Report
{
    public class CancerCoverBenefit
    {

        private IMvxMessenger _messenger;
        /// <summary>
        /// Row table filled by InitializeItems and added into by DocWise; the returned list holds
        /// these same row objects.
        /// </summary>
        private IList<EarlyDeathBenefitRecord> _items = new List<EarlyDeathBenefitRecord>();


        public CancerCoverBenefit()
        {
            // The messenger comes from the MvvmCross container, so it must be registered before
            // construction.
            _messenger = Mvx.Resolve<IMvxMessenger>();
        }


        #region DOC Wise
        public IList<EarlyDeathBenefitRecord> DocWise(IList<PolicyDetail> policyDetails, IList<int> intervals)
        {
            _items.Clear();

            int chosenIntervalCount = 0;
            int totalCount = policyDetails.Count * intervals.Count;
            int docWise = 0;

            InitializeItems(policyDetails);
            int stage = 1;
            foreach (var interval in intervals)
            {
                docWise++;
                // Progress is interval number times 100 over policies times intervals: 2 policies
                // and 3 intervals give 16, 33, 50.
                int progress = (docWise * 100) / totalCount;
                _messenger.Publish(new CashFlowProgressMessage(this, progress));
                chosenIntervalCount++;
                for (stage = 1; stage <= 2; stage++)
                {
                    IList<CashInOutRecord> _earlyDeathBenefit = null;
                    if (stage == 1)
                        _earlyDeathBenefit = PrepareBenefit(policyDetails, interval, CancerCoverStage.Stage1);
                    else
                    {
                        _earlyDeathBenefit = PrepareBenefit(policyDetails, interval, CancerCoverStage.Stage2);
                    }
                    foreach (CashInOutRecord item in _earlyDeathBenefit)
                    {


                        // A record lands in the row dated at or before it and less than a year
                        // earlier; records outside the table are dropped. Premium is truncated to
                        // long.
                        var existingRecord = _items.Where(x => x.Date <= item.Date && x.Date.AddYears(1) > item.Date).FirstOrDefault();
                        if (existingRecord != null)
                        {
                            if (stage == 1)
                            {
                                existingRecord.Scenario1Premium = existingRecord.Scenario1Premium + (long)item.Premium;
                                existingRecord.Scenario1Return = existingRecord.Scenario1Return + item.Return;
                            }
                            else if (stage == 2)
                            {
                                existingRecord.Scenario2Premium = existingRecord.Scenario2Premium + (long)item.Premium;
                                existingRecord.Scenario2Return = existingRecord.Scenario2Return + item.Return;
                            }
                            else if (stage == 3)
                            {
                                existingRecord.Scenario3Premium = existingRecord.Scenario3Premium + (long)item.Premium;
                                existingRecord.Scenario3Return = existingRecord.Scenario3Return + item.Return;
                            }

                        }
                    }
                }

            }

            return _items.OrderBy(x => x.Date).ToList();

        }

        private IList<CashInOutRecord> PrepareBenefit(IList<PolicyDetail> policyDetails, int year, CancerCoverStage cancerCoverStage)
        {
            List<CashInOutRecord> _earlyDeathBenefit = new List<CashInOutRecord>();
            int chosenIntervalCount = 0;
            int totalCount = policyDetails.Count;

            foreach (PolicyDetail policyDetail in policyDetails)
            {
                // Only plans implementing ICancerCover contribute.
                if (policyDetail.Plan != null && policyDetail.Plan is ICancerCover)
                {
                    var iCancerCover = (ICancerCover)policyDetail.Plan;
                    var scenarioDate = policyDetail.Doc.AddYears(year);
                    var currentFup = policyDetail.Fup;
                    try
                    {
                        // Fup is set to the due date following the scenario date while the plan's
                        // cash flow is enumerated inside the try, then restored in finally even if
                        // the plan throws.
                        policyDetail.Fup = Helper.NextFup(policyDetail.Doc, scenarioDate, policyDetail.Mode);
                        chosenIntervalCount++;

                        foreach (var item in iCancerCover.CancerCoverCashFlow(policyDetail, cancerCoverStage, scenarioDate))
                        {
                            _earlyDeathBenefit.Add(item);
                        }
                    }
                    finally
                    {
                        policyDetail.Fup = currentFup;
                    }
                }



            }
            _earlyDeathBenefit = _earlyDeathBenefit.OrderBy(x => x.Date).ToList();
            return _earlyDeathBenefit;

        }


        private void InitializeItems(IList<PolicyDetail> policyDetails)
        {
            _items.Clear();
            // An empty policy list makes Min throw here, before DocWise divides by its count.
            var minDate = new DateTime(policyDetails.Min(x => x.Doc.Ticks));
            var maxDate = new DateTime(policyDetails.Max(x => x.MaturityDate.Ticks));

            var years = Helper.Age(false, minDate, maxDate);
            // Bumping years for a span that isn't whole years puts the last row on or after the
            // latest maturity: 10 years 3 months gives years 11, so 12 rows.
            if (minDate.AddYears(years) < maxDate)
                years++;
            for (int year = 0; year <= years; year++)
            {
                // Age on every row comes from the first policy only.
                _items.Add(new EarlyDeathBenefitRecord() { Date = minDate.AddYears(year), Age = policyDetails[0].AgeOnDate(minDate.AddYears(year)) });
            }

            _items = _items.OrderBy(x => x.Date).ToList();

        }

        #endregion
    }
}
