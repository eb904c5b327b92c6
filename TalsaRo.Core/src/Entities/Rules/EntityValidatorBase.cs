using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Rules
{
    /// <summary>
    /// Holds named rules and runs them in the order they were added; each failing rule adds one
    /// error. Adding a rule under an existing name replaces it.
    /// </summary>
    public abstract class EntityValidatorBase<T> : IEntityValidator<T>
    {
        readonly Dictionary<string, IValidationRule<T>> _validations = new Dictionary<string, IValidationRule<T>>();

        protected void AddValidation(string name, IValidationRule<T> rule)
        {
            _validations[name] = rule;
        }

        protected void RemoveValidation(string name)
        {
            _validations.Remove(name);
        }

        public virtual ValidationResult Validate(T entity)
        {
            var result = new ValidationResult();
            foreach (var rule in _validations.Values)
            {
                if (!rule.Validate(entity))
                {
                    result.AddError(new ValidationError(rule.ValidationMessage, rule.ValidationProperty));
                }
            }
            return result;
        }
    }
}
