/*
 * Sets up the validation rules for a Member: each AddValidation call stores, under its key, a
 * specification predicate with the error message and property name reported when the predicate
 * fails.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities
{
    public class MemberValidator : EntityValidatorBase<Member>
    {
        public MemberValidator() : base()
        {
            // Whitespace-only names fail as well as null or empty ones.
            AddValidation("NameNotNullAndEmpty", new ValidationRule<Member>(new Specification<Member>(x => !string.IsNullOrWhiteSpace(x.Name)), "Empty Name", "Name"));
            AddValidation("IdNotNullAndEmpty", new ValidationRule<Member>(new Specification<Member>(x => !Guid.Empty.Equals(x.Id)), "Empty Id", "Name"));
            // A null or unset (minimum value) Dob passes, so birth date stays optional here.
            AddValidation("DobMoreThanJan1900", new ValidationRule<Member>(new Specification<Member>(x => x.Dob == null || x.Dob == DateTime.MinValue || (x.Dob != null && x.Dob >= new DateTime(1900, 1, 1) && x.Dob <= DateTime.Today)), "Invalid Date of Birth", "Dob"));
        }       
    }
}
