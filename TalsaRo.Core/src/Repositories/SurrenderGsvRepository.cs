/*
 * Exposes the SurrenderGsv table of the Constants.DBNAME database as a read-only sqlite-net table
 * query.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using SQLite;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Responsible for handling fetching data for SurrenderGsv Table.
    /// </summary>
    public class SurrenderGsvRepository : ISurrenderGsvRepository
    {
        private readonly SQLiteConnection _db;

        public SurrenderGsvRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<SurrenderGsv> Table => _db.Table<SurrenderGsv>();
    }
}
