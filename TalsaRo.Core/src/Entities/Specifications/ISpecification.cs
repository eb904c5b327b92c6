/*
 * Exposes a predicate as an expression tree plus an in-memory IsSatisfiedBy check on one entity.
 */
using System;
using System.Linq.Expressions;

namespace TalsaRo.Core.Entities.Specifications
{
    public interface ISpecification<T>
    {
        Expression<Func<T, bool>> Predicate { get; }

        bool IsSatisfiedBy(T entity);
    }
}
