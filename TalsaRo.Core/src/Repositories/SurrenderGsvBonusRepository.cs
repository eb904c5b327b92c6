/*
 * Exposes the SurrenderGsvBonus table of the Constants.DBNAME database as a read-only sqlite-net
 * table query.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using SQLite;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Responsible for handling fetching data for SurrenderGsvBonus Table.
    /// </summary>
    public class SurrenderGsvBonusRepository : ISurrenderGsvBonusRepository
    {
        private readonly SQLiteConnection _db;

        public SurrenderGsvBonusRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<SurrenderGsvBonus> Table => _db.Table<SurrenderGsvBonus>();
    }
}
