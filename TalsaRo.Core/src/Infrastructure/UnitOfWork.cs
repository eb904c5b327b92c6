/*
 * Collects pending inserts, updates and deletes, each paired with the repository that writes it,
 * and applies them in one database transaction on Commit. The Register methods only add to a
 * shared list and never touch the database. Commit replays the list in registration-time order,
 * then commits or rolls back. In both cases it empties the list and issues a new Key, so the next
 * batch starts fresh.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Core.Infrastructure.RepositoryFramework;
using TalsaRo.Core.Infrastructure.Transactions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Infrastructure
{
    public class UnitOfWork : IUnitOfWork
    {
        private Guid _key;

        private List<Operation> _operations;
        private SQLiteConnection _db;

        /// <summary>
        /// One queued change: the entity, the repository that writes it, the kind of write, and the
        /// time it was registered, which fixes its place in Commit.
        /// </summary>
        private sealed class Operation
        {
            public IEntity Entity { get; set; }
            public DateTime ProcessDate { get; set; }
            public IUnitOfWorkRepository Repository { get; set; }
            public TransactionType Type { get; set; }
        }

        public UnitOfWork(IMvxSqliteConnectionFactory factory)
        {
            _key = Guid.NewGuid();
            _operations = new List<Operation>();
            _db = factory.GetConnection(Constants.DBDATANAME, true);
            _db.Execute("PRAGMA foreign_keys = ON");
        }

        public SQLiteConnection Db
        {
            get { return _db; }
        }

        public void RegisterAdded(IEntity entity, IUnitOfWorkRepository repository)
        {
            _operations.Add(new Operation
            {
                Entity = entity,
                ProcessDate = DateTime.Now,
                Repository = repository,
                Type = TransactionType.Insert
            });
        }

        public void RegisterChanged(IEntity entity, IUnitOfWorkRepository repository)
        {
            _operations.Add(new Operation
            {
                Entity = entity,
                ProcessDate = DateTime.Now,
                Repository = repository,
                Type = TransactionType.Update
            });
        }

        public void RegisterRemoved(IEntity entity, IUnitOfWorkRepository repository)
        {
            _operations.Add(new Operation
            {
                Entity = entity,
                ProcessDate = DateTime.Now,
                Repository = repository,
                Type = TransactionType.Delete
            });
        }

        public void Commit()
        {

            try
            {
                Db.BeginTransaction();
                // OrderBy is a stable sort, so operations registered with the same DateTime.Now
                // value still run in the order they were added.
                foreach (var op in _operations.OrderBy(o => o.ProcessDate))
                {
                    // A TransactionType other than Insert, Update or Delete matches no case and is
                    // passed over without error.
                    switch (op.Type)
                    {
                        case TransactionType.Insert:
                            op.Repository.PersistNewItem(op.Entity);
                            break;
                        case TransactionType.Update:
                            op.Repository.PersistUpdatedItem(op.Entity);
                            break;
                        case TransactionType.Delete:
                            op.Repository.PersistDeletedItem(op.Entity);
                            break;
                    }
                }
                _db.Commit();

            }
            catch (Exception ex)
            {
                // On failure the queued operations are dropped rather than kept for a retry. The
                // key is renewed and the database transaction is rolled back before the exception
                // reaches the caller.
                _operations.Clear();
                _key = Guid.NewGuid();
                _db.Rollback();
                throw ex;
            }
           
            //Erase operations and regenerate key:
            _operations.Clear();
            _key = Guid.NewGuid();

            

        }

        /// <summary>
        /// Key identifies the current batch and changes after every Commit, whether the commit
        /// succeeds or fails.
        /// </summary>
        public object Key => _key;
    }
}
