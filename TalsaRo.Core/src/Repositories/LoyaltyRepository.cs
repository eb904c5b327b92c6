/*
 * Exposes the Loyalty table of the shared SQLite database. The connection is fetched from the
 * factory at construction, and the table is re-queried whenever Table is enumerated.
 */
using System.Collections.Generic;
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Core.NavigationEntities;
using SQLite;

namespace TalsaRo.Core.Repositories
{
    public class LoyaltyRepository : ILoyaltyRepository
    {
        private readonly SQLiteConnection _db;

        public LoyaltyRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<Loyalty> Table
        {
            get { return _db.Table<Loyalty>(); }
        }
    }
}
