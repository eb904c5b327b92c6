/*
 * Checks a policy's accident-only rider against entry-age, term, premium-paying-term, sum-assured
 * and exclusivity rules. The constructor registers seven named rules with the base validator, all
 * tagged "Dab". Each rule's predicate finds the rider again through AccidentOnlyRiderDetail. The
 * rider object itself supplies the age limits, the expected term and ppt, and the maximum amount.
 * The exclusivity rule uses both lookup helpers, so it fails only when the policy holds both rider
 * ids at once.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Riders
{
    public class AccidentOnlyRiderValidator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Holds the result of the latest DabOnlyRiderDetail call only; every call overwrites it,
        /// so it carries nothing from one call to the next.
        /// </summary>
        private RiderDetail _dabRiderDetail;
        /// <summary>
        /// Holds the result of the latest AccidentOnlyRiderDetail call; it is cleared and refilled
        /// on every call.
        /// </summary>
        private RiderDetail _accidentOnlyRiderDetail;

        public AccidentOnlyRiderValidator()
        {
            // The minimum-age check passes false as Helper.Age's first argument, while the
            // maximum-age check passes the plan's NearBirthday flag, so the two bounds may measure
            // age differently for the same member.
            AddValidation("DabMinAge", 
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => Helper.Age(false, AccidentOnlyRiderDetail(x).Member.Dob, x.Doc) >= AccidentOnlyRiderDetail(x).Rider.MinEntryAge),
                    "Age at entry for Dab Rider must be >= 18 years last birthday", "Dab"));

            AddValidation("DabMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => Helper.Age(x.Plan.NearBirthday, AccidentOnlyRiderDetail(x).Member.Dob, x.Doc) <= AccidentOnlyRiderDetail(x).Rider.MaxEntryAge(x)),
                    "Age at entry for Dab Rider must be <= Plan Max Age at entry", "Dab"));

            // The rider's term must equal exactly what the rider's Term method computes for the
            // member at the policy's Doc; a shorter term fails just as a longer one does.
            AddValidation("DabValidTerm",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => AccidentOnlyRiderDetail(x).Term == AccidentOnlyRiderDetail(x).Rider.Term(x, AccidentOnlyRiderDetail(x).Member, x.Doc)),
                    "Term must be equal to Policy Term or 70 - Age at entry whichever is less", "Dab"));

            AddValidation("DabValidPpt",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => AccidentOnlyRiderDetail(x).Ppt == AccidentOnlyRiderDetail(x).Rider.Ppt(x, AccidentOnlyRiderDetail(x).Member, x.Doc)),
                    "Ppt must be equal to Policy Ppt or 70 - Age at entry whichever is less", "Dab"));

            // Passes when the rider's Sa does not exceed the policy's Sa: a rider Sa of 500000 on
            // a policy Sa of 600000 passes, while 600000 on 500000 fails.
            AddValidation("DabMinRiderSa",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Sa >= AccidentOnlyRiderDetail(x).Sa),
                    "Dab Rider Sa must be <= Plan Sa Amount", "Dab"));

            // MaxAmount is given a null list of other policies, so only this policy is considered
            // in the limit.
            AddValidation("DabMaxRiderSa",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => AccidentOnlyRiderDetail(x).Sa <= AccidentOnlyRiderDetail(x).Rider.MaxAmount(x, null)),
                    "Dab Rider Sa must be <= 50,00,000", "Dab"));

            AddValidation("OnlyOneAccidentRiderAllowed",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => DonotAllowBothRiders(x)),
                    "Accident Only Rider & Accident & Disability Benefit Rider can not be taken together", "Dab"));
        }

        /// <summary>
        /// The riders of the passed policy are searched again on every call, and the first match
        /// is returned.
        /// </summary>
        private RiderDetail AccidentOnlyRiderDetail(PolicyDetail policyDetail)
        {
            // Clearing the field first makes the search run on every call, so the result always
            // reflects the policy passed in.
            _accidentOnlyRiderDetail = null;
            if (_accidentOnlyRiderDetail == null)
            {
                // The first rider with the matching id wins and later duplicates are ignored; if
                // none matches, null is returned.
                foreach (var riderDetail in policyDetail.Riders)
                {
                    if (riderDetail.Rider.Id == Constants.AccidentRiderId)
                    {
                        _accidentOnlyRiderDetail = riderDetail;
                        break;
                    }
                }
            }

            return _accidentOnlyRiderDetail;
        }

        private RiderDetail DabOnlyRiderDetail(PolicyDetail policyDetail)
        {
            _dabRiderDetail = null;
            if (_dabRiderDetail == null)
            {
                foreach (var riderDetail in policyDetail.Riders)
                {
                    if (riderDetail.Rider.Id == Constants.DabRiderId)
                    {
                        _dabRiderDetail = riderDetail;
                        break;
                    }
                }
            }

            return _dabRiderDetail;
        }

        /// <summary>
        /// Returns true, which lets the rule pass, unless both riders are present. With only the
        /// accident-only rider, or with neither rider, it returns true; with both riders it returns
        /// false.
        /// </summary>
        private bool DonotAllowBothRiders(PolicyDetail policyDetail)
        {
            var bothRidersAllowed = true;

            if (DabOnlyRiderDetail(policyDetail) != null && AccidentOnlyRiderDetail(policyDetail) != null)
                bothRidersAllowed = false;;

            return bothRidersAllowed;
        }
    }
}
