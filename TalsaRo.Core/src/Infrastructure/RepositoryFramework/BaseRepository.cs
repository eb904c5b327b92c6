/*
 * Base for repositories that defer writes to a unit of work. Add, Delete and the indexer's setter
 * only register the entity together with this repository. The unit of work later calls back the
 * IEntity-typed Persist methods, which cast to T and dispatch to the subclass overrides. With a
 * null unit of work, these registrations do nothing.
 */
using System.Collections.Generic;
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Infrastructure.RepositoryFramework
{
    public abstract class BaseRepository<T> : IRepository<T>, IUnitOfWorkRepository
        where T : IAggregateRoot
    {
        private IUnitOfWork _unitOfWork;

        public BaseRepository(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public void Add(T entity)
        {
            if (_unitOfWork != null)
            {
                _unitOfWork.RegisterAdded(entity, this);
            }
        }

        public void Delete(T entity)
        {
            if (_unitOfWork != null)
            {
                _unitOfWork.RegisterRemoved(entity, this);
            }
        }

        /// <summary>
        /// The setter chooses between add and change using FindById. A null result registers value
        /// as added; otherwise value, not the stored instance, is registered as changed.
        /// </summary>
        public T this[object key]
        {
            get
            {
                return FindById(key);
            }
            set
            {
                T existing = FindById(key);
                if (existing == null)
                {
                    Add(value);
                }
                else
                {
                    if (_unitOfWork != null)
                    {
                        _unitOfWork.RegisterChanged(value, this);
                    }
                }
            }
        }

        public abstract T FindById(object key);

        public abstract IList<T> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize);

        /// <summary>
        /// The cast throws InvalidCastException if the unit of work passes an entity that is not a
        /// T.
        /// </summary>
        public virtual void PersistNewItem(IEntity item)
        {
            PersistNewItem((T)item);
        }

        public void PersistUpdatedItem(IEntity item)
        {
            PersistUpdatedItem((T)item);
        }

        public void PersistDeletedItem(IEntity item)
        {
            PersistDeletedItem((T)item);
        }

        protected abstract void PersistNewItem(T item);

        protected abstract void PersistUpdatedItem(T item);

        protected abstract void PersistDeletedItem(T item);
    }
}
