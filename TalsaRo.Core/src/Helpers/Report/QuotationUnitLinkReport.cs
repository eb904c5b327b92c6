/*
 * Projects each unit-linked policy month by month and rolls the results up into yearly summary and
 * expense rows for a quotation report. Run is the only entry point. It first counts the months
 * across all unit-link policies so it can publish progress. It then simulates each policy,
 * tracking a running unit balance through premiums, top-ups, charges and withdrawals. Each
 * policy's monthly records are folded into per-year records by the two conversion methods and
 * appended to the shared lists exposed by Summary and Expenses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Helpers.Report
{
    public class QuotationUnitLinkReport
    {
        /// <summary>
        /// Receives progress messages as each projected month is processed.
        /// </summary>
        private IMvxMessenger _messenger;

        /// <summary>
        /// Yearly summary rows for every processed policy, appended policy by policy in input
        /// order.
        /// </summary>
        private IList<UnitLinkSummaryRecord> _summary = new List<UnitLinkSummaryRecord>();
        private IList<UnitLinkExpenseRecord> _expenses = new List<UnitLinkExpenseRecord>();

        /// <summary>
        /// The messenger comes from the MvvmCross IoC container, so it must be registered before
        /// this report is constructed.
        /// </summary>
        public QuotationUnitLinkReport()
        {
            _messenger = Mvx.Resolve<IMvxMessenger>();
        }

        /// <summary>
        /// Clears both result lists first, so Summary and Expenses only ever hold the output of the
        /// latest run.
        /// </summary>
        public void Run(IList<PolicyDetail> policyDetails)
        {
            int totalMonths = 0;
            int monthCounter = 0;
            _summary.Clear();
            _expenses.Clear();

            // list of months
            foreach (var policyDetail in policyDetails)
            {
                // Plans that are not unit-linked add no months and produce no rows.
                if (policyDetail.Plan is IUnitLink)
                {
                    totalMonths += Helpers.Helper.AgeInMonths(false, policyDetail.Doc, policyDetail.MaturityDate);
                }
            }

            // run policies
            foreach (var policyDetail in policyDetails)
            {
                if (policyDetail.Plan is IUnitLink)
                {
                    // The unit-link view supplies the charge calculations. The plan itself
                    // supplies premium, age, top-up and surrender values.
                    var iUnitLink = (IUnitLink)policyDetail.Plan;
                    // For example, with two policies of 12 and 24 months, totalMonths is 36. The
                    // first month publishes 1 * 100 / 36 = 2 under integer division.
                    int nrOfMonths = Helpers.Helper.AgeInMonths(false, policyDetail.Doc, policyDetail.MaturityDate);
                    
                    // run 1 policy 
                    DateTime fup1 = policyDetail.Doc;
                    // fup2 keeps the policy's own Fup so the finally block can restore it. The
                    // loop temporarily moves Fup as premiums fall due so that plan calls see the
                    // projected value.
                    DateTime fup2 = policyDetail.Fup;
                    policyDetail.Fup = policyDetail.NextFup(policyDetail.Doc);
                    try
                    {
                        // topupAmount is reused as the fund value in currency; units is the
                        // running unit balance of this policy.
                        decimal topupAmount = 0;
                        decimal units = 0;

                        // Monthly records are kept per policy and only their yearly roll-ups reach
                        // the shared lists.
                        List<UnitLinkSummaryRecord> summaryRecords = new List<UnitLinkSummaryRecord>();
                        List<UnitLinkExpenseRecord> expenseRecords = new List<UnitLinkExpenseRecord>();
                        // The bound is inclusive, so nrOfMonths + 1 monthly records are produced,
                        // the last at Doc plus nrOfMonths months.
                        for (int i = 0; i <= nrOfMonths; i++)
                        {
                            monthCounter++;
                            int value = monthCounter * 100 / totalMonths;

                            _messenger.Publish(new CashFlowProgressMessage(this, value));

                            UnitLinkSummaryRecord summaryRecord = new UnitLinkSummaryRecord();
                            summaryRecord.PlanName = policyDetail.Id.ToString();
                            
                            UnitLinkExpenseRecord expenseRecord = new UnitLinkExpenseRecord();
                            expenseRecord.PlanName = policyDetail.Id.ToString();

                            summaryRecord.Date = policyDetail.Doc.AddMonths(i);
                            summaryRecord.Nav = Helpers.Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, summaryRecord.Date);

                            expenseRecord.Date = summaryRecord.Date;
                            expenseRecord.Age = policyDetail.Plan.Age(policyDetail, summaryRecord.Date);

                            // A premium is charged only in the month whose date equals fup1, the
                            // next due date. fup1 starts at Doc and is advanced with NextFup after
                            // each payment.
                            if (summaryRecord.Date == fup1)
                            {
                                summaryRecord.Premium = policyDetail.Plan.PremiumWithServiceTax(policyDetail, summaryRecord.Date, summaryRecord.Date, 0);
                                expenseRecord.Premium = summaryRecord.Premium;

                                fup1 = policyDetail.NextFup(summaryRecord.Date);
                                if (summaryRecord.Premium > 0)
                                {
                                    expenseRecord.AllocationCharge = iUnitLink.AllocationCharge(policyDetail, summaryRecord.Date, true);
                                    summaryRecord.AllocationAmount = summaryRecord.Premium - expenseRecord.AllocationCharge;
                                    expenseRecord.NetAllocation = summaryRecord.AllocationAmount;
                                }
                                
                                // DateTime.MinValue in the saved Fup means the policy had none, so
                                // the next due date is used directly. Otherwise the earlier of the
                                // two dates is kept.
                                if (fup2 == DateTime.MinValue)
                                {
                                    policyDetail.Fup = fup1;
                                }
                                else
                                {
                                    policyDetail.Fup = new DateTime(Math.Min(fup1.Ticks, fup2.Ticks));
                                }

                                // Premium net of allocation charge buys units at this month's NAV,
                                // and these units are added to the running balance.
                                summaryRecord.AllocationUnits = summaryRecord.AllocationAmount / summaryRecord.Nav;
                                units += summaryRecord.AllocationUnits;
                            }

                            // Add topups
                            long ga = policyDetail.Plan.GaAmount(policyDetail, summaryRecord.Date, true);
                            // A positive GaAmount for the month is treated as a top-up. Its net
                            // amount is added to this month's allocation and its units are bought
                            // at the current NAV.
                            if (ga > 0)
                            {
                                decimal AllocationAmount = 0.0m;
                                decimal charge = AllocationAmount / policyDetail.Premium;

                                AllocationAmount = ga * charge;
                                expenseRecord.AllocationCharge += AllocationAmount;
                                summaryRecord.AllocationAmount += ga - AllocationAmount;
                                expenseRecord.NetAllocation = summaryRecord.AllocationAmount;

                                summaryRecord.Topup += ga;
                                summaryRecord.AllocationUnits = summaryRecord.AllocationAmount / summaryRecord.Nav;
                                units += (ga - AllocationAmount) / summaryRecord.Nav;
                            }
                            
                            // Values the unit balance at this month's NAV, rounded to whole units
                            // of currency, before any deductions.
                            topupAmount = Math.Round(units * summaryRecord.Nav, 0);
                            
                            // Deductions
                            if (summaryRecord.Date < policyDetail.MaturityDate)
                            {
                                expenseRecord.DabCharge = iUnitLink.RiderCharge(policyDetail, summaryRecord.Date, false);
                                expenseRecord.Fmc = iUnitLink.Fmc(policyDetail, summaryRecord.Date, topupAmount, false);
                                expenseRecord.AdminCharge = iUnitLink.AdminCharge(policyDetail, summaryRecord.Date, false);

                                decimal riderChargeST = iUnitLink.RiderCharge(policyDetail, summaryRecord.Date, true);
                                decimal fmcST = iUnitLink.Fmc(policyDetail, summaryRecord.Date, topupAmount, true);
                                decimal adminChargeST = iUnitLink.AdminCharge(policyDetail, summaryRecord.Date, true);
                                // The mortality charge is based on the fund value after the
                                // tax-inclusive rider, fund management and admin charges have been
                                // taken off.
                                topupAmount = Math.Round(topupAmount - riderChargeST - fmcST - adminChargeST, 0);

                                expenseRecord.LifeCharge = iUnitLink.MortalityCharge(policyDetail, expenseRecord.Date, topupAmount, false);
                                decimal totalInRM = expenseRecord.LifeCharge + expenseRecord.DabCharge + expenseRecord.Fmc + expenseRecord.AdminCharge;
                                // Service tax is the tax-inclusive total minus the plain total.
                                // For example, inclusive charges of 118 against plain charges of
                                // 100 give 18.
                                decimal totalServiceTax = iUnitLink.MortalityCharge(policyDetail, expenseRecord.Date, topupAmount, true) + riderChargeST + fmcST + adminChargeST - totalInRM;
                                expenseRecord.ServiceTax = totalServiceTax;
                                expenseRecord.TotalCharge = totalInRM + totalServiceTax;
                            }

                            expenseRecords.Add(expenseRecord);

                            // The month's total charge is converted to units at this month's NAV
                            // and removed from the balance below.
                            summaryRecord.DeductionAmount = expenseRecord.TotalCharge;
                            summaryRecord.DeductionUnits = summaryRecord.DeductionAmount / summaryRecord.Nav;
                            
                            // Withdrawal
                            long withdrawal = policyDetail.TopupWithdrawals.Where(x =>
                                                                      x.Date >= summaryRecord.Date &&
                                                                      x.Date < summaryRecord.Date.AddMonths(1)).Sum(x => x.CashOut);
                            if (withdrawal > 0)
                            {
                                summaryRecord.Withdrawal = withdrawal;
                                units -= withdrawal / summaryRecord.Nav;
                            }

                            units -= summaryRecord.DeductionUnits;

                            // NAV FOR NEXT MONTH to calculate surrender value
                            var nav4NextMonth = Helpers.Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, summaryRecord.Date.AddMonths(1));
                            summaryRecord.BalanceUnits = units;
                            summaryRecord.BalanceAmount = summaryRecord.BalanceUnits * nav4NextMonth;
                            summaryRecord.SurrenderAmount = policyDetail.Plan.SurrenderValue(policyDetail, summaryRecord.Date.AddMonths(1));

                            summaryRecords.Add(summaryRecord);
                        }

                        // Yearly
                        foreach (var item in Convert2Yearly(summaryRecords))
                        {
                            _summary.Add(item);
                        }
                        foreach (var item in ConvertExpenses2Yearly(expenseRecords))
                        {
                            _expenses.Add(item);
                        }
                    }
                    finally
                    {
                        // Restores the original Fup even if the projection throws, so the policy
                        // object leaves Run unchanged in that field.
                        policyDetail.Fup = fup2;
                    }
                }
            }
        }



        /// <summary>
        /// Buckets monthly records into yearly periods starting at the earliest date. Min throws on
        /// an empty list, so at least one record is required.
        /// </summary>
        private IList<UnitLinkSummaryRecord> Convert2Yearly(IList<UnitLinkSummaryRecord> items)
        {
            List<UnitLinkSummaryRecord> records = new List<UnitLinkSummaryRecord>();
            DateTime min = items.Min(X => X.Date);
            DateTime max = items.Max(x => x.Date);
            // Creates years + 1 buckets dated min, min + 1 year, and so on.
            int years = Helpers.Helper.Age(false, min, max);
            for (int i = 0; i <= years; i++)
            {
                records.Add(new UnitLinkSummaryRecord
                {
                    Date = min.AddYears(i),
                }) ;
            }

            foreach (var item in items)
            {
                // Each bucket covers one year from its date, inclusive at the start and exclusive
                // at the end. For instance, a record 14 months after min lands in the bucket dated
                // min plus one year. Records beyond the last bucket are dropped.
                var record = records.Where(x => x.Date <= item.Date && x.Date.AddYears(1) > item.Date).FirstOrDefault();
                if (record != null)
                {
                    record.PlanName = item.PlanName;
                    record.Nav = item.Nav;
                    // Flow amounts are summed over the year.
                    record.Premium += item.Premium;
                    record.AllocationAmount += item.AllocationAmount;
                    record.AllocationUnits += item.AllocationUnits;
                    record.DeductionAmount += item.DeductionAmount;
                    record.DeductionUnits += item.DeductionUnits;
                    record.Withdrawal += item.Withdrawal;

                    // Balance and NAV are stock values, so the last monthly record in the year
                    // wins. The input must therefore be in date order.
                    record.BalanceAmount = item.BalanceAmount;
                    record.BalanceUnits = item.BalanceUnits;
                }
            }
            
            return records;
        }
        /// <summary>
        /// Same yearly bucketing as Convert2Yearly, applied to expense records. Every charge field
        /// is summed, and Age takes the last month's value.
        /// </summary>
        private IList<UnitLinkExpenseRecord> ConvertExpenses2Yearly(IList<UnitLinkExpenseRecord> items)
        {
            List<UnitLinkExpenseRecord> records = new List<UnitLinkExpenseRecord>();
            DateTime min = items.Min(X => X.Date);
            DateTime max = items.Max(x => x.Date);
            int years = Helpers.Helper.Age(false, min, max);
            for (int i = 0; i <= years; i++)
            {
                records.Add(new UnitLinkExpenseRecord
                {
                    Date = min.AddYears(i),
                });
            }

            foreach (var item in items)
            {
                var record = records.Where(x => x.Date <= item.Date && x.Date.AddYears(1) > item.Date).FirstOrDefault();
                if (record != null)
                {
                    record.PlanName = item.PlanName;
                    record.Premium += item.Premium;
                    record.Age = item.Age;
                    record.AllocationCharge += item.AllocationCharge;
                    record.NetAllocation += item.NetAllocation;
                    record.LifeCharge += item.LifeCharge;
                    record.DabCharge += item.DabCharge;
                    record.Fmc += item.Fmc;
                    record.AdminCharge += item.AdminCharge;
                    record.ServiceTax += item.ServiceTax;
                    record.TotalCharge += item.TotalCharge;
                }
            }

            return records;
        }

        /// <summary>
        /// Returns the live list that Run clears and refills, so a reference held by a caller
        /// changes on the next run.
        /// </summary>
        public IList<UnitLinkSummaryRecord> Summary
        {
            get
            {
                return _summary;
            }
        }

        /// <summary>
        /// Live expense list, cleared and refilled by each Run in the same way as Summary.
        /// </summary>
        public IList<UnitLinkExpenseRecord> Expenses
        {
            get
            {
                return _expenses;
            }
        }
    }
}
