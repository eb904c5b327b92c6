/*
 * Suggests an earlier commencement date (Doc) that lowers the holder's age while staying within
 * the plan's back-dating limit. SuggestedDate tests that limit on a copy of the policy. It then
 * searches day by day for joint-life plans, or by months for single holders, and keeps the
 * original Doc if the result fails validation. SuggestedDateLeanMonth may move that date into a
 * lean month, and the BackDateMonth methods turn a back date into a count of chargeable months.
 */
using System;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;

namespace TalsaRo.Core.Helpers
{
    public static class BackDating
    {
        /// <summary>
        /// Returns DateTime.MinValue when the policy or its plan is null. It returns Doc when
        /// back-dating all the way to the limit would not lower the age. Age is read on a copy
        /// after its Doc has been changed.
        /// </summary>
        private static DateTime SuggestedDate(PolicyDetail policyDetail)
        {
            DateTime backDate = DateTime.MinValue;
            if (policyDetail != null && policyDetail.Plan != null)
            {
                backDate = policyDetail.Doc;
                DateTime maxBackDate = policyDetail.Plan.MaxBackDatingAllowed(policyDetail);
                int originalAge = policyDetail.Age;
                PolicyDetail backDatedPolicy = policyDetail.Copy();
                backDatedPolicy.Doc = maxBackDate;
                if (backDatedPolicy.Age < originalAge)
                {
                    if (policyDetail.Plan is IJointLife)
                    {
                        backDate = BackDateForMultiHolderPolicy(policyDetail);
                    }
                    else
                    {
                        backDate = BackDateForSingleHolderPolicy(policyDetail);
                    }

                    // Days 30 and 31 become the 28th, while day 29 is kept. This keeps the day
                    // valid when SuggestedDateLeanMonth later moves it into May or August.
                    if (backDate.Day > 29)
                    {
                        backDate = new DateTime(backDate.Year, backDate.Month, 28);
                    }
                    backDatedPolicy.Doc = backDate;
                    // If the copy fails validation with Fup set to its maximum, the original Doc
                    // is returned, meaning no back date is suggested.
                    backDatedPolicy.Fup = backDatedPolicy.MaxFupPossible;
                    if (!backDatedPolicy.Validator.Validate(backDatedPolicy).IsValid)
                    {
                        backDate = policyDetail.Doc;
                    }
                }
            }
            return backDate;
        }


        /// <summary>
        /// Goes back the number of months to the holder's previous age change, then up to 31 more
        /// days until the age drops. If those months would pass the plan's limit, Doc is returned.
        /// </summary>
        private static DateTime BackDateForSingleHolderPolicy(PolicyDetail policyDetail)
        {
            int holderAgeInMonths = Helper.AgeInMonths(true, policyDetail.Holder.Dob, policyDetail.Doc);
            int months = 0;
            DateTime maxBackDate = policyDetail.Plan.MaxBackDatingAllowed(policyDetail);
            DateTime backDate = policyDetail.Doc;
            // For near-birthday plans the age changes six months after a birthday. For example,
            // 485 months gives 485 % 12 = 5, so 12 + 5 - 6 = 11 months; 490 months gives 10 - 6 =
            // 4.
            if (policyDetail.Plan.NearBirthday)
            {
                if (holderAgeInMonths % 12 >= 6)
                {
                    months = holderAgeInMonths % 12 - 6;
                }
                else
                {
                    months = 12 + holderAgeInMonths % 12 - 6;
                }
            }
            else
            {
                months = holderAgeInMonths % 12;
            }

            if (policyDetail.Doc.AddMonths(-months) < maxBackDate)
            {
                backDate = policyDetail.Doc;
            }
            else
            {
                backDate = policyDetail.Doc.AddMonths(-months);

                if (Helper.Age(policyDetail.Plan.NearBirthday, policyDetail.Holder.Dob, backDate) == policyDetail.Age)
                {
                    for (int day = 1; day <= 31; day++)
                    {
                        if (Helper.Age(policyDetail.Plan.NearBirthday, policyDetail.Holder.Dob, backDate.AddDays(-day)) < policyDetail.Age)
                        {
                            backDate = backDate.AddDays(-day);
                            break;
                        }
                    }
                }
            }
            return backDate;
        }

        /// <summary>
        /// Steps a copy back one day at a time and returns the first date whose age is below the
        /// original, or Doc if none is found. For example, Doc 15 Jun with a limit of 15 Mar gives
        /// 92 days, so dates up to 91 days back are tried.
        /// </summary>
        private static DateTime BackDateForMultiHolderPolicy(PolicyDetail policyDetail)
        {
            DateTime backDate = policyDetail.Doc;
            DateTime maxBackDate = policyDetail.Plan.MaxBackDatingAllowed(policyDetail);
            int daysToCompare = (policyDetail.Doc - maxBackDate).Days;
            PolicyDetail policy = policyDetail.Copy();

            //Check for each day
            for (int day = 1; day < daysToCompare; day++)
            {
                policy.Doc = policy.Doc.AddDays(-1);
                if (policy.Age < policyDetail.Age)
                {
                    backDate = policy.Doc;
                    break;
                }
            }

            return backDate;
        }

        /// <summary>
        /// Counts months from the back date (doc) to calculationOn, never going below zero. It
        /// deducts three months when doc falls in April, May, July or August, and one otherwise.
        /// For example, 5 months from a May date gives 2, and from a January date gives 4.
        /// </summary>
        public static int BackDateMonthLeanPeriod(DateTime doc, DateTime calculationOn)
        {
            int backDatedMonth = 0;
            if (doc.Month == 4 || doc.Month == 5 || doc.Month == 7 || doc.Month == 8)
            {
                backDatedMonth = Helper.AgeInMonths(true, doc, calculationOn);
                backDatedMonth = Math.Max(0, backDatedMonth - 3);
            }
            else
            {
                backDatedMonth = Helper.AgeInMonths(true, doc, calculationOn);
                backDatedMonth = Math.Max(0, backDatedMonth - 1);
            }
            return backDatedMonth;
        }

        /// <summary>
        /// Same month count with one month deducted, floored at zero.
        /// </summary>
        public static int BackDateMonthOneMonth(DateTime doc, DateTime calculationOn)
        {
            int backDatedMonth = Helper.AgeInMonths(true, doc, calculationOn);
            backDatedMonth = Math.Max(0, backDatedMonth - 1);
            return backDatedMonth;
        }

        /// <summary>
        /// No deduction is made; only a negative count is raised to zero. BackDateMonthImmediate
        /// computes the same result.
        /// </summary>
        public static int BackDateMonth15Days(DateTime doc, DateTime calculationOn)
        {
            int backDatedMonth = Helper.AgeInMonths(true, doc, calculationOn);
            return Math.Max(0, backDatedMonth);
        }

        public static int BackDateMonthImmediate(DateTime doc, DateTime calculationOn)
        {
            int backDatedMonth = Helper.AgeInMonths(true, doc, calculationOn);
            return Math.Max(0, backDatedMonth);
        }


        /// <summary>
        /// Tries an earlier date in a lean month, keeping the day. January to March move to August
        /// of the previous year, September to December to August of the same year, and June to May.
        /// The lean date, charged with three months deducted, replaces the suggestion only when it
        /// gives strictly fewer chargeable months than the normal date.
        /// </summary>
        public static DateTime SuggestedDateLeanMonth(PolicyDetail policyDetail)
        {
            DateTime backDate = SuggestedDate(policyDetail);
            if (backDate != policyDetail.Doc)
            {
                int backDatedMonthsForNormal = BackDateMonthLeanPeriod(backDate, policyDetail.Doc);
                DateTime bdForLeanMonths = backDate;
                int month = backDate.Month;
                if (!(month == 4 || month == 5 || month == 7 || month == 8))
                {
                    if (month <= 3)
                    {
                        bdForLeanMonths = new DateTime(backDate.Year - 1, 8, backDate.Day);
                    }
                    else if (month >= 8)
                    {
                        bdForLeanMonths = new DateTime(backDate.Year, 8, backDate.Day);
                    }
                    else if (month == 6)
                    {
                        bdForLeanMonths = new DateTime(backDate.Year, 5, backDate.Day);
                    }
                }

                int backDatedMonthsForLeanMonths = backDatedMonthsForNormal;
                if (bdForLeanMonths != backDate)
                {
                    backDatedMonthsForLeanMonths = Math.Max(0, Helper.AgeInMonths(true, bdForLeanMonths, policyDetail.Doc) - 3);
                }

                if (backDatedMonthsForLeanMonths < backDatedMonthsForNormal)
                {
                    backDate = bdForLeanMonths;
                }
            }
            return backDate;
        }

        public static DateTime SuggestedDateOthers(PolicyDetail policyDetail)
        {
            return SuggestedDate(policyDetail);
        }
    }
}
