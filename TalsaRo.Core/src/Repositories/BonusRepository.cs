/*
 * Gives read access to the Bonus table of the shared SQLite database. The connection is opened
 * once on construction, and each enumeration of Table queries it anew.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using SQLite;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    public class BonusRepository : IBonusRepository
    {
        private readonly SQLiteConnection _db;

        public BonusRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<Bonus> Table
        {
            get { return _db.Table<Bonus>(); }
        }
    }
}
