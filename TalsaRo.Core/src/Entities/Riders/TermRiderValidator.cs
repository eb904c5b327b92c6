/*
 * Validates the term rider attached to a policy: the member's entry age, the rider's term and Ppt
 * against the policy, an allowed term and Ppt combination, and the rider's sum assured bounds and
 * multiple. Most rules reach the rider through TermRiderDetail, which keeps its result in two
 * fields between rule evaluations, so one validator instance carries state from rule to rule.
 * Plans implementing IHealth skip the term-match and Ppt-match rules.
 */
using TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Core.Entities.Riders
{
    public class TermRiderValidator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Written only by TermRiderDetail.
        /// </summary>
        private RiderDetail _termRiderDetail;
        private PolicyDetail _termRiderPolicy;
        public TermRiderValidator()
        {
            // The minimum age passes false as the near-birthday flag to Helper.Age, while TrMaxAge
            // passes the plan's NearBirthday, so the two limits can be measured on different ages
            // for the same member.
            AddValidation("TrMinAge", new ValidationRule<PolicyDetail>(x => Helpers.Helper.Age(false,TermRiderDetail(x).Member.Dob, x.Doc) >= TermRiderDetail(x).Rider.MinEntryAge, "Age at entry for Term Rider must be >= 18 years last birthday", "TermRider"));
            AddValidation("TrMaxAge", new ValidationRule<PolicyDetail>(x => Helpers.Helper.Age(x.Plan.NearBirthday,TermRiderDetail(x).Member.Dob, x.Doc) <= TermRiderDetail(x).Rider.MaxEntryAge(x), "Age at entry for Term Rider must be <= 50 Near Birthday", "TermRider"));
            // The rider term may match either the policy term or its accumulation term.
            AddValidation("TrPlanTermAndRiderTermMustMatch", new ValidationRule<PolicyDetail>(x => TermRiderDetail(x).Term == x.Term || TermRiderDetail(x).Term == x.AccumulationTerm || x.Plan is Plans.IHealth, "Rider Term must be equal to Policy Term", "Term"));
            // These specifications test the policy's own Term, Ppt and AccumulationTerm rather
            // than the rider's values, and they are joined with Specification's | operator.
            AddValidation("TrRiderTermWithValidTerm", new ValidationRule<PolicyDetail>(TermRiderSpecifications.RegularPptWithTerm10To35() |
                                                                                       TermRiderSpecifications.LimitedPpt() |
                                                                                       TermRiderSpecifications.SinglePptWithTerm5To35() |
                                                                                       TermRiderSpecifications.AccumulationSameAsPpt() |
                                                                                       TermRiderSpecifications.AccumulationWithSinglePpt(), "Rider Term must be between 10 & 35 for Regular Payment Policies, 15,20,25 for Limited Payment & between 5 & 35 for single premium", "TermRider"));
            AddValidation("TrRiderValidPpt", new ValidationRule<PolicyDetail>(x => TermRiderDetail(x).Ppt == x.Ppt || x.Plan is Plans.IHealth, "Term Rider Ppt must be equal to Policy Ppt", "TermRider"));

            #region Sa & Multiplier Related

          
            // The rider sum assured may equal the policy's but not exceed it.
            AddValidation("TrRiderSaLessThanMainSa", new ValidationRule<PolicyDetail>(x => x.Sa >= TermRiderDetail(x).Sa, "Term Rider Sa must be <= Plan Sa Amount", "Tr"));
            // A fixed floor of 100000 that does not depend on the plan.
            AddValidation("TrMinRiderSa", new ValidationRule<PolicyDetail>((x => TermRiderDetail(x).Sa >= 100000), "Term Rider Sa must be >= 100000", "Tr"));
            // The divisor comes from the rider's own SaMultipleOf for this policy.
            AddValidation("TrRiderSaMultipleOf", new ValidationRule<PolicyDetail>(x => TermRiderDetail(x).Sa % TermRiderDetail(x).Rider.SaMultipleOf(x) == 0, "Term Rider Sa must be multiple of Plan SA Multiplier", "Tr"));
            #endregion


        }
        /// <summary>
        /// Finds the first rider whose Id matches Constants.TermRiderId. The result is cached for
        /// the policy last passed in, and is looked up again when a different policy is passed.
        /// Returns null if no such rider exists, and every rule that dereferences
        /// it will then throw.
        /// </summary>
        private RiderDetail TermRiderDetail(PolicyDetail policyDetail)
        {
            // The comparison is by reference, so a different PolicyDetail object with identical
            // data still triggers a fresh scan.
            if (!ReferenceEquals(_termRiderPolicy, policyDetail))
            {
                _termRiderPolicy = policyDetail;
                _termRiderDetail = null;
            }
            // A previous scan that found nothing is repeated, so a null result is never kept.
            if (_termRiderDetail == null)
            {
                foreach (RiderDetail rd in policyDetail.Riders)
                {
                    // The first matching rider wins and any later duplicates are ignored.
                    if (rd.Rider.Id == Constants.TermRiderId)
                    {
                        _termRiderDetail = rd;
                        break;
                    }
                }
            }

            return _termRiderDetail;
        }

        private bool RegularPpt(int term,int ppt)
        {
            return term == ppt;
        }

        private bool SinglePpt(int term, int ppt)
        {
            return ppt == 1;
        }

        private bool LimitedPpt(int term,int ppt)
        {
            
            return !RegularPpt(term,ppt) && !SinglePpt(term,ppt);
        }

    }
}
