/*
 * Builds a dated list of premium payments and benefit returns for a policy as of a calculation
 * date. Only in-force, extended-claim-concession or fully paid-up policies inside their term
 * produce records, and any other status gives an empty list. Without a live DAB rider the policy's
 * own cash flow comes back with every return set to zero. With one, earlier flows are kept, the
 * rider Sa is paid back monthly over ten years, and basic premiums are waived until their total
 * reaches that Sa.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers
{
    public static class PermanentDisability
    {
        public static IList<CashInOutRecord> General(PolicyDetail policyDetail, DateTime calculationOn)
        {
            IList<CashInOutRecord> cashList = new List<CashInOutRecord>();
            switch (policyDetail.Status(calculationOn))
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.FullyPaidup:
                    // The window is half-open: the calculation date may equal commencement but
                    // must fall before maturity.
                    if (policyDetail != null && policyDetail.Plan != null && policyDetail.Doc <= calculationOn &&
                        calculationOn < policyDetail.MaturityDate)
                    {
                        bool hasDabRider = false;
                        RiderDetail dabRider = null;
                        // Only the first rider matching the DAB id is taken. It counts as live
                        // only while commencement plus its term in years is after the calculation
                        // date, but dabRider is kept even when expired.
                        foreach (var rider in policyDetail.Riders)
                        {
                            if (rider.Rider.Id == Constants.DabRiderId)
                            {
                                dabRider = rider;
                                if (Helper.AddYears(policyDetail.Doc, rider.Term) > calculationOn)
                                {
                                    hasDabRider = true;
                                }
                                break;
                            }
                        }

                        IList<CashInOutRecord> cashChart = policyDetail.CashFlow(); 
                        PolicyDetail newPolicy = policyDetail.Copy(false);
                        // Prices any zero rider premium at commencement. This writes into the
                        // caller's rider objects, and the loops below charge these premiums on
                        // each due date.
                        foreach (var rider in policyDetail.Riders)
                        {
                            if (rider.Premium == decimal.Zero)
                            {
                                rider.Premium = rider.Rider.Premium(policyDetail, rider, policyDetail.Doc);
                            }
                        }
                        // newPolicy.Fup becomes the first due date after the calculation date only
                        // if that date passes neither the recorded Fup nor MaxFupPossible.
                        DateTime nextFup = Helper.NextFup(policyDetail.Doc, calculationOn, policyDetail.Mode);
                        DateTime cal = calculationOn;
                        decimal alreadyAddedSum = 0;
                        if (nextFup <= policyDetail.Fup && nextFup <= policyDetail.MaxFupPossible)
                        {
                            newPolicy.Fup = nextFup;
                        }

                        // With a live DAB rider only flows dated before the calculation date are
                        // carried over, because the loops below rebuild everything from that date
                        // on.
                        if (hasDabRider)
                        {
                            cashList = cashChart.Where(x => x.Date < calculationOn).Select(x => new CashInOutRecord()
                            {
                                Date = x.Date,
                                Return = 0,
                                Premium = x.Premium
                            }).OrderBy(x => x.Date).ToList();
                        }
                        else
                        {
                            cashList = cashChart.Select(x => new CashInOutRecord()
                            {
                                Date = x.Date,
                                Return = 0,
                                Premium = x.Premium
                            }).OrderBy(x => x.Date).ToList(); 
                        }
                        if (hasDabRider)
                        {
                            DateTime fup = newPolicy.Fup;
                            long returnTotal = 0;
                            long oldTotal = 0;
                            // Runs 120 monthly steps, ten years, from the calculation date. Each
                            // step adds one month's share of the rider Sa as a return, plus the
                            // premium owed if a due date has been reached.
                            for (int i = 0; i < 120; i++)
                            {
                                // Eleven months get Sa/120, truncated since it is stored in a
                                // long, and the twelfth gets the rest of Sa/10, so each year sums
                                // to exactly Sa/10. With Sa 100000, eleven months pay 833 each
                                // (9163) and the twelfth pays 837.
                                if ((i + 1) % 12 == 0)
                                {
                                    oldTotal = dabRider.Sa / 10 - returnTotal;
                                    returnTotal = 0;
                                }
                                else
                                {
                                    oldTotal = dabRider.Sa / 120;
                                    returnTotal += oldTotal;
                                }
                                
                                // Dates are capped at commencement plus term, so every step after
                                // the term lands on that end date and its return merges into the
                                // one record there.
                                cal = Helper.AddMonths(calculationOn, i);
                                cal = new DateTime(Math.Min((cal).Ticks,
                                    Helper.AddYears(policyDetail.Doc, policyDetail.Term).Ticks));
                                decimal premium = 0;
                                if (cal >= fup && fup < policyDetail.MaxFupPossible)
                                {
                                    decimal basicPremiumWithoutRider = policyDetail.Plan.PremiumWithoutRider(policyDetail, fup, 0,true);
                                    // The installment that crosses the rider Sa pays only the
                                    // excess. With Sa 100000 and a basic premium of 30000, three
                                    // installments are waived (90000), the fourth pays 20000, and
                                    // later ones pay 30000.
                                    if (alreadyAddedSum >= dabRider.Sa)
                                    {
                                        premium = premium + basicPremiumWithoutRider;    
                                    }
                                    else
                                    {
                                        alreadyAddedSum = alreadyAddedSum + basicPremiumWithoutRider;
                                        if (alreadyAddedSum > dabRider.Sa)
                                        {
                                            premium = alreadyAddedSum - dabRider.Sa;
                                        }
                                    }

                                    // Other riders' premiums are charged even while the basic
                                    // premium is waived, and service tax is computed on the
                                    // combined amount.
                                    foreach (var rider in policyDetail.Riders)
                                    {
                                        if (rider.Rider.Id != Constants.DabRiderId)
                                        {
                                            premium = premium + rider.Premium;
                                        }
                                    }
                                    premium = premium + policyDetail.Plan.ServiceTax(premium,policyDetail,fup,Helper.AddMonths(calculationOn,1));

                                    fup = policyDetail.NextFup(fup);
                                }

                                // If cal equals the already advanced fup, no record is added here,
                                // but the else branch below still records the premium together
                                // with the return.
                                if (cal != fup && premium > 0)
                                {
                                    cashList.Add(new CashInOutRecord()
                                    {
                                        Date = cal,
                                        Premium = premium,
                                        Return = 0
                                    });
                                }

                                {
                                    // This can only match a record made in this loop, because
                                    // carried-over flows are all dated before the calculation
                                    // date.
                                    var ret = cashList.Where(x => x.Date == cal).FirstOrDefault();
                                    if (ret != null)
                                    {
                                        ret.Return = ret.Return + oldTotal;
                                    }
                                    else
                                    {
                                        cashList.Add(new CashInOutRecord()
                                        {
                                            Date = cal,
                                            Premium = premium,
                                            Return = oldTotal
                                        });
                                    }
                                }
                            }

                            // After the loop, cal is the last step date and fup the next unhandled
                            // due date. Scheduled flows from the later of the two supply the
                            // remaining premiums, which use the same waiver counter.
                            cashChart = cashChart.Where(x => x.Date >= cal && x.Date >= fup).OrderBy(x => x.Date).ToList();
                            foreach (var cc in cashChart)
                            {
                                decimal premium = 0;
                                if (cc.Date >= cal && cc.Premium > 0)
                                {
                                    decimal basicPremiumWithoutRider =
                                        policyDetail.Plan.PremiumWithoutRider(policyDetail, cc.Date, 0,true);
                                    if (alreadyAddedSum >= dabRider.Sa)
                                    {
                                        premium = premium + basicPremiumWithoutRider;
                                    }
                                    else
                                    {
                                        alreadyAddedSum = alreadyAddedSum + basicPremiumWithoutRider;
                                        if (alreadyAddedSum > dabRider.Sa)
                                        {
                                            premium = alreadyAddedSum - dabRider.Sa;
                                        }
                                    }

                                    foreach (var rider in policyDetail.Riders)
                                    {
                                        if (rider.Rider.Id != Constants.DabRiderId)
                                        {
                                            premium = premium + rider.Premium;
                                        }
                                    }

                                    premium = premium + policyDetail.Plan.ServiceTax(premium, policyDetail, cc.Date,
                                        Helper.AddMonths(calculationOn, 1));
                                }

                                // Dates whose premium stays zero, either fully waived or
                                // unscheduled, add no record.
                                if (premium > 0)
                                {
                                    cashList.Add(new CashInOutRecord()
                                    {
                                        Date = cc.Date,
                                        Premium = premium,
                                        Return = 0
                                    });
                                }
                            }



                            // The loops append records out of date order, so the list is sorted
                            // again.
                            cashList = cashList.OrderBy(x => x.Date).ToList(); 

                        }

                    }
                    break;
            }


            return cashList;            
        }
    }
}
