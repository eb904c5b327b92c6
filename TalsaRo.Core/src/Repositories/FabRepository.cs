/*
 * Serves Fab rows from the shared SQLite database over a connection obtained at construction. Each
 * enumeration of Table reads the rows from the database again.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using SQLite;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    public class FabRepository : IFabRepository
    {
        private readonly SQLiteConnection _db;

        public FabRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<Fab> Table
        {
            get { return _db.Table<Fab>(); }
        }
    }
}
