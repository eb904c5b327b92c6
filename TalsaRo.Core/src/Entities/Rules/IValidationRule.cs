/*
 * One boolean check on a TEntity, with the message and property name to report for it.
 */
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Entities.Rules
{
    public interface IValidationRule<TEntity>
    {
        string ValidationMessage { get; }
        string ValidationProperty { get; }
        bool Validate(TEntity entity);
    }
}
