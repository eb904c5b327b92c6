using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// Common rules of the riders below: rate per 1000 of rider Sa a year from the rider rate
    /// table, entry age checked last birthday for the minimum and on the plan's basis for the
    /// maximum, cover ending by MaxMaturityAge, Sa capped by the policy Sa and by an overall
    /// limit across the other policies.
    /// </summary>
    public abstract class RiderBase : IRider
    {
        protected readonly IRiderBasicPremiumService PremiumService;
        private readonly IList<IRider> _dependentOn = new List<IRider>();

        protected RiderBase(IRiderBasicPremiumService premiumService)
        {
            PremiumService = premiumService;
        }

        public abstract int Id { get; }
        public abstract string ShortName { get; }
        public abstract string Name { get; }
        public abstract EntityValidatorBase<PolicyDetail> Validator { get; }

        public virtual decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender)
        {
            return PremiumService.BasicPremium(Id, age, term, ppt, gender);
        }

        /// <summary>
        /// Instalment premium: yearly rate per 1000 of rider Sa with the plan's mode rebate,
        /// split over the instalments of the mode.
        /// </summary>
        public virtual decimal Premium(PolicyDetail policyDetail, RiderDetail riderDetail, DateTime calculationOn)
        {
            if (policyDetail.Plan == null) return 0m;
            var age = Helper.Age(policyDetail.Plan.NearBirthday, riderDetail.Member.Dob, calculationOn);
            var rate = BasicPremium(policyDetail.Plan.Id, age, riderDetail.Term, riderDetail.Ppt, riderDetail.Member.Gender);
            rate += rate * policyDetail.Plan.ModeRebate(policyDetail, calculationOn);
            return riderDetail.Sa * rate / 1000m / Helper.InstallmentInMode(policyDetail.Mode);
        }

        public virtual int MaxMaturityAge(PolicyDetail policyDetail) => 70;
        public virtual int MinEntryAge => 18;
        public virtual int MaxEntryAge(PolicyDetail policyDetail) => 50;
        public virtual long MinAmount(PolicyDetail policyDetail) => 100000L;

        /// <summary>
        /// Cover allowed on all policies of the person together.
        /// </summary>
        protected virtual long OverallLimit => long.MaxValue;

        public virtual int SaMultipleOf(PolicyDetail policyDetail)
        {
            return policyDetail?.Plan != null ? policyDetail.Plan.SaMultipleOf(policyDetail) : 1000;
        }

        /// <summary>
        /// The lesser of the policy Sa and what the overall limit leaves after this rider on the
        /// other policies; 0 when the policy Sa is below the minimum or the result is not a multiple.
        /// </summary>
        public virtual long MaxAmount(PolicyDetail policyDetail, IList<PolicyDetail> policyDetails = null)
        {
            if (policyDetail?.Plan == null || policyDetail.Sa < MinAmount(policyDetail)) return 0L;
            var used = policyDetails == null ? 0L : policyDetails.Where(p => p != policyDetail)
                .SelectMany(p => p.Riders).Where(r => r.Rider == this).Sum(r => r.Sa);
            var max = Math.Min(OverallLimit - used, policyDetail.Sa);
            return max > 0 && max % SaMultipleOf(policyDetail) == 0 ? max : 0L;
        }

        /// <summary>
        /// Age on the plan's basis, or -1 when the member is under MinEntryAge (last birthday) or
        /// over MaxEntryAge.
        /// </summary>
        protected int EntryAge(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (Helper.Age(false, member.Dob, calculationOn) < MinEntryAge) return -1;
            var age = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);
            return age > MaxEntryAge(policyDetail) ? -1 : age;
        }

        /// <summary>
        /// Policy term (plan 149: paying term, plan 178: accumulation term); 0 when the cover would
        /// run past MaxMaturityAge.
        /// </summary>
        public virtual int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail?.Plan == null || member == null) return 0;
            var age = EntryAge(policyDetail, member, calculationOn);
            if (age < 0) return 0;
            var term = policyDetail.Plan.Id == 149 ? policyDetail.Ppt : policyDetail.Plan.Id == 178 ? policyDetail.AccumulationTerm : policyDetail.Term;
            return age + term > MaxMaturityAge(policyDetail) ? 0 : term;
        }

        public virtual int Ppt(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail?.Plan == null || member == null) return 0;
            var age = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);
            return Math.Min(policyDetail.Ppt, MaxMaturityAge(policyDetail) - age);
        }

        public virtual bool IsAvailable(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            return Term(policyDetail, member, calculationOn) > 0 && Ppt(policyDetail, member, calculationOn) > 0
                && MaxAmount(policyDetail, null) >= MinAmount(policyDetail);
        }

        public virtual IList<IRider> DependentOn => _dependentOn;
        public virtual bool AllowMultipleInOnePolicy => false;

        public virtual Member Member(PolicyDetail policyDetail)
        {
            return policyDetail.Holder;
        }

        public virtual long RiskCover(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            return 0L;
        }

        public virtual IList<SucRecord> Suc(PolicyDetail policyDetail, RiderDetail riderDetail)
        {
            return new List<SucRecord>();
        }

        /// <summary>
        /// Rider Sa of this rider on the member, used as the death cover of term riders.
        /// </summary>
        protected long RiderSa(PolicyDetail policyDetail, Member member)
        {
            return policyDetail.Riders.Where(r => r.Rider == this && r.Member == member).Sum(r => r.Sa);
        }
    }
}
