/*
 * Prices and checks eligibility for a critical illness rider whose cover amount is capped at
 * 2,500,000 for each policy set. `BasicPremium` maps some plan ids onto other plan ids before
 * reading a per-1,000 rate. `Premium` adds the plan's mode rebate to that rate and spreads the
 * yearly amount over the instalments of the payment mode. `Term`, `Ppt` and `MaxAmount` together
 * decide `IsAvailable`. The entry age band is 18 to 65, and some plans use a lower ceiling that
 * depends on the ppt. The validator checks one rider on a policy for entry age, term, ppt and
 * amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Riders
{
    public class CinRider : IRider
    {
        private IRiderBasicPremiumService _premiumService;
        private IList<IRider> _dependentOn = new List<IRider>();

        public CinRider(IRiderBasicPremiumService premiumService)
        {
            _premiumService = premiumService;
        }

        public virtual int Id => Constants.CinRiderId;
        public virtual string ShortName => "Cin";
        public virtual string Name => "New Critical Illness Rider";

        /// <summary>
        /// Several plans share another plan's rate rows: 814, 815, 838, 914 and 915 all read plan
        /// 814, and each of 920, 921, 936, 945, 947 and 948 reads the id that is 100 lower. Plan
        /// 860 and any unlisted plan read their own id.
        /// </summary>
        public virtual decimal BasicPremium(int planId, int age, int term, int ppt, Gender gender)
        {
            if (planId == 814 || planId == 815 || planId == 838 || planId == 915 || planId == 914)
            {
                return _premiumService.BasicPremium(Id, 814, age, term, ppt, gender);
            }
            
            if (planId == 945)
            {
                return _premiumService.BasicPremium(Id, 845, age, term, ppt, gender);
            }

            if (planId == 936)
            {
                return _premiumService.BasicPremium(Id, 836, age, term, ppt, gender);
            }

            if (planId == 920)
            {
                return _premiumService.BasicPremium(Id, 820, age, term, ppt, gender);
            }

            if (planId == 921)
            {
                return _premiumService.BasicPremium(Id, 821, age, term, ppt, gender);
            }

            if (planId == 947)
            {
                return _premiumService.BasicPremium(Id, 847, age, term, ppt, gender);
            }

            if (planId == 948)
            {
                return _premiumService.BasicPremium(Id, 848, age, term, ppt, gender);
            }

            if (planId == 860)
            {
                return _premiumService.BasicPremium(Id, 860, age, term, ppt, gender);
            }

            return _premiumService.BasicPremium(Id, planId, age, term, ppt, gender);
        }

        public virtual decimal Premium(PolicyDetail policyDetail, RiderDetail riderDetail, DateTime calculationOn)
        {
            if (policyDetail.Plan != null)
            {
                var age = Helper.Age(policyDetail.Plan.NearBirthday, riderDetail.Member.Dob, calculationOn);
                var basicPremium = BasicPremium(policyDetail.Plan.Id, age, riderDetail.Term, riderDetail.Ppt, policyDetail.Holder.Gender);
                // The large-amount rebate method returns zero, so only the mode rebate changes the
                // rate here.
                var largeSaRebate = LargeSaRebate(basicPremium, riderDetail.Sa, policyDetail.Mode, calculationOn);
                var modeRebate = ModeRebate(basicPremium, policyDetail, calculationOn);

                basicPremium = basicPremium + largeSaRebate + modeRebate;

                // The rate is per 1,000 of amount for a year. For example, an amount of 500,000 at
                // an adjusted rate of 2.0 gives 1,000 a year, which is then divided by the number
                // of instalments the mode gives.
                return ((riderDetail.Sa * basicPremium / 1000m) / Helper.InstallmentInMode(policyDetail.Mode));
            }
            return 0m;
        }

        public virtual int MaxMaturityAge(PolicyDetail policyDetail)
        {
            return 75;
        }

        public virtual int MinEntryAge => 18;

        public virtual int MaxEntryAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Plan != null)
            {
                // For plans 845 and 945 the ceiling drops as ppt rises, so entry age plus ppt
                // stays at 70: ppt 15 gives 55 and ppt 30 gives 40. Any other ppt, or any other
                // plan, falls back to 65.
                if (policyDetail.Plan.Id == 845 || policyDetail.Plan.Id == 945)
                {
                    if (policyDetail.Ppt == 15)
                        return 55;

                    if (policyDetail.Ppt == 20)
                        return 50;

                    if (policyDetail.Ppt == 25)
                        return 45;

                    if (policyDetail.Ppt == 30)
                        return 40;
                }
            }
            return 65;
        }

        public virtual long MaxAmount(PolicyDetail policyDetail, IList<PolicyDetail> policyDetails)
        {
            long maxSa = 0;
            long totalUsedSa = 0;
            if (policyDetails != null)
            {
                // Adds up the amounts of this same rider object on every other policy in the list.
                // Because `rd.Rider == this` compares references, a policy holding a different
                // `CinRider` instance is not counted.
                foreach (var pd in policyDetails)
                {
                    if (pd != policyDetail && pd.Riders != null)
                    {
                        foreach (var rd in pd.Riders)
                        {
                            if (rd.Rider == this)
                            {
                                totalUsedSa += rd.Sa;
                            }
                        }
                    }
                }
            }

            if (policyDetail == null || policyDetail.Plan == null)
                return 0;

            if (policyDetail.Sa < MinAmount(policyDetail))
            {
                maxSa = 0;
            }
            else
            {
                // Remaining cover is the 2,500,000 cap less the amount already used, but no more
                // than the base policy amount. For example, 2,000,000 used with a policy amount of
                // 1,000,000 leaves 500,000.
                var remainingSa = Math.Min(2500000 - totalUsedSa, policyDetail.Sa);
                // An amount that is not a multiple of the plan's step gives 0 instead of being
                // rounded down.
                if (remainingSa % SaMultipleOf(policyDetail) == 0)
                {
                    maxSa = remainingSa;
                }
                else
                {
                    maxSa = 0;
                }
            }

            // Clamps a negative remainder to zero; for example 3,000,000 already used gives
            // -500,000, which passes the multiple check and ends here as 0.
            return Math.Max(0, maxSa);
        }

        public virtual long MinAmount(PolicyDetail policyDetail)
        {
            return 100000;
        }

        public virtual int SaMultipleOf(PolicyDetail policyDetail)
        {
            // Uses the base plan's step so the rider amount moves in the same increments as the
            // plan; 100,000 is returned only when there is no plan.
            if (policyDetail != null && policyDetail.Plan != null)
            {
                return policyDetail.Plan.SaMultipleOf(policyDetail);
            }
            return 100000;
        }

        public int Term(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null && member != null)
            {
                // Plan 863 with a single payment (ppt 1) never offers this rider.
                if (policyDetail.Plan.Id == 863 && policyDetail.Ppt == 1)
                {
                    return 0;
                }

                var memberAge = Helper.Age(false, member.Dob, calculationOn);

                if (memberAge < 18)
                    return 0;

                memberAge = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);

                if (memberAge > MaxEntryAge(policyDetail))
                    return 0;

                var term = 0;

                // When term equals ppt the rider term is the policy term held between 5 and 35.
                // Plans 845 and 945 otherwise take the years left to 75, capped at 35. Any other
                // plan holds the policy term between 10 and 35.
                if (policyDetail.Term == policyDetail.Ppt)
                    term = Math.Max(5, Math.Min(policyDetail.Term, 35));
                else if (policyDetail.Plan.Id == 845 || policyDetail.Plan.Id == 945)
                    term = Math.Max(0, Math.Min(35, MaxMaturityAge(policyDetail) - memberAge));
                else
                    term = Math.Max(10, Math.Min(policyDetail.Term, 35));

                // A term that ends past 75 makes the rider unavailable. For example, age 50 with a
                // 30-year regular term reaches 80 and returns 0; for plan 845 at age 45 the term
                // is min(35, 30) = 30, which reaches exactly 75 and is kept.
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
                var memberAge = Helper.Age(false, member.Dob, calculationOn);
                
                if (memberAge < 18)
                    return 0;

                memberAge = Helper.Age(policyDetail.Plan.NearBirthday, member.Dob, calculationOn);

                if (memberAge > MaxEntryAge(policyDetail))
                    return 0;

                var ppt = 0;
                // The paying term is raised to at least 5. A regular policy is capped at 35, and a
                // limited one at one year less than the policy term; for example term 20 with ppt
                // 10 gives 10.
                if (policyDetail.Term == policyDetail.Ppt)
                    ppt = Math.Max(5, Math.Min(policyDetail.Ppt, 35));
                else
                    ppt = Math.Max(5, Math.Min(policyDetail.Ppt, policyDetail.Term - 1));

                return ppt;
            }
            return 0;
        }

        public bool IsAvailable(PolicyDetail policyDetail, Member member, DateTime calculationOn)
        {
            if (Term(policyDetail, member, calculationOn) <= 0)
            {
                return false;
            }

            if (Ppt(policyDetail, member, calculationOn) <= 0)
            {
                return false;
            }

            // Passes a null list, so cover already used on other policies does not count here.
            // Only the base amount and its multiple decide this step.
            if (MaxAmount(policyDetail, null) < MinAmount(policyDetail))
            {
                return false;
            }

            return true;
        }

        public virtual EntityValidatorBase<PolicyDetail> Validator => new CinRiderValidator();

        private decimal LargeSaRebate(decimal basicPremium, long riderSa, Mode mode, DateTime calculationOn)
        {
            return 0.0m;
        }

        private decimal ModeRebate(decimal basicPremium, PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail != null && policyDetail.Plan != null)
            {
                // The rebate is the base rate times the plan's mode rebate factor, so it follows
                // the sign the plan returns.
                return basicPremium * policyDetail.Plan.ModeRebate(policyDetail, calculationOn);
            }
            return 0.0m;
        }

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

    public class CinRiderValidator : EntityValidatorBase<PolicyDetail>
    {
        private RiderDetail _cinRiderDetail;
        public CinRiderValidator()
        {
            // Each rule reads the first `Cin` rider on the policy through `RiderDetail`, and the
            // maximum-age rule uses the plan-specific ceiling from `MaxEntryAge`.
            AddValidation("CinMinAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => Helper.Age(false, RiderDetail(x).Member.Dob, x.Doc) >= RiderDetail(x).Rider.MinEntryAge),
                "Age at entry for New Critical Illness Rider must be >= 18 years last birthday", "Cin"));

            AddValidation("CinMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => Helper.Age(x.Plan.NearBirthday, RiderDetail(x).Member.Dob, x.Doc) <= RiderDetail(x).Rider.MaxEntryAge(x)), 
                "Age at entry for New Critical Illness Rider must be <= 65 Near Birthday", "Cin"));

            AddValidation("CinPlanTermAndRiderTermMustMatch", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsRiderTermValid(x)),
                "New Critical Illness Rider Term must be equal to Policy Term or betweeen 5-35 years for regular premium policies & 10-35 for limited premium policies", "Cin"));

            AddValidation("CiRiderValidPpt", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsRiderPptValid(x)),
                "New Critical Illness Rider Ppt must be equal to Policy Ppt & must be between 5-35 for regualr premium policies & 5 to (Policy Term - 1) for limited premium policies", "Cin"));

            // Together with the next two rules, this limits the rider amount to at most the base
            // amount, to between 100,000 and 2,500,000, and to a multiple of the plan's step.
            AddValidation("CiRiderSaLessThanMainSa", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= RiderDetail(x).Sa),
                "New Critical Illness Rider Sa must be <= Plan Sa Amount", "Cin"));

            AddValidation("CiMinRiderSa", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => RiderDetail(x).Sa >= 100000 && RiderDetail(x).Sa <= 2500000),
                "New Critical Illness Rider Sa must be between 1,00,000 and 25,00,000", "Cin"));

            AddValidation("CiRiderSaMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => RiderDetail(x).Sa % x.Plan.SaMultipleOf(x) == 0),
                "New Critical Illness Rider Sa must be in same multiples as in allowed under base plan", "Cin"));
        }

        /// <summary>
        /// Caches the first rider with the `Cin` id for as long as this validator instance exists.
        /// A new instance is created by each access to `CinRider.Validator`.
        /// </summary>
        private RiderDetail RiderDetail(PolicyDetail policyDetail)
        {
            if (_cinRiderDetail == null)
            {
                foreach (var riderDetail in policyDetail.Riders)
                {
                    if (riderDetail.Rider.Id == Constants.CinRiderId)
                    {
                        _cinRiderDetail = riderDetail;
                        break;
                    }
                }
            }
            return _cinRiderDetail;
        }

        /// <summary>
        /// A term equal to the policy term must lie in 5–35 when term equals ppt, or in 10–35
        /// otherwise. A different term is accepted only for plans 845, 945 and 863, and only if the
        /// rider term plus `policyDetail.Age` is at most 75.
        /// </summary>
        private bool IsRiderTermValid(PolicyDetail policyDetail)
        {
            bool result = false;

            if (policyDetail.Term == RiderDetail(policyDetail).Term)
            {
                if (policyDetail.Term == policyDetail.Ppt)
                {
                    if (RiderDetail(policyDetail).Term >= 5 && RiderDetail(policyDetail).Term <= 35)
                    {
                        result = true;
                    }
                }
                else
                {
                    if (RiderDetail(policyDetail).Term >= 10 && RiderDetail(policyDetail).Term <= 35)
                    {
                        result = true;
                    }
                }
            }
            else if (policyDetail.Plan.Id == 845 || policyDetail.Plan.Id == 945 || policyDetail.Plan.Id == 863)
            {
                if (RiderDetail(policyDetail).Term + policyDetail.Age <= 75)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The ppt must equal the policy ppt. It must then lie in 5–35 when term equals ppt, or in
        /// 5 to term − 1 otherwise; for example term 20 accepts ppt 5 to 19.
        /// </summary>
        private bool IsRiderPptValid(PolicyDetail policyDetail)
        {
            bool result = false;

            if (policyDetail.Ppt == RiderDetail(policyDetail).Ppt)
            {
                if (policyDetail.Term == policyDetail.Ppt)
                {
                    if (RiderDetail(policyDetail).Ppt >= 5 && RiderDetail(policyDetail).Ppt <= 35)
                    {
                        result = true;
                    }
                }
                else
                {
                    if (RiderDetail(policyDetail).Ppt >= 5 && RiderDetail(policyDetail).Ppt <= policyDetail.Term - 1)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
