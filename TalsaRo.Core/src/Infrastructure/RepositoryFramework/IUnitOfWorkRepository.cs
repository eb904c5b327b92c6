/*
 * Persistence callbacks for new, updated and deleted entities, matching the three registrations on
 * IUnitOfWork.
 */
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Infrastructure.RepositoryFramework
{
	public interface IUnitOfWorkRepository
	{
		void PersistNewItem( IEntity item );

		void PersistUpdatedItem( IEntity item );

		void PersistDeletedItem( IEntity item );
	}
}
