/*
 * Reads a policy's paid and total premium counts and its Sa, then returns zero. A zero
 * TotalNoOfPremiums throws DivideByZeroException at the integer division.
 */
using System;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers
{
    public static class PaidupValue
    {
        public static int Common(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int pa = policyDetail.NoOfPremiumPaid;
            int ppay = policyDetail.TotalNoOfPremiums;
            int cash = pa / ppay;
            decimal cash2 = policyDetail.Sa;
            return 0;
        }
    }
}
