/*
 * Records added, changed and removed entities, each paired with the IUnitOfWorkRepository that
 * persists it; registration calls come before Commit.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Infrastructure
{
	public interface IUnitOfWork
	{
		void RegisterAdded(IEntity entity, IUnitOfWorkRepository repository);

		void RegisterChanged(IEntity entity, IUnitOfWorkRepository repository);

		void RegisterRemoved(IEntity entity, IUnitOfWorkRepository repository);

		void Commit();
	}
}
