using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Riders
{
    /// <summary>
    /// Checks every detail of one rider on a policy against the rider's own limits: entry ages,
    /// term, paying term and Sa.
    /// </summary>
    public class RiderValidator : EntityValidatorBase<PolicyDetail>
    {
        public RiderValidator(IRider rider)
        {
            Add(rider, "MinAge", (x, r) => Helper.Age(false, r.Member.Dob, x.Doc) >= rider.MinEntryAge, $"Age at entry for {rider.Name} must be >= {rider.MinEntryAge} years last birthday");
            Add(rider, "MaxAge", (x, r) => Helper.Age(x.Plan.NearBirthday, r.Member.Dob, x.Doc) <= rider.MaxEntryAge(x), $"Age at entry for {rider.Name} is more than allowed");
            Add(rider, "ValidTerm", (x, r) => r.Term == rider.Term(x, r.Member, x.Doc), $"{rider.Name} Term must be equal to Policy Term and end by age {rider.MaxMaturityAge(null)}");
            Add(rider, "ValidPpt", (x, r) => r.Ppt == rider.Ppt(x, r.Member, x.Doc), $"{rider.Name} Ppt must be equal to Policy Ppt and end by age {rider.MaxMaturityAge(null)}");
            Add(rider, "MaxSa", (x, r) => r.Sa <= rider.MaxAmount(x, null), $"{rider.Name} Sa is more than allowed");
        }

        private void Add(IRider rider, string name, Func<PolicyDetail, RiderDetail, bool> rule, string message)
        {
            AddValidation(rider.ShortName + name, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
                x => x.Riders.Where(r => r.Rider.Id == rider.Id).All(r => rule(x, r))), message, rider.ShortName));
        }
    }
}
