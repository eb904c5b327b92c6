/*
 * Defines the congenital disability rider: its fixed rate, ages and amounts, and how its term,
 * premium-paying term, maximum sum assured and premium follow from the policy. IsAvailable chains
 * Term, Ppt and MaxAmount. The rider is therefore offered only when the holder's age gives a
 * positive term and ppt and the policy's Sa gives an allowed amount of at least 50000. The rider
 * always covers the policy holder, and Validator hands out a fresh CdbRiderValidator on each
 * access.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Riders
{
    public class CdbRider:IRider
    {
        public virtual int Id => Constants.CdbRiderId;

        public virtual string ShortName => "Cdb";

        public virtual string Name => "Congenital Disability Rider";

        public virtual decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender)
        {
            // The rate is the same 2.5 per thousand whatever plan, age, term, ppt or gender is
            // passed.
            return 2.5M;
        }

        public virtual decimal Premium(PolicyDetail policyDetail, RiderDetail riderDetail, DateTime calculationOn)
        {
            if (policyDetail.Plan != null)
            {
                var age = Helper.Age(policyDetail.Plan.NearBirthday, riderDetail.Member.Dob, calculationOn);

                var basicPremium = BasicPremium(policyDetail.Plan.Id, age, riderDetail.Term, riderDetail.Ppt, policyDetail.Holder.Gender);
                // The annual premium is Sa times rate over 1000, split over the instalments for
                // the mode. Sa 100000 gives 250 a year; if InstallmentInMode returns 12, each
                // instalment is about 20.83.
                return (riderDetail.Sa * basicPremium / 1000) / Helper.InstallmentInMode(policyDetail.Mode);
            }

            // Without a plan no age basis is known, so the premium is 0.
            return 0;
        }

        public virtual int MaxMaturityAge(PolicyDetail policyDetail)
        {
            return 40;
        }

        public virtual int MinEntryAge => 18;

        public virtual int MaxEntryAge(PolicyDetail policyDetail)
        {
            return 35;
        }

        public virtual long MaxAmount(PolicyDetail policyDetail, IList<PolicyDetail> policyDetails)
        {
            var valueToReturn = 0L;
            // Sum of this rider's Sa on the other policies passed in; it stays 0 when the list is
            // null.
            var summation = 0L;

            if (policyDetails != null)
            {
                foreach (var detail in policyDetails)
                {
                    // Policies are compared by reference, so the policy being priced is skipped
                    // only if the same instance is in the list.
                    if (detail != policyDetail && detail.Riders != null)
                    {
                        foreach (var riderDetail in detail.Riders)
                        {
                            // A rider counts only if it is this very rider instance, not merely
                            // another rider with the same id.
                            if (riderDetail.Rider == this)
                            {
                                summation = summation + riderDetail.Sa;
                            }
                        }
                    }
                }
            }

            // A policy Sa under 50000 allows no rider amount at all.
            if(policyDetail.Sa<MinAmount(policyDetail))
                valueToReturn = 0;
            else
            {
                // The cap is 500000 less what other policies already hold, but never more than the
                // policy's Sa. With 200000 held elsewhere and a policy Sa of 400000, the result is
                // min(300000, 400000) = 300000.
                valueToReturn = Math.Min(500000L - summation, policyDetail.Sa);

                // An amount that is not a multiple of 5000 is refused outright rather than
                // rounded: a policy Sa of 123456 with nothing held elsewhere gives 0.
                if (valueToReturn%SaMultipleOf(policyDetail) != 0)
                    valueToReturn = 0;
            }

            return valueToReturn;

        }

        public virtual long MinAmount(PolicyDetail policyDetail)
        {
            return 50000L;
        }

        public virtual int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        public int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && member != null)
            {
                var age = Helper.Age(false, member.Dob, calculationOn);

                // The minimum age is tested on the false age basis, but the maximum-entry test and
                // the term below use the plan's NearBirthday basis.
                if (age < 18) //ie not attained 18 years so term =0
                    return 0;

                age = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);

                if (age> MaxEntryAge(policyDetail))
                    return 0;

                // With the +1, age 30 allows up to 11 years (40 - 30 + 1); a policy term of 20
                // then gives 11, and a term of 8 gives 8.
                return Math.Min(policyDetail.Term, this.MaxMaturityAge(policyDetail) - age + 1);
            }

            return 0;
        }

        public int Ppt(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && member != null)
            {
                var age = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);
                // Unlike Term, no minimum or maximum entry age is tested here; the value is the
                // lesser of the policy ppt and 40 - age + 1.
                return Math.Min(policyDetail.Ppt, this.MaxMaturityAge(policyDetail) - age + 1);
            }

            return 0;
        }

        public bool IsAvailable(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (Term(policyDetail, member, calculationOn) <= 0 )
                return false;

            if (Ppt(policyDetail, member, calculationOn) <= 0 )
                return false;

            // Availability ignores sums held on other policies, because no policy list is passed.
            if (MaxAmount(policyDetail , null) < MinAmount(policyDetail))
                return false;

            return true;
        }

        /// <summary>
        /// A new validator on each access keeps each validator's cached rider from carrying over to
        /// another policy.
        /// </summary>
        public virtual EntityValidatorBase<PolicyDetail> Validator => new CdbRiderValidator();

        private decimal LargeSaRebate(decimal basicPremium, int riderSa, Mode mode, DateTime calculationOn)
        {
            return 0;
        }

        private decimal ModeRebate(decimal basicPremium, Mode mode, DateTime calculationOn)
        {
            return 0;
        }

        private IList<IRider> _dependentOn = new List<IRider>();
        public virtual IList<IRider> DependentOn => _dependentOn;

        public virtual bool AllowMultipleInOnePolicy => false;
        public virtual Member Member(PolicyDetail policyDetail)
        {
            // The rider always covers the policy holder, whatever other members the policy has.
            return policyDetail.Holder;
        }
        public virtual long RiskCover(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            // This rider reports no risk cover.
            return 0;
        }

        public IList<SucRecord> Suc(PolicyDetail policyDetail, RiderDetail riderDetail)
        {
            // A new empty list is returned on each call.
            return new List<SucRecord>();
        }
    }
}
