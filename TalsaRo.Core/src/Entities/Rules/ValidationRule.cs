using System;
using System.Linq.Expressions;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Rules
{
    /// <summary>
    /// A rule that passes when its specification is satisfied.
    /// </summary>
    public class ValidationRule<T> : IValidationRule<T>
    {
        readonly ISpecification<T> _specification;

        public ValidationRule(ISpecification<T> specification, string message, string property)
        {
            _specification = specification;
            ValidationMessage = message;
            ValidationProperty = property;
        }

        public ValidationRule(Expression<Func<T, bool>> predicate, string message, string property)
            : this(new Specification<T>(predicate), message, property)
        {
        }

        public string ValidationMessage { get; private set; }

        public string ValidationProperty { get; private set; }

        public bool Validate(T entity)
        {
            return _specification.IsSatisfiedBy(entity);
        }
    }
}
