/*
 * Computes vesting dates for plans from a PolicyDetail, using one of three rules: the common age
 * rule, the maturity date, or Doc plus Ppt years. The common rule keeps Doc when Age exceeds 18.
 * Otherwise it recomputes the holder's age at Doc and moves the date forward to when that age
 * reaches 18.
 */
using System;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans.Common
{
    public static class VestingDate
    {
        public static DateTime Common(PolicyDetail policyDetail)
        {
            //If Life Assured attain Minimum age of 18 years at time of vesting
            if (policyDetail.Age > 18)
            {
                return policyDetail.Doc;
            }
            else
            {
                var age = Helper.Age(false, policyDetail.Holder.Dob, policyDetail.Doc);
                if (age < 18)
                {
                    // Example: an age of 13 at Doc gives Doc plus 5 years, while an age of exactly
                    // 18 falls through and returns Doc.
                    var yearsToBe18 = 18 - age;
                    return Helper.AddYears(policyDetail.Doc, yearsToBe18);
                }
            }
            return policyDetail.Doc;
        }
        //On Maturity
        public static DateTime Vesting832(PolicyDetail policyDetail)
        {
            return policyDetail.MaturityDate;
        }

        //On Ppt
        public static DateTime Vesting834(PolicyDetail policyDetail)
        {
            return Helper.AddYears(policyDetail.Doc, policyDetail.Ppt);
        }


    }
}
