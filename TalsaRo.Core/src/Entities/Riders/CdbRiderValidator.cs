/*
 * Checks a policy's congenital disability rider on entry ages, term, premium-paying term and sum
 * assured, finding the rider through RiderDetail. The age rules read their limits from the rider
 * object. The term, ppt and amount rules use the fixed numbers 40, 50000 and 5000, together with
 * the policy's stored Age. The rider found is kept in a field for the rest of the validator's
 * life.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Riders
{
    public class CdbRiderValidator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Once set, this is never cleared, so later calls return it even when a different policy
        /// is passed.
        /// </summary>
        private RiderDetail _cdbRiderDetail;

        public CdbRiderValidator()
        {
            AddValidation("CdbMinAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => Helper.Age(false, RiderDetail(x).Member.Dob, x.Doc) >= RiderDetail(x).Rider.MinEntryAge),
                    "Age at entry for CDB Rider must be >= 18 years last birthday", "Cdb"));

            AddValidation("CdbMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => Helper.Age(x.Plan.NearBirthday, RiderDetail(x).Member.Dob, x.Doc) <= RiderDetail(x).Rider.MaxEntryAge(x)),
                    "Age at entry for CDB Rider must be <= 35 Near Birthday", "Cdb"));

            // Only the lesser of the policy term and 40 - x.Age + 1 passes.
            // Example: x.Age 30 with policy term 20 accepts only 11. x.Age is the policy's stored age,
            // not recomputed from the member's date of birth.
            AddValidation("CdbPlanTermAndRiderTermMustMatch",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x =>
                            RiderDetail(x).Term == Math.Min(x.Term, 40 - x.Age + 1)),
                    "Cdb Rider Term must be equal to Policy Term or 40 - Age at entry whichever is less", "Cdb"));

            // The ppt must equal the lesser of the policy ppt and 40 - x.Age + 1; with age 30 and
            // a policy ppt of 15, only 11 passes.
            AddValidation("CdbRiderValidPpt",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x =>
                            RiderDetail(x).Ppt == Math.Min(x.Ppt, 40 - x.Age + 1)),
                    "Cdb Rider Ppt must be equal to Policy Ppt or 40 - Age at entry whichever is less", "Ci"));

            // A rider Sa equal to the policy Sa passes; any larger amount fails.
            AddValidation("CdbRiderSaLessThanMainSa",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Sa >= RiderDetail(x).Sa),
                    "Cdb Rider Sa must be <= Plan Sa Amount", "Fci"));

            AddValidation("CdbMinRiderSa",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => RiderDetail(x).Sa >= 50000),
                    "Cdb Rider Sa must be >= 50000", "Ci"));

            // 55000 passes, while 52500 fails because it leaves a remainder of 2500.
            AddValidation("CdbRiderSaMultipleOf",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => RiderDetail(x).Sa % 5000 == 0),
                    "Cdb Rider Sa must be multiple of 5000", "Ci"));
        }

        private RiderDetail RiderDetail(PolicyDetail policyDetail)
        {
            // When no CDB rider exists the field stays null, so the search is repeated on every
            // call.
            if (_cdbRiderDetail == null)
            {
                foreach (var riderDetail in policyDetail.Riders)
                {
                    if (riderDetail.Rider.Id == Constants.CdbRiderId)
                    {
                        _cdbRiderDetail = riderDetail;
                        break;
                    }
                }
            }

            return _cdbRiderDetail;
        }
    }
}
