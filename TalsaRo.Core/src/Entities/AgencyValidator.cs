using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// An agency needs a name and an agency code.
    /// </summary>
    public class AgencyValidator : EntityValidatorBase<Agency>
    {
        public AgencyValidator()
        {
            AddValidation("AgencyName", new ValidationRule<Agency>(new Specification<Agency>(x => !string.IsNullOrWhiteSpace(x.Name)), "Agency Name can not be empty", "Name"));
            AddValidation("AgencyCode", new ValidationRule<Agency>(new Specification<Agency>(x => !string.IsNullOrWhiteSpace(x.AgencyCode)), "Agency Code can not be empty", "AgencyCode"));
        }
    }
}
