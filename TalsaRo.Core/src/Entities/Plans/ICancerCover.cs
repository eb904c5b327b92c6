/*
 * Lists a plan's cancer cover options and produces CashInOutRecord cash flows for a policy at a
 * given stage and date.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    public interface ICancerCover
    {
        IList<CancerCoverOption> CancerCoverOptions();

        IList<CashInOutRecord> CancerCoverCashFlow(PolicyDetail policyDetail, CancerCoverStage cancerCoverStage, DateTime calculationOn);
    }
}
