/*
 * Abstract base for the unit-of-work repositories: it takes the SQLite connection from the unit of
 * work and requires subclasses to supply lookup by key, the insert, update and delete persist
 * hooks, and their base list SQL.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Infrastructure.RepositoryFramework;
using SQLite;

namespace TalsaRo.Core.Repositories
{
    public abstract class SqliteBaseRepository<T> : BaseRepository<T> where T : IAggregateRoot
    {
        private readonly SQLiteConnection _db;

        public abstract override T FindById(object key);

        protected abstract override void PersistNewItem(T item);

        protected abstract override void PersistUpdatedItem(T item);

        protected abstract override void PersistDeletedItem(T item);

        /// <summary>
        /// Subclasses return the select, from and join text that list queries build on, with
        /// filters, grouping and paging appended after it.
        /// </summary>
        protected abstract string BasicSql();

        public SqliteBaseRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
            // The unit of work must be the concrete UnitOfWork type, or this cast throws an
            // InvalidCastException; repositories built on the same unit of work share its
            // connection.
            _db = ((UnitOfWork)unitOfWork).Db;
        }

        public SQLiteConnection Db => _db;
    }
}
