using System;
using System.Linq.Expressions;

namespace TalsaRo.Core.Entities.Specifications
{
    /// <summary>
    /// A specification built from a predicate; the in-memory check compiles it once.
    /// </summary>
    public class Specification<T> : ISpecification<T>
    {
        Func<T, bool> _compiled;

        public Specification(Expression<Func<T, bool>> predicate)
        {
            Predicate = predicate;
        }

        public Expression<Func<T, bool>> Predicate { get; private set; }

        public bool IsSatisfiedBy(T entity)
        {
            return (_compiled ?? (_compiled = Predicate.Compile()))(entity);
        }

        /// <summary>
        /// Satisfied when either side is.
        /// </summary>
        public static Specification<T> operator |(Specification<T> left, Specification<T> right)
        {
            var x = left.Predicate.Parameters;
            return new Specification<T>(Expression.Lambda<Func<T, bool>>(Expression.OrElse(left.Predicate.Body, Expression.Invoke(right.Predicate, x)), x));
        }
    }
}
