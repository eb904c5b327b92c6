/*
 * Prices a critical illness rider and decides whether it can be attached to a policy. CiRider
 * takes a rate from the injected premium service, applies flat sum-assured and mode adjustments,
 * and works out the rider's term, payment term and largest sum assured from the member's age and
 * the plan's term fields. IsAvailable chains Term, Ppt and MaxAmount, so the rider is hidden if
 * any of them gives zero or too little. CiRiderValidator registers named rules against a
 * PolicyDetail, finding the rider entry by the shared rider id. CiRiderSpecifications supplies the
 * term and payment-term patterns that one of those rules combines.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    public class CiRider : IRider
    {
        /// <summary>
        /// Source of the per-thousand base rate, set once by the constructor and used only by
        /// BasicPremium.
        /// </summary>
        private IRiderBasicPremiumService _premiumService;
        /// <summary>
        /// Starts empty. DependentOn hands out this same list instance, so any change a caller
        /// makes to it stays on this rider.
        /// </summary>
        private IList<IRider> _dependentOn = new List<IRider>();

        public CiRider(IRiderBasicPremiumService premiumService)
        {
            _premiumService = premiumService;
        }

        /// <summary>
        /// CiRiderValidator.RiderDetail finds this rider's entry in a policy by comparing against
        /// this same constant.
        /// </summary>
        public virtual int Id => Constants.CiRiderId;

        public virtual string ShortName => "Ci";

        public virtual string Name => "Critical Illness Rider";

        /// <summary>
        /// The rate lookup is keyed by this rider's Id. planId is accepted but not passed to the
        /// service.
        /// </summary>
        public virtual decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender)
        {
            return _premiumService.BasicPremium(Id, age, term, ppt, gender);
        }

        /// <summary>
        /// Age comes from the rider member's date of birth, using the plan's near-birthday
        /// convention, while gender is taken from the policy holder. Both adjustments are computed
        /// from the unadjusted base rate and then added to it. Example: base 10, Yly mode, Sa
        /// 100000 gives 10 - 0.2 = 9.8, and 100000 × 9.8 / 1000 = 980 before dividing by
        /// Helper.InstallmentInMode for the mode. With no plan the premium is zero.
        /// </summary>
        public virtual decimal Premium(PolicyDetail policyDetail, RiderDetail riderDetail, DateTime calculationOn)
        {
            if (policyDetail.Plan != null)
            {
                var riderAge = Helper.Age(policyDetail.Plan.NearBirthday, riderDetail.Member.Dob, calculationOn);

                var baseRate = BasicPremium(policyDetail.Plan.Id, riderAge, riderDetail.Term, riderDetail.Ppt, policyDetail.Holder.Gender);

                var largeSaRebate = LargeSaRebate(baseRate, riderDetail.Sa, policyDetail.Mode, calculationOn);

                var modeRebate = ModeRebate(baseRate, policyDetail.Mode, calculationOn);

                baseRate = baseRate + largeSaRebate + modeRebate;

                return (riderDetail.Sa * baseRate) / 1000M / Helper.InstallmentInMode(policyDetail.Mode);
            }

            return decimal.Zero;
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

        /// <summary>
        /// Caps this rider's sum assured so that it and the same rider on the other listed policies
        /// stay within 500000 in total. A value that is not a whole multiple of SaMultipleOf gives
        /// 0 instead of being rounded down. Example: others hold 300000 and the policy Sa is
        /// 250000, so min(200000, 250000) = 200000. With a policy Sa of 255000 and nothing
        /// elsewhere, 255000 % 10000 ≠ 0, so the result is 0.
        /// </summary>
        public virtual long MaxAmount(PolicyDetail policyDetail, IList<PolicyDetail> policyDetails)
        {
            var maxSa = 0L;
            var totalSa = 0L;

            if (policyDetails != null)
            {
                foreach (var p in policyDetails)
                {
                    if (p != policyDetail) //Exclude the current policy detail from our calculation
                    {
                        if (p.Riders != null)
                        {
                            foreach (var r in p.Riders)
                            {
                                // Only counts entries whose Rider compares equal to this object,
                                // not just any rider with the same id.
                                if (r.Rider == this)
                                {
                                    totalSa += r.Sa;
                                }
                            }
                        }
                    }
                }
            }

            // This check runs after the loop, so the totals are gathered even when the result ends
            // up 0.
            if (policyDetail == null || policyDetail.Plan == null) return 0L;

            if (policyDetail.Sa < MinAmount(policyDetail))
            {
                maxSa = 0L;
            }
            else
            {
                var availableSa = Math.Min(500000L - totalSa, policyDetail.Sa);
                if (availableSa % SaMultipleOf(policyDetail) == 0L)
                {
                    maxSa = availableSa;
                }
                else
                {
                    maxSa = 0L;
                }
            }
            // Handles others already holding more than 500000. For example, 520000 gives -20000,
            // which passes the multiple test and is clamped here to 0.
            return Math.Max(0L, maxSa);
        }

        public virtual long MinAmount(PolicyDetail policyDetail)
        {
            return 50000L;
        }

        public virtual int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }

        /// <summary>
        /// The minimum age is checked on age last birthday, and the maximum entry age and maturity
        /// on the plan's own age convention. Example: age 40 with a 25-year policy term gives 65
        /// &gt; 60, so 0. With a 20-year term it gives 20.
        /// </summary>
        public int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && member != null)
            {
                var memberAge = Helper.Age(false, member.Dob, calculationOn);

                if (memberAge < 18)
                {
                    return 0;
                }

                memberAge = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);

                if (memberAge > MaxEntryAge(policyDetail))
                {
                    return 0;
                }

                var policyTerm = 0;

                // Plan 149 takes the rider term from the payment term, plan 178 from the
                // accumulation term, and plan 863 with single payment gets 0, which makes the
                // rider unavailable through IsAvailable.
                if (policyDetail.Plan.Id == 149)
                {
                    policyTerm = policyDetail.Ppt;
                }
                else if (policyDetail.Plan.Id == 178)
                {
                    policyTerm = policyDetail.AccumulationTerm;
                }
                else if (policyDetail.Plan.Id == 863 && policyDetail.Ppt == 1)
                {
                    policyTerm = 0;
                }
                else
                {
                    policyTerm = policyDetail.Term;
                }

                if (memberAge + policyTerm > MaxMaturityAge(policyDetail))
                {
                    return 0;
                }
                else
                {
                    // Reaching this branch means memberAge + policyTerm ≤ 60, so the minimum is
                    // always policyTerm itself.
                    return Math.Min(policyTerm, MaxMaturityAge(policyDetail) - memberAge);
                }
            }

            return 0;
        }

        /// <summary>
        /// Payment term is shortened so payments end by the maximum maturity age. Example: age 45
        /// and policy Ppt 20 gives min(20, 15) = 15.
        /// </summary>
        public int Ppt(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && member != null)
            {
                var memberAge = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);
                return Math.Min(policyDetail.Ppt, MaxMaturityAge(policyDetail) - memberAge);
            }

            return 0;
        }

        /// <summary>
        /// Passing null as the policy list means no other policies' rider amounts are counted. This
        /// check therefore fails only when the policy's own Sa is below 50000, not a multiple of
        /// 10000, or the plan is missing.
        /// </summary>
        public bool IsAvailable(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (Term(policyDetail, member, calculationOn) <= 0) return false;

            if (Ppt(policyDetail, member, calculationOn) <= 0) return false;

            if (MaxAmount(policyDetail, null) < MinAmount(policyDetail)) return false;

            return true;
        }

        /// <summary>
        /// A new validator is built on every access, so its cached rider entry never carries over
        /// from an earlier validation.
        /// </summary>
        public virtual EntityValidatorBase<PolicyDetail> Validator => new CiRiderValidator();

        /// <summary>
        /// The rebate is a flat amount per thousand added to the rate, not a percentage, and it
        /// applies only to single premium. Example: Sa 150000 gives -0.25, and Sa 200000 or more
        /// gives -0.5.
        /// </summary>
        private decimal LargeSaRebate(decimal basicPremium, long riderSa, Mode mode, DateTime calculationOn)
        {
            var rebate = 0M;

            if (mode == Mode.Single)
            {
                if (riderSa < 100000L)
                {
                    rebate = 0.00M;
                }
                else if (riderSa >= 100000L && riderSa < 200000L)
                {
                    rebate = -0.25M;
                }
                else if (riderSa >= 200000L)
                {
                    rebate = -0.5M;
                }
            }
            else
            {
                rebate = 0.00M;
            }

            return rebate;
        }

        /// <summary>
        /// Yearly and half-yearly payments lower the rate by 2% and 1%, monthly raises it by 5%,
        /// and every other mode, including Single, leaves it unchanged.
        /// </summary>
        private decimal ModeRebate(decimal basicPremium, Mode mode, DateTime calculationOn)
        {
            var rebate = 0M;

            if (mode == Mode.Yly)
            {
                rebate = -(basicPremium * 0.02M);
            }
            else if (mode == Mode.Hly)
            {
                rebate = -(basicPremium * 0.01M);
            }
            else if (mode == Mode.Mly)
            {
                rebate = basicPremium * 0.05M;
            }

            return rebate;
        }

        public virtual IList<IRider> DependentOn => _dependentOn;

        public virtual bool AllowMultipleInOnePolicy => false;

        /// <summary>
        /// The rider always covers the policy holder, not a separately named member.
        /// </summary>
        public virtual Member Member(PolicyDetail policyDetail)
        {
            return policyDetail.Holder;
        }

        public virtual long RiskCover(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// Returns a fresh empty list on each call.
        /// </summary>
        public IList<SucRecord> Suc(PolicyDetail policyDetail, RiderDetail riderDetail)
        {
            return new List<SucRecord>();
        }
    }

    public class CiRiderValidator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Filled by the first RiderDetail lookup and then reused for every rule this instance
        /// evaluates.
        /// </summary>
        private RiderDetail _ciRiderDetail;
        public CiRiderValidator()
        {
            // Compares age last birthday at the policy's Doc against the rider's own MinEntryAge,
            // so an overriding rider's value is used.
            AddValidation("CiMinAge", new ValidationRule<PolicyDetail>
                                        (new Specification<PolicyDetail>(
                                            x => Helper.Age(false, RiderDetail(x).Member.Dob, x.Doc) >= RiderDetail(x).Rider.MinEntryAge
                                        ),
                                        "Age at entry for Critical Illness Rider must be >= 18 years last birthday",
                                        "Ci"));

            AddValidation("CiMaxAge", new ValidationRule<PolicyDetail>
                                       (new Specification<PolicyDetail>(
                                           x => Helper.Age(x.Plan.NearBirthday, RiderDetail(x).Member.Dob, x.Doc) <= RiderDetail(x).Rider.MaxEntryAge(x)
                                       ),
                                       "Age at entry for Critical Illness Rider must be <= 50 Near Birthday",
                                       "Ci"));

            // Either the policy term or the accumulation term is accepted, because accumulation
            // plans take the rider term from AccumulationTerm (see Term), and for plan 149 the ppt.
            AddValidation("CiPlanTermAndRiderTermMustMatch", new ValidationRule<PolicyDetail>
                                                            (new Specification<PolicyDetail>(
                                                                x => RiderDetail(x).Term == x.Term || RiderDetail(x).Term == x.AccumulationTerm || (x.Plan.Id == 149 && RiderDetail(x).Term == x.Ppt)
                                                            ),
                                                            "Critical Illness Rider Term must be equal to Policy Term",
                                                            "Ci"));

            // The five patterns are joined with Specification's | operator into one rule.
            AddValidation("CiRiderTermWithValidTerm", new ValidationRule<PolicyDetail>
                                                            (
                                                              CiRiderSpecifications.RegularPptWithTerm10To35()
                                                              | CiRiderSpecifications.LimitedPpt()
                                                              | CiRiderSpecifications.SinglePptWithTerm5To35()
                                                              | CiRiderSpecifications.AccumulationSameAsPpt()
                                                              | CiRiderSpecifications.AccumulationWithSinglePpt(),
                                                            "Critical Illness Rider Term must be between 10 & 35 for Regular Payment Policies, 15,20,25 for Limited Payment & between 5 & 35 for single premium",
                                                            "Ci"));


            // Unlike Ppt, which may shorten the payment term for older members, this rule requires
            // the rider's payment term to equal the policy's.
            AddValidation("CiRiderValidPpt", new ValidationRule<PolicyDetail>
                                               (new Specification<PolicyDetail>(
                                                    x => RiderDetail(x).Ppt == x.Ppt
                                               ),
                                               "Critical Illness Rider Ppt must be equal to Policy Ppt",
                                               "Ci"));

            AddValidation("CiRiderSaLessThanMainSa", new ValidationRule<PolicyDetail>
                                                    (new Specification<PolicyDetail>(
                                                            x => x.Sa >= RiderDetail(x).Sa
                                                    ),
                                                    "Critical Illness Rider Sa must be <= Plan Sa Amount",
                                                    "Ci"));

            AddValidation("CiMinRiderSa", new ValidationRule<PolicyDetail>
                                            (new Specification<PolicyDetail>(x => RiderDetail(x).Sa >= 50000L
                                            ), "Critical Illness Rider Sa must be >= 50000",
                                            "Ci"));

            AddValidation("CiRiderSaMultipleOf", new ValidationRule<PolicyDetail>
                                                (new Specification<PolicyDetail>(x => RiderDetail(x).Sa % 10000L == 0L
                                                ), "Critical Illness Rider Sa must be multiple of 10000",
                                                "Ci"));
        }

        /// <summary>
        /// Returns the first rider whose Id matches the Ci rider id, or null when none does. Once
        /// set, the cached entry is returned without looking at the policy passed in.
        /// </summary>
        private RiderDetail RiderDetail(PolicyDetail policyDetail)
        {
            if (_ciRiderDetail == null)
            {
                foreach (RiderDetail d in policyDetail.Riders)
                {
                    if (d.Rider.Id == Constants.CiRiderId)
                    {
                        _ciRiderDetail = d;
                        break;
                    }
                }
            }

            return _ciRiderDetail;
        }

        private bool RegularPpt(int term, int ppt)
        {
            return term == ppt;
        }

        /// <summary>
        /// Only the payment term matters here. A Ppt of 1 counts as single whatever the term.
        /// </summary>
        private bool SinglePpt(int term, int ppt)
        {
            return ppt == 1;
        }

        /// <summary>
        /// Any payment term that is neither equal to the term nor 1, for example term 20 with Ppt
        /// 15.
        /// </summary>
        private bool LimitedPpt(int term, int ppt)
        {
            return !RegularPpt(term, ppt) && !SinglePpt(term, ppt);
        }
    }

    public static class CiRiderSpecifications
    {
        public static Specification<PolicyDetail> RegularPptWithTerm10To35()
        {
            // A Ppt of 1 is excluded even when the term is also 1, so single-premium cases fall
            // only to SinglePptWithTerm5To35.
            return new Specification<PolicyDetail>(x => x.Term == x.Ppt && x.Ppt != 1 && (x.Term >= 10 && x.Term <= 35));
        }

        public static Specification<PolicyDetail> SinglePptWithTerm5To35()
        {
            return new Specification<PolicyDetail>(x => (x.Ppt == 1) && (x.Term >= 5 && x.Term <= 35));
        }

        public static Specification<PolicyDetail> LimitedPpt()
        {
            // Example: term 20 with Ppt 10 passes. Term 30 with Ppt 10 fails because only 15, 20
            // and 25 are allowed.
            return new Specification<PolicyDetail>(x => (x.Term != x.Ppt) && (x.Ppt != 1) && (x.Term == 15 || x.Term == 20 || x.Term == 25));
        }

        public static Specification<PolicyDetail> AccumulationSameAsPpt()
        {
            // Requires a non-zero accumulation term equal to Ppt, with Ppt other than 1 and 6.
            // Example: accumulation 10 with Ppt 10 passes.
            return new Specification<PolicyDetail>(x => (x.AccumulationTerm == x.Ppt && x.AccumulationTerm != 0) && (x.Ppt != 1 && x.Ppt != 6));
        }

        public static Specification<PolicyDetail> AccumulationWithSinglePpt()
        {
            // Covers Ppt 1 or 6 with an accumulation term of 10, 15 or 20 that differs from Ppt.
            // Example: Ppt 6 with accumulation 15 passes, while Ppt 6 with accumulation 6 fails
            // both accumulation patterns.
            return new Specification<PolicyDetail>(x => (x.AccumulationTerm != x.Ppt && x.AccumulationTerm != 0) && (x.Ppt == 1 || x.Ppt == 6) && (x.AccumulationTerm == 10 || x.AccumulationTerm == 15 || x.AccumulationTerm == 20));
        }

    }
}
