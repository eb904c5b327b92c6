/*
 * Health-plan contract: it lists member types, maps sa to an int through InitialDailyBenefit and
 * an idb to another int through Msb, with IdbMultipleOf as step. It also computes per-member
 * amounts at a date and checks rider availability and member–rider validity.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Riders;

namespace TalsaRo.Core.Entities.Plans
{
    public interface IHealth
    {
        IList<MemberType> MemberTypes();

        int InitialDailyBenefit(long sa);

        int Msb(int idb);

        int IdbMultipleOf { get; }

        int AdbAmount(IdbType idbType, IdbAllowance idbAllowance, PolicyDetail policyDetail, Member member, DateTime calculationOn);

        int MsbAmount(MsbType msbType, PolicyDetail policyDetail, Member member, DateTime calculationOn);

        bool IsRiderAvailable(PolicyDetail policyDetail, PolicyMember policyMember, IRider rider);

        bool IsMemberWithRiderValid(PolicyDetail policyDetail, PolicyMember policyMember, IList<RiderDetail> riderDetails);
    }
}
