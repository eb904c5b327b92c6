/*
 * Unit-linked plan contract. It values a policy's units at a date and computes each charge for
 * that date. Most charge methods take includeServiceTax, which decides whether tax is added to the
 * figure.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    public interface IUnitLink
    {
        decimal UnitsAsOnDate(PolicyDetail policyDetail, DateTime calculationOn);

        decimal AllocationCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax);

        DateTime RevivalValidUpto(PolicyDetail policyDetial, DateTime calculationOn);

        /// <summary>
        /// Reports whether the policy must be surrendered as of calculationOn.
        /// </summary>
        bool CompulsorySurrender(PolicyDetail policyDetail, DateTime calculationOn);

        decimal WithdrawalCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax);

        /// <summary>
        /// MonthlyCharge, MortalityCharge and Fmc take fundValue from the caller rather than
        /// deriving it, so the fund value must be known first.
        /// </summary>
        decimal MonthlyCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue);

        decimal MortalityCharge(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax);

        decimal Fmc(PolicyDetail policyDetail, DateTime calculationOn, decimal fundValue, bool includeServiceTax);

        decimal AdminCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax);

        decimal RiderCharge(PolicyDetail policyDetail, DateTime calculationOn, bool includeServiceTax);

        /// <summary>
        /// MaxTopupAllowed and MaxWithdrawalAllowed take a requested amount and return a long limit
        /// for the policy at that date.
        /// </summary>
        long MaxTopupAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount);

        long MaxWithdrawalAllowed(PolicyDetail policyDetail, DateTime calculationOn, decimal amount);

        IList<FundApplicable> FundsApplicable();

    }
}
