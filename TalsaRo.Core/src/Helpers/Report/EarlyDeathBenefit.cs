/*
 * Builds a year-by-year table of early death cash flows over a set of policies, one scenario per
 * requested interval. DocWise lays out yearly rows from the earliest commencement date to past the
 * latest maturity. For each interval, it asks every policy's plan for its EarlyDeath cash flow at
 * that many years after commencement, adding each record into the row covering its date. Progress
 * goes out through the MvvmCross messenger.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Helpers.Report
{
    public class EarlyDeathBenefit
    {
        private IMvxMessenger _messenger;
        /// <summary>
        /// Row table filled by InitializeItems and added into by DocWise; DocWise clears it on each
        /// call.
        /// </summary>
        private IList<EarlyDeathBenefitRecord> _items = new List<EarlyDeathBenefitRecord>();


        public EarlyDeathBenefit()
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
            int scenario = 1;
            foreach (var interval in intervals)
            {
                docWise++;
                // With one policy this reaches 100 on the last interval; with more policies it
                // stops short.
                int progress = (docWise * 100) / totalCount;
                _messenger.Publish(new CashFlowProgressMessage(this, progress));
                chosenIntervalCount++;

                IList<CashInOutRecord> _earlyDeathBenefit = PrepareEarlyDeathBenefit(policyDetails, interval);
                foreach (CashInOutRecord item in _earlyDeathBenefit)
                {


                    // A record lands in the row dated at or before it and less than a year
                    // earlier; records outside the table are dropped.
                    var existingRecord = _items.Where(x => x.Date <= item.Date && x.Date.AddYears(1) > item.Date).FirstOrDefault();
                    if (existingRecord != null)
                    {
                        // scenario follows the interval's position: the first interval fills
                        // Scenario1, the second Scenario2, the third Scenario3, and records from
                        // further intervals are added nowhere.
                        if (scenario == 1)
                        {
                            existingRecord.Scenario1Premium = existingRecord.Scenario1Premium + (long)item.Premium;
                            existingRecord.Scenario1Return = existingRecord.Scenario1Return + item.Return;
                        }
                        else if (scenario == 2)
                        {
                            existingRecord.Scenario2Premium = existingRecord.Scenario2Premium + (long)item.Premium;
                            existingRecord.Scenario2Return = existingRecord.Scenario2Return + item.Return;
                        }
                        else if (scenario == 3)
                        {
                            existingRecord.Scenario3Premium = existingRecord.Scenario3Premium + (long)item.Premium;
                            existingRecord.Scenario3Return = existingRecord.Scenario3Return + item.Return;
                        }

                    }
                }
                scenario++;
            }

            return _items.OrderBy(x => x.Date).ToList();

        }

        private IList<CashInOutRecord> PrepareEarlyDeathBenefit(IList<PolicyDetail> policyDetails, int year)
        {
            List<CashInOutRecord> _earlyDeathBenefit = new List<CashInOutRecord>();
            int chosenIntervalCount = 0;
            int totalCount = policyDetails.Count;

            foreach (PolicyDetail policyDetail in policyDetails)
            {
              // Policies without a plan contribute nothing.
              if(policyDetail.Plan!=null)
                {

                    var scenarioDate = policyDetail.Doc.AddYears(year);
                    var currentFup = policyDetail.Fup;
                    try
                    {
                        // Fup is set to the due date following the scenario date while EarlyDeath
                        // is enumerated, and restored in finally even if the plan throws.
                        policyDetail.Fup = Helper.NextFup(policyDetail.Doc, scenarioDate, policyDetail.Mode);
                        chosenIntervalCount++;

                        foreach (var item in policyDetail.Plan.EarlyDeath(policyDetail, scenarioDate))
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
            _earlyDeathBenefit = _earlyDeathBenefit.OrderBy(x=>x.Date).ToList();
            return _earlyDeathBenefit;

        }


        private void InitializeItems(IList<PolicyDetail> policyDetails)
        {
            _items.Clear();
            // An empty policy list makes Min throw here.
            var minDate = new DateTime(policyDetails.Min(x => x.Doc.Ticks));
            var maxDate = new DateTime(policyDetails.Max(x => x.MaturityDate.Ticks));

            var years = Helper.Age(false, minDate, maxDate);
            // The extra year puts the last row on or after the latest maturity when the span isn't
            // a whole number of years.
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
