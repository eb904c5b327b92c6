/*
 * Gives read access to the BasicPremium rows of the app's SQLite database through one connection,
 * which the constructor obtains from the injected factory.
 */
using SQLite;
using System.Collections.Generic;
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Repositories
{
    public class BasicPremiumRepository : IBasicPremiumRepository
    {
        private readonly SQLiteConnection _db;

        public BasicPremiumRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<BasicPremium> Table
        {
            get
            {
                // Nothing is cached here, so every enumeration of this query reads the table
                // again.
                return _db.Table<BasicPremium>();
            }
        }
    }
}
