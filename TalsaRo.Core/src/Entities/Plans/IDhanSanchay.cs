/*
 * Supplies the payout modes allowed for a policy and the default one.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    public interface IDhanSanchay
    {
        IList<Mode> PayoutModes(PolicyDetail policyDetail);

        Mode DefaultPayoutMode(PolicyDetail policyDetail);
    }
}
