/*
 * Builds a yearly cash-flow table for a set of policies. PrepareCashFlow walks each policy from
 * Doc to expiry one policy year at a time, publishing progress as it goes. For each year it asks
 * the plan for risk cover, premium, service tax, survival returns and, optionally, surrender and
 * loan values. DocWise then sorts these rows by date and merges them into one-year buckets counted
 * from the earliest row. The _items list is shared by both steps and is rebuilt on every DocWise
 * call.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Docwise/Yearwise Compiled Fields (Entire Policy)
    /// </summary>
    public class CashFlow
    {
        private IMvxMessenger _messenger;
        IList<CashFlowRecord> _items = new List<CashFlowRecord>();
        public CashFlow()
        {
            // Resolved from the MvvmCross container, so Mvx setup must be done before
            // construction.
            _messenger = Mvx.Resolve<IMvxMessenger>();
        }

        /// <summary>
        /// Returns one row per one-year bucket that holds data, with itSlab as a tax rate in
        /// percent. computeCashInHand only sets ShowCashInHand on the rows. With no rows, a single
        /// empty row dated DateTime.MinValue is still returned.
        /// </summary>
        public IList<CashFlowRecord> DocWise(IList<PolicyDetail> policyDetails, decimal itSlab, bool computeSurrenderAndLoan, bool computeCashInHand = true)
        {
            PrepareCashFlow(policyDetails, computeSurrenderAndLoan);
            //Refine
            _items = _items.OrderBy(x => x.Date).ToList();
            List<CashFlowRecord> refinedItems = new List<CashFlowRecord>();
            DateTime start = DateTime.MinValue;
            DateTime yearOnYearEnd = DateTime.MinValue;
            DateTime policyStart = DateTime.MinValue;
            int policyStartAge = 0;
            if (_items.Count > 0)
            {
                start = _items[0].Date;
                yearOnYearEnd = start.AddYears(1);
                policyStart = _items[0].Date;
                policyStartAge = _items[0].Age;
            }
            // Duration is the 1-based policy year, and Age advances with it from the first row's
            // age. For example, a start age of 30 gives age 32 in year 3.
            CashFlowRecord item = new CashFlowRecord
                {
                    Date = start,
                    Age = policyStartAge,
                    Duration = Helper.Age(false, policyStart, start) + 1
                };

            foreach (CashFlowRecord record in _items)
            {
                // The bucket is moved forward as many years as needed, so a row after a gap of more
                // than a year lands in the matching bucket.
                if (record.Date >= yearOnYearEnd)
                {
                    while (record.Date >= yearOnYearEnd)
                    {
                        start = yearOnYearEnd;
                        yearOnYearEnd = start.AddYears(1);
                    }
                    // Years that hold no rows get no row of their own; the finished bucket is
                    // stored and a new one begins.
                    refinedItems.Add(item);
                    item = new CashFlowRecord()
                        {
                            Date = start,
                            Duration = Helper.Age(false, policyStart, start) + 1
                        };
                    item.Age = policyStartAge + item.Duration - 1;
                }

                // Because the rows are sorted, the bucket takes the date of its latest row.
                item.Date = new DateTime(Math.Max(start.Ticks, record.Date.Ticks));
                item.NormalRiskCover += record.NormalRiskCover;
                item.AccidentRiskCover += record.AccidentRiskCover;
                item.NormalPremium += record.NormalPremium;
                item.HealthPremium += record.HealthPremium;
                // Rebates are recomputed from the bucket's running premium totals rather than
                // summed row by row, so the caps in TaxSaved apply to the whole year's premium.
                item.TaxRebate = TaxSaved(item.NormalPremium, ITExemptionType.Sec80C, Assessee.Individual, itSlab);
                item.TaxRebate += TaxSaved(item.HealthPremium, ITExemptionType.Health, Assessee.Individual, itSlab);
                item.ServiceTax += record.ServiceTax;
                // The whole rebate, including its health part, is taken from the normal premium
                // alone.
                item.NetPremium = item.NormalPremium - item.TaxRebate;
                item.Returns += record.Returns;
                // For example, returns of 50000 against premiums of 20000 + 5000 and tax of 1000
                // give 24000. A negative result shows as 0.
                item.CashInHand = Math.Max(0, item.Returns - (item.NormalPremium + item.HealthPremium + item.ServiceTax));
                item.SurrenderAmount += record.SurrenderAmount;
                item.LoanAmount += record.LoanAmount;
                item.ShowCashInHand = computeCashInHand;
            }
            refinedItems.Add(item);
            return refinedItems;
        }

        /// <summary>
        /// Fills _items with one row per policy year for each policy, from dur 0 up to the whole
        /// years between Doc and ExpiryDate. Each policy's Fup is changed during the loop and
        /// restored in finally, even if a plan call throws.
        /// </summary>
        private void PrepareCashFlow(IList<PolicyDetail> policyDetails, bool computeSurrenderAndLoan)
        {
            _items.Clear();

            //To calcualte the progress.
            int maxSteps = 0;
            int counter = 0;
            foreach (PolicyDetail pd in policyDetails)
            {
                // Each policy adds the same count of rows as the loop below, so progress reaches
                // 100 on the final row.
                maxSteps += Helper.Age(false, pd.Doc, pd.ExpiryDate) + 1;
            }

            foreach (PolicyDetail policyDetail in policyDetails)
            {
                int duration = Helper.Age(false, policyDetail.Doc, policyDetail.ExpiryDate);
                DateTime initialFup = policyDetail.Fup;
                DateTime maxFupAsPerStopPremium = policyDetail.MaxFupPossibleAsPerStopPremium;
                try
                {
                    for (int dur = 0; dur <= (duration); dur++)
                    {
                        counter++;
                        int progress = counter * 100 / maxSteps;
                        _messenger.Publish(new CashFlowProgressMessage(this, progress));

                        DateTime forDate = policyDetail.Doc.AddYears(dur);
                        policyDetail.AgeOnDate(forDate);
                        // While Fup is before the stop-premium limit, it is moved to one year past
                        // forDate, capped at that limit, before the year's values are computed.
                        if (policyDetail.Fup < maxFupAsPerStopPremium)
                        {
                            policyDetail.Fup = new DateTime(Math.Min(forDate.AddYears(1).Ticks, maxFupAsPerStopPremium.Ticks));
                        }

                        long normalRiskCover = policyDetail.Plan.RiskCover(policyDetail, forDate);
                        long accidentRiskCover = policyDetail.Plan.AccidentRiskCover(policyDetail, forDate, normalRiskCover);
                        decimal premium = policyDetail.Plan.Premium(policyDetail, forDate, 0);
                        premium = Helper.AnnualPremium(premium, policyDetail.Mode);
                        decimal serviceTax = policyDetail.Plan.ServiceTax(premium, policyDetail, forDate, forDate);

                        long returns = 0;
                        // For IAnnuity and IDhanSanchay plans, every instalment from forDate up to
                        // a year later is summed, stepping by the months of AnnuityMode.
                        if (policyDetail.Plan is IAnnuity || policyDetail.Plan is IDhanSanchay)
                        {
                            DateTime start = forDate;
                            DateTime end = forDate.AddYears(1);
                            while (start < end)
                            {
                                returns += policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, start);
                                start = start.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode));
                            }
                        }
                        else
                        {
                            returns = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, (forDate));
                            // From maturity on, a payout in more than one instalment is multiplied
                            // by Helper.InstallmentInMode for InstallmentMode.
                            if (forDate >= policyDetail.MaturityDate && policyDetail.Installment > 1)
                            {
                                returns = returns * Helper.InstallmentInMode(policyDetail.InstallmentMode);
                            }
                        }

                        byte monthInMode = Helper.MonthsInMode(policyDetail.Mode);
                        // Fup is set one payment-mode period past forDate, capped at the limit, so
                        // the surrender and loan values below use this Fup.
                        policyDetail.Fup = new DateTime(Math.Min(forDate.AddMonths(monthInMode).Ticks, maxFupAsPerStopPremium.Ticks));

                        long surrenderAmount = 0;
                        long loanAmount = 0;
                        if (computeSurrenderAndLoan)
                        {
                            surrenderAmount = policyDetail.Plan.SurrenderValue(policyDetail, forDate);
                            loanAmount = policyDetail.Plan.LoanAmount(policyDetail, forDate);
                        }

                        // The int casts truncate the amounts. Premium goes to NormalPremium or
                        // HealthPremium according to the plan's exemption type, and any other type
                        // counts in neither.
                        CashFlowRecord item = new CashFlowRecord
                        {
                            Date = forDate,
                            Age = policyDetail.AgeOnDate(forDate),
                            NormalRiskCover = normalRiskCover,
                            AccidentRiskCover = accidentRiskCover,
                            NormalPremium = policyDetail.Plan.ITExemptionType == ITExemptionType.Sec80C ? (int)premium : 0,
                            HealthPremium = policyDetail.Plan.ITExemptionType == ITExemptionType.Health ? (int)premium : 0,
                            ServiceTax = (int)serviceTax,
                            Returns = returns,
                            SurrenderAmount = surrenderAmount,
                            LoanAmount = loanAmount,
                            ShowCashInHand = true
                        };
                        _items.Add(item);
                    }
                }
                finally
                {
                    policyDetail.Fup = initialFup;
                }
            }
        }

        /// <summary>
        /// Gives the tax saved on a premium at itSlab percent. Individuals are capped at the 80C or
        /// health limit and get 0 for any other type. Corporates are uncapped, and all other
        /// assessees get 0. For example, a premium of 10000 under the cap at slab 30 gives 3000.
        /// </summary>
        private int TaxSaved(int premium, ITExemptionType exemptionType, Assessee assessee, decimal itSlab)
        {
            int taxableSaving = 0;
            if (assessee == Assessee.Individual)
            {
                if (exemptionType == ITExemptionType.Sec80C)
                {
                    taxableSaving = (int)Math.Round((premium > Constants.MAX_LIMIT_UNDER_80C ? Constants.MAX_LIMIT_UNDER_80C : premium) * (itSlab / 100), 0);
                }
                else if (exemptionType == ITExemptionType.Health)
                {
                    taxableSaving = (int)Math.Round((premium > Constants.MAX_LIMIT_UNDER_HEALTHPLAN ? Constants.MAX_LIMIT_UNDER_HEALTHPLAN : premium) * (itSlab / 100), 0);
                }
            }
            else if (assessee == Assessee.Corporate)
            {
                taxableSaving = (int)Math.Round(premium * (itSlab / 100), 0);
            }
            return taxableSaving;
        }
    }
}
