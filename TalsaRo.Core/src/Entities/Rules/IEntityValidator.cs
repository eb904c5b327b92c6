/*
 * Validates a TEntity and reports the outcome as a ValidationResult.
 */
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Entities.Rules
{
	public interface IEntityValidator<TEntity> 
	{
		ValidationResult Validate(TEntity entity);
	}
}
