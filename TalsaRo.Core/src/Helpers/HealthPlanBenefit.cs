/*
 * Produces a year-by-year table of health-plan benefits for one member across that member's
 * policies. PrepareHealthBenefit goes through each health policy from Doc to expiry and builds one
 * record per policy year from the plan's allowance amounts. It stores the non-empty records in
 * _items and publishes a progress percentage after each year. DocWise then sorts _items and folds
 * them into one summed record per year, with years counted from the earliest record's date. _items
 * is instance state that is cleared at the start of every DocWise call.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Helpers
{
    public class HealthPlanBenefit
    {
        IMvxMessenger _messenger;
        public HealthPlanBenefit()
        {
            // The messenger is resolved from the MvvmCross container, which must have
            // IMvxMessenger registered before this class is constructed.
            _messenger = MvvmCross.Mvx.Resolve<IMvxMessenger>();
        }
        public IList<HealthPlanBenefitRecord> DocWise(IList<PolicyDetail> policyDetails, Member member)
        {
            PrepareHealthBenefit(policyDetails, member);

            // With no records, the loop below does not run and the result is a single empty record
            // dated DateTime.MinValue with age 0.
            var finalList = _items.OrderBy(x => x.Date).ToList();
            var retval = new List<HealthPlanBenefitRecord>();
            var docDate = DateTime.MinValue;
            var annDate = DateTime.MinValue;
            var dob = DateTime.MinValue;
            var age = 0;
            if (finalList.Count > 0)
            {
                docDate = finalList[0].Date;
                annDate = docDate.AddYears(1);
                // dob holds the earliest record's date. A later year's age is the first record's
                // age plus the whole years since that date.
                dob = finalList[0].Date;
                age = finalList[0].Age;
            }
            var tmp = new HealthPlanBenefitRecord { Date = docDate, Age = age };
            foreach (var hpr in finalList)
            {
                // A record on or past the next anniversary closes the current year's totals; years
                // are stepped until the record's own policy year is reached.
                if (hpr.Date >= annDate)
                {
                    // Skipping over several anniversaries at once means years with no records get
                    // no row of their own. docDate ends on the last anniversary at or before the
                    // record.
                    while (hpr.Date >= annDate)
                    {
                        docDate = annDate;
                        annDate = docDate.AddYears(1);
                    }
                    retval.Add(tmp);
                    tmp = new HealthPlanBenefitRecord() { Date = docDate, Age = age + Helper.Age(false, dob, docDate), Name = hpr.Name };
                }

                // The row's date becomes the latest record date seen in the year. For example,
                // with first record 1 Apr 2010 at age 30, records 1 Apr 2010 and 15 Sep 2010 sum
                // into a row dated 15 Sep 2010. A record on 1 Apr 2011 then opens a new row at age
                // 31.
                tmp.Date = new DateTime(Math.Max(docDate.Ticks, hpr.Date.Ticks));
                tmp.Name = hpr.Name;
                tmp.HcbNonIcuDaily += hpr.HcbNonIcuDaily;
                tmp.HcbNonIcuYearly += hpr.HcbNonIcuYearly;
                tmp.HcbIcuDaily += hpr.HcbIcuDaily;
                tmp.HcbIcuYearly += hpr.HcbIcuYearly;
                tmp.DcpbDaily += hpr.DcpbDaily;
                tmp.DcpbYearly += hpr.DcpbYearly;
                tmp.OsbDaily += hpr.OsbDaily;
                tmp.OsbYearly += hpr.OsbYearly;
                tmp.Msb += hpr.Msb;
            }

            retval.Add(tmp);
            return retval;
        }

        IList<HealthPlanBenefitRecord> _items = new List<HealthPlanBenefitRecord>();
        void PrepareHealthBenefit(IList<PolicyDetail> policyDetails, Member member)
        {
            _items.Clear();
            var totalProgress = 0;
            var currentProgress = 0;
            foreach (var policyDetail in policyDetails)
            {
                if (policyDetail.Plan is IHealth)
                {
                    // Counts every year from Doc to expiry, both ends included, over all health
                    // policies. Integer percentages are then computed from this total.
                    totalProgress += Helper.Age(false, policyDetail.Doc, policyDetail.ExpiryDate) + 1;
                }
            }

            foreach (var policyDetail in policyDetails)
            {
                if (policyDetail.Plan is IHealth)
                {
                    var diffYears = Helper.Age(false, policyDetail.Doc, policyDetail.ExpiryDate);
                    // Fup on the caller's PolicyDetail is overwritten while amounts are computed.
                    // The finally block puts it back even if a plan call throws.
                    var formerFup = policyDetail.Fup;
                    try
                    {
                        for (int i = 0; i <= diffYears; i++)
                        {
                            currentProgress++;
                            var progress = currentProgress * 100 / totalProgress;
                            _messenger.Publish(new CashFlowProgressMessage(this, progress));
                            var date = policyDetail.Doc.AddYears(i);
                            var age = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, date);
                            var rec = new HealthPlanBenefitRecord { Date = date, Age = age, Name = member.Name };
                            if (policyDetail.Fup < policyDetail.MaxFupPossible)
                            {
                                // Sets Fup to one year after the policy-year date, capped at
                                // MaxFupPossible, so each year's amounts reflect premiums paid
                                // only up to that year. This step runs only while Fup is below
                                // MaxFupPossible.
                                policyDetail.Fup = new DateTime(Math.Min(date.AddYears(1).Ticks, policyDetail.MaxFupPossible.Ticks));
                            }
                            var hp = (IHealth)policyDetail.Plan;
                            rec.HcbNonIcuDaily = hp.AdbAmount(IdbType.NonIcu, IdbAllowance.Daily, policyDetail, member, date);
                            rec.HcbNonIcuYearly = hp.AdbAmount(IdbType.NonIcu, IdbAllowance.Yearly, policyDetail, member, date);
                            rec.HcbIcuDaily = hp.AdbAmount(IdbType.Icu, IdbAllowance.Daily, policyDetail, member, date);
                            rec.HcbIcuYearly = hp.AdbAmount(IdbType.Icu, IdbAllowance.Yearly, policyDetail, member, date);
                            rec.DcpbDaily = hp.AdbAmount(IdbType.Dcpb, IdbAllowance.Daily, policyDetail, member, date);
                            rec.DcpbYearly = hp.AdbAmount(IdbType.Dcpb, IdbAllowance.Yearly, policyDetail, member, date);
                            rec.OsbDaily = hp.AdbAmount(IdbType.Osb, IdbAllowance.Daily, policyDetail, member, date);
                            rec.OsbYearly = hp.AdbAmount(IdbType.Osb, IdbAllowance.Yearly, policyDetail, member, date);
                            rec.Msb = hp.MsbAmount(MsbType.Msb100, policyDetail, member, date);
                            // Years where every allowance is zero are left out, so they cannot
                            // start a row in DocWise.
                            if (!rec.IsEmpty)
                            {
                                _items.Add(rec);
                            }
                        }
                    }
                    finally
                    {
                        policyDetail.Fup = formerFup;
                    }
                }
            }
        }
    }
}
