/*
 * Builds an aggregate root of type T from a key, given its repository.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Infrastructure.EntityFactoryFrameWork
{
	public interface IEntityFactory<T> where T:IAggregateRoot
	{
		T BuildEntity( IRepository<T> repository, object key );
	}
}
