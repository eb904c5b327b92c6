using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Entry rules for the Child Care combination, keyed by name with the screen field each one
    /// points at.
    /// </summary>
    public class ChildCare833Validator : EntityValidatorBase<Combination>
    {
        public ChildCare833Validator()
        {
            AddValidation("DocMoreThanApplicableDate", new ValidationRule<Combination>(new Specification<Combination>(x => x.Doc >= x.CombinationPlan.ApplicableFrom), "Doc less than applicable Date", "CalculationDate"));
            AddValidation("HolderNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.Holder != null), "Parent not entered", "ParentName"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<Combination>(new Specification<Combination>(x => x.Holder == null || (x.Age >= x.CombinationPlan.MinEntryAge && x.Age <= x.CombinationPlan.MaxEntryAge)), "Parent's Age must be between 18 and 50", "ParentName"));
            AddValidation("ChildNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.Members.Any(m => m.MemberType == MemberType.Child)), "Child not entered", "ChildName"));
            AddValidation("ChildAge", new ValidationRule<Combination>(new Specification<Combination>(x => x.CombinationPlan.MemberAge(x, x.Doc, MemberType.Child, 1) <= 5), "Invalid Child Age. Age must be between 0-5", "ChildName"));
            AddValidation("InvalidAmount", new ValidationRule<Combination>(new Specification<Combination>(x => x.CombinationDetails.Count > 0), "Graduation, Post Graduation or Marriage Amount must be entered", "GraduationAmount"));
        }
    }
}
