using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using SQLite;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Repository for handling fetch (only) of Surrender from sqlite table
    /// </summary>
    public class SurrenderRepository : ISurrenderRepository
    {
        private readonly SQLiteConnection _db;

        public SurrenderRepository(IMvxSqliteConnectionFactory factory)
        {
            // Opens the reference database; the table is only read, never written, here.
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<Surrender> Table => _db.Table<Surrender>();
    }
}
