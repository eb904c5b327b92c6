using System;
using System.Linq.Expressions;

namespace TalsaRo.Core.Entities.Specifications
{
    /// <summary>
    /// A specification on a policy detail.
    /// </summary>
    public class PolicySpecification : Specification<PolicyDetail>
    {
        public PolicySpecification(Expression<Func<PolicyDetail, bool>> predicate) : base(predicate)
        {
        }
    }
}
