/*
 * Checks a policy that carries the new term rider against rules on entry age, term, premium-paying
 * term and sum assured. The constructor registers eight named rules with the base validator. Each
 * rule's predicate calls TermRiderDetail to find the rider in the policy's rider list, then
 * compares the rider's fields with the policy's. Each call to TermRiderDetail rescans the rider
 * list.
 */
namespace TalsaRo.Core.Entities.Riders
{
    #region


    using DomainBase;
    using Helpers;
    using Plans;
    using Rules;
    using Specifications;

    #endregion

    public class TermRiderNewValidator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Overwritten at the start of every TermRiderDetail call, so it only holds the latest
        /// lookup's result.
        /// </summary>
        private RiderDetail _termRiderDetail;

        public TermRiderNewValidator()
        {
            // Passes when the member's age at the policy's Doc is at least the rider's
            // MinEntryAge. The plan's NearBirthday flag becomes Helper.Age's first argument, and
            // the two branches are otherwise identical.
            AddValidation(
                "TrMinAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Plan.NearBirthday
                                 ? Helper.Age(true, TermRiderDetail(x).Member.Dob, x.Doc) >= TermRiderDetail(x).Rider.MinEntryAge
                                 : Helper.Age(false, TermRiderDetail(x).Member.Dob, x.Doc) >= TermRiderDetail(x).Rider.MinEntryAge),
                    "Age at entry for Term Rider must be >= 18 years last birthday",
                    "TermRider"));

            // Uses the same age calculation as TrMinAge, but the upper bound comes from
            // MaxEntryAge evaluated against the whole policy.
            AddValidation(
                "TrMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Plan.NearBirthday
                                 ? Helper.Age(true, TermRiderDetail(x).Member.Dob, x.Doc) <= TermRiderDetail(x).Rider.MaxEntryAge(x)
                                 : Helper.Age(false, TermRiderDetail(x).Member.Dob, x.Doc) <= TermRiderDetail(x).Rider.MaxEntryAge(x)),
                    "Age at entry for Term Rider must be <= 60 Near Birthday",
                    "TermRider"));

            // Because && binds tighter than ||, the accumulation-term clause applies only to
            // IHealth plans. Plans with Id 845, 945 or 863 pass whatever their terms are.
            AddValidation(
                "TrPlanTermAndRiderTermMustMatch",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => TermRiderDetail(x).Term == x.Term
                             || TermRiderDetail(x).Term == x.AccumulationTerm && x.Plan is IHealth
                             || x.Plan.Id == 845 || x.Plan.Id == 945 || x.Plan.Id == 863),
                    "Rider Term must be equal to Policy Term",
                    "Term"));

            // The five term specifications are joined with the Specification | operator into one
            // rule that reports a single message.
            AddValidation(
                "TrRiderTermWithValidTerm",
                new ValidationRule<PolicyDetail>(
                    TermRiderSpecifications.RegularPptWithTerm5To35() | TermRiderSpecifications.LimitedPptWithTerm10To35()
                                                                      | TermRiderSpecifications.SinglePptWithTerm5To35()
                                                                      | TermRiderSpecifications.AccumulationSameAsPpt()
                                                                      | TermRiderSpecifications.AccumulationWithSinglePpt(),
                    "Rider Term must be between 5 & 35 for Regular Payment & Single Premium Policies and 10 to 35 for Limited Premium Policy",
                    "TermRider"));

            // Health plans pass whatever the rider's Ppt is.
            AddValidation(
                "TrRiderValidPpt",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => TermRiderDetail(x).Ppt == x.Ppt || x.Plan is IHealth),
                    "Term Rider Ppt must be equal to Policy Ppt",
                    "TermRider"));

            // Equal sums assured pass; only a rider Sa above the policy Sa fails.
            AddValidation(
                "TrRiderSaLessThanMainSa",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa >= TermRiderDetail(x).Sa),
                    "Term Rider Sa must be <= Plan Sa Amount",
                    "Tr"));

            // 1_00_000 is 100000 written with digit separators, so 100000 passes and 99999 fails.
            AddValidation(
                "TrMinRiderSa",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => TermRiderDetail(x).Sa >= 1_00_000),
                    "Term Rider Sa must be >= 100000",
                    "Tr"));

            // With a SaMultipleOf of 50000, for example, a rider Sa of 150000 leaves remainder 0
            // and passes, while 120000 leaves 20000 and fails.
            AddValidation(
                "TrRiderSaMultipleOf",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => TermRiderDetail(x).Sa % TermRiderDetail(x).Rider.SaMultipleOf(x) == 0),
                    "Term Rider Sa must be multiple of Plan SA Multiplier",
                    "Tr"));
        }

        /// <summary>
        /// Finds the rider of the given policy on each call. Returns null when no rider has
        /// Constants.TermRiderNewId, and then every rule that reads the result throws.
        /// </summary>
        RiderDetail TermRiderDetail(PolicyDetail policyDetail)
        {
            // Reset first, so a policy without the rider yields null rather than a rider found for
            // an earlier policy.
            _termRiderDetail = null;
            foreach (RiderDetail riderDetail in policyDetail.Riders)
                if (riderDetail.Rider.Id == Constants.TermRiderNewId)
                {
                    _termRiderDetail = riderDetail;
                    break;
                }
            // If several riders carry the id, the break makes the first one in list order the
            // result.
            return _termRiderDetail;
        }

        bool RegularPpt(int term, int ppt)
        {
            return term == ppt;
        }

        /// <summary>
        /// The term is ignored, so term 1 with ppt 1 counts as both regular and single.
        /// </summary>
        bool SinglePpt(int term, int ppt)
        {
            return ppt == 1;
        }

        /// <summary>
        /// Any ppt equal neither to the term nor to 1 counts as limited. For example, term 20 with
        /// ppt 10 is limited, while term 20 with ppt 20 is not.
        /// </summary>
        bool LimitedPpt(int term, int ppt)
        {
            return !RegularPpt(term, ppt) && !SinglePpt(term, ppt);
        }
    }
}
