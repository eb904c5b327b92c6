/*
 * Contract for a rider on a policy: eligibility bounds, premium, term and Ppt, amount limits, risk
 * cover and a validator. BasicPremium works from table keys (plan id, age, term, ppt, gender),
 * while Premium works from a PolicyDetail and the specific RiderDetail. DependentOn lists other
 * riders this one depends on, and AllowMultipleInOnePolicy says whether more than one may appear
 * on a policy.
 */
using TalsaRo.Core.Entities.Rules;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Riders
{
    public interface IRider
    {
        int Id { get; }

        string ShortName { get; }

        string Name { get; }

        decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender);

        decimal Premium(PolicyDetail policyDetail, RiderDetail riderDetail, System.DateTime calculationOn);

        int MaxMaturityAge(PolicyDetail policyDetail);

        int MinEntryAge { get; }

        int MaxEntryAge(PolicyDetail policyDetail);

        /// <summary>
        /// policyDetails is optional and null by default; it passes further policies into the limit
        /// calculation.
        /// </summary>
        long MaxAmount(PolicyDetail policyDetail, IList<PolicyDetail> policyDetails = null);

        long MinAmount(PolicyDetail policyDetail);

        int Term(PolicyDetail policyDetail, Member member, System.DateTime calculationOn);

        int Ppt(PolicyDetail policyDetail, Member member, System.DateTime calculationOn);

        bool IsAvailable(PolicyDetail policyDetail, Member member, System.DateTime calculationOn);

        bool AllowMultipleInOnePolicy { get; }

        int SaMultipleOf(PolicyDetail policyDetail);

        IList<IRider> DependentOn { get; }

        EntityValidatorBase<PolicyDetail> Validator { get; }

        /// <summary>
        /// Returns the Member the rider applies to on the given policy.
        /// </summary>
        Member Member(PolicyDetail policyDetail);

        long RiskCover(PolicyDetail policyDetail, Member member, System.DateTime calculationOn);

        IList<NavigationEntities.SucRecord> Suc(PolicyDetail policyDetail, RiderDetail riderDetail);
    }
}
