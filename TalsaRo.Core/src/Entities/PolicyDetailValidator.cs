using TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A policy is checked against the rules of its own plan.
    /// </summary>
    public class PolicyDetailValidator : IEntityValidator<PolicyDetail>
    {
        public ValidationResult Validate(PolicyDetail entity)
        {
            return entity.Plan.Validator.Validate(entity);
        }
    }
}
