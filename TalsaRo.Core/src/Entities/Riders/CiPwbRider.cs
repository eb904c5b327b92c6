/*
 * Prices and checks eligibility for a premium-waiver rider whose sum assured is, by default, the
 * premium it waives rather than a chosen cover amount. `Premium` multiplies that amount by a
 * per-100 rate from the injected premium service. When no amount is given, `MaxAmount` sums the
 * plan premium and the premiums of any Term or DAB riders on the same policy. `Term`, `Ppt` and
 * `IsAvailable` apply an entry age band of 18 to 50 and a maturity age of 60. The validator finds
 * this rider, and the Critical Illness rider it requires, in the policy's rider list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    public class CiPwbRider : IRider
    {
        private IRiderBasicPremiumService _premiumService;

        /// <summary>
        /// Holds new DAB and Term rider instances, built in the constructor and exposed through
        /// `DependentOn`; the Term rider gets the same premium service this rider uses.
        /// </summary>
        private IList<IRider> _dependentOn = new List<IRider>();
        public CiPwbRider(IRiderBasicPremiumService premiumService)
        {
            _premiumService = premiumService;
            _dependentOn.Add(new DabRider());
            _dependentOn.Add(new TermRider(_premiumService));
        }

        public virtual int Id => Constants.CiPwbRiderId;
        public virtual string ShortName => "CiPwb";
        public virtual string Name => "Critical Illness Premium Waiver Rider";

        /// <summary>
        /// The plan id is not passed on, so every plan reads the same rate row for a given age,
        /// term, ppt and gender.
        /// </summary>
        public virtual decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender)
        {
            return _premiumService.BasicPremium(Id, age, term, ppt, gender);
        }

        public virtual decimal Premium(PolicyDetail policyDetail, RiderDetail riderDetail, DateTime calculationOn)
        {
            if (policyDetail.Plan != null)
            {
                var age = Helper.Age(policyDetail.Plan.NearBirthday, riderDetail.Member.Dob, calculationOn);
                // A zero rider amount means the premium of the policy plus its Term and DAB riders
                // is used as the amount to waive. The null second argument means other policies
                // are not considered.
                var sa = riderDetail.Sa == 0 ? MaxAmount(policyDetail, null) : riderDetail.Sa;
                var basicPremium = BasicPremium(policyDetail.Plan.Id, age, riderDetail.Term, riderDetail.Ppt, policyDetail.Holder.Gender);

                // The rate is per 100 of amount; for example an amount of 12,000 at a rate of 2.5
                // gives 12,000 × 2.5 / 100 = 300.
                return (sa * basicPremium / 100m);
            }
            return 0;
        }

        public virtual int MaxMaturityAge(PolicyDetail policyDetail)
        {
            return 60;
        }

        public virtual int MinEntryAge => 18;

        public virtual int MaxEntryAge(PolicyDetail policyDetail)
        {
            return 50;
        }

        public virtual long MaxAmount(PolicyDetail policyDetail, IList<PolicyDetail> policyDetails)
        {
            // Starts from the plan's own premium and adds only the riders whose premiums this
            // rider waives.
            var maxPw = policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
            foreach (var rd in policyDetail.Riders)
            {
                if (rd.Rider.Id == Constants.TermRiderId || rd.Rider.Id == Constants.DabRiderId)
                {
                    // A rider premium of zero is treated as not yet calculated, so it is computed
                    // at the policy's date of commencement.
                    var riderPremium = rd.Premium == 0 ? rd.Rider.Premium(policyDetail, rd, policyDetail.Doc) : rd.Premium;
                    maxPw += riderPremium;
                }
            }

            // Rounds to whole units because the amount is returned as a long; the `policyDetails`
            // argument is not read.
            return (long)Math.Round(maxPw, 0);
        }

        public virtual long MinAmount(PolicyDetail policyDetail)
        {
            return 1;
        }

        public virtual int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 1;
        }

        public int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && member != null)
            {
                // The minimum age of 18 is tested on age last birthday, but the maximum entry age
                // uses the plan's own near-birthday setting.
                var memberAge = Helper.Age(false, member.Dob, calculationOn);

                if (memberAge < 18)
                    return 0;

                memberAge = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);

                if (memberAge > MaxEntryAge(policyDetail))
                    return 0;

                int term;

                // Plan 149 takes the rider term from the premium paying term, plan 178 from the
                // accumulation term, and every other plan from the policy term.
                if (policyDetail.Plan.Id == 149)
                    term = policyDetail.Ppt;
                else if (policyDetail.Plan.Id == 178)
                    term = policyDetail.AccumulationTerm;
                else
                    term = policyDetail.Term;

                // A term that would carry the member past 60 makes the rider unavailable rather
                // than shortening it. For example, age 41 with a 20-year term gives 61 and returns
                // 0, while age 40 returns 20.
                if (memberAge + term > MaxMaturityAge(policyDetail))
                    return 0;

                return Math.Min(term, MaxMaturityAge(policyDetail) - memberAge);
            }
            return 0;
        }

        public int Ppt(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && member != null)
            {
                var memberAge = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);
                // Caps the paying term at the years left to age 60; for example ppt 25 at age 40
                // gives 20.
                return Math.Min(policyDetail.Ppt, MaxMaturityAge(policyDetail) - memberAge);
            }
            return 0;
        }

        public bool IsAvailable(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (Term(policyDetail, member, calculationOn) <= 0)
            {
                return false;
            }

            // A paying term of 1 or less is rejected, so a single-payment ppt makes the rider
            // unavailable.
            if (Ppt(policyDetail, member, calculationOn) <= 1)
            {
                return false;
            }

            // The base policy amount must be at least 50,000 and a multiple of 10,000; for example
            // 55,000 fails.
            if (policyDetail.Sa < 50000 || policyDetail.Sa % 10000 != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each access creates a new validator, so the rider details cached inside one validator
        /// last only as long as that instance.
        /// </summary>
        public virtual EntityValidatorBase<PolicyDetail> Validator => new CiPwbRiderValidator();

        public virtual IList<IRider> DependentOn => _dependentOn;
        public virtual bool AllowMultipleInOnePolicy => false;

        public virtual Member Member(PolicyDetail policyDetail)
        {
            return policyDetail.Holder;
        }

        public virtual long RiskCover(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            return 0;
        }

        public IList<SucRecord> Suc(PolicyDetail policyDetail, RiderDetail riderDetail)
        {
            return new List<SucRecord>();
        }
    }

    public class CiPwbRiderValidator : EntityValidatorBase<PolicyDetail>
    {
        private RiderDetail _ciRiderDetail;
        private RiderDetail _riderDetail;
        public CiPwbRiderValidator()
        {
            // Each rule is registered under a key together with its message and the "CiPwb" group
            // tag. All rules read the rider through `RiderDetail`, so they look at the first CiPwb
            // rider on the policy.
            AddValidation("CiMinAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => Helper.Age(false, RiderDetail(x).Member.Dob, x.Doc) >= RiderDetail(x).Rider.MinEntryAge),
                "Age at entry for Critical Illness Rider must be >= 18 years last birthday", "CiPwb"));

            AddValidation("CiMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => Helper.Age(x.Plan.NearBirthday, RiderDetail(x).Member.Dob, x.Doc) <= RiderDetail(x).Rider.MaxEntryAge(x)), 
                "Age at entry for Critical Illness Rider must be <= 50 Near Birthday", "CiPwb"));

            // Either policy term or accumulation term is allowed, to match the term choice for
            // plan 178, and for plan 149 the ppt is allowed as well.
            AddValidation("CiPlanTermAndRiderTermMustMatch", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => RiderDetail(x).Term == x.Term || RiderDetail(x).Term == x.AccumulationTerm || (x.Plan.Id == 149 && RiderDetail(x).Term == x.Ppt)),
                "Critical Illness Rider Term must be equal to Policy Term", "CiPwb"));

            // The specifications are joined with `|`, and the message lists the term ranges they
            // cover for regular, limited and single payment.
            AddValidation("CiRiderTermWithValidTerm",
                new ValidationRule<PolicyDetail>(CiRiderSpecifications.RegularPptWithTerm10To35()
                | CiRiderSpecifications.LimitedPpt()
                | CiRiderSpecifications.SinglePptWithTerm5To35()
                | CiRiderSpecifications.AccumulationSameAsPpt()
                | CiRiderSpecifications.AccumulationWithSinglePpt(),
                "Critical Illness Rider Term must be between 10 & 35 for Regular Payment Policies, 15,20,25 for Limited Payment & between 5 & 35 for single premium", "CiPwb"));

            AddValidation("CiRiderValidPpt", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => RiderDetail(x).Ppt == x.Ppt),
                "Critical Illness Rider Ppt must be equal to Policy Ppt", "CiPwb"));

            // This rule requires a Critical Illness rider (`CiRiderId`), not a CiPwb rider, to be
            // on the same policy.
            AddValidation("CiPwbOtherRidersRequired", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => CiRiderDetail(x) != null),
                "Critical Illness Premium Waiver Rider can be selected only when Critical Illness Rider is selected", "CiPwb"));
        }

        /// <summary>
        /// Finds the first rider with the CiPwb id and caches it in the field. Later calls on the
        /// same validator return the cached detail without searching the list again.
        /// </summary>
        private RiderDetail RiderDetail(PolicyDetail policyDetail)
        {
            if (_riderDetail == null)
            {
                foreach (var riderDetail in policyDetail.Riders)
                {
                    if (riderDetail.Rider.Id == Constants.CiPwbRiderId)
                    {
                        _riderDetail = riderDetail;
                        break;
                    }
                }
            }
            return _riderDetail;
        }

        /// <summary>
        /// Works like `RiderDetail`, but looks up the Critical Illness rider; the result is null
        /// when no such rider is on the policy.
        /// </summary>
        private RiderDetail CiRiderDetail(PolicyDetail policyDetail)
        {
            if (_ciRiderDetail == null)
            {
                foreach (var riderDetail in policyDetail.Riders)
                {
                    if (riderDetail.Rider.Id == Constants.CiRiderId)
                    {
                        _ciRiderDetail = riderDetail;
                        break;
                    }
                }
            }
            return _ciRiderDetail;
        }
    }
}
