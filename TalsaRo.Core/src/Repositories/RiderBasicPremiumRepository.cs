/*
 * Gives read access to the rider basic premium table in the database named by Constants.DBNAME,
 * exposing it as a sqlite-net table query.
 */
using SQLite;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Infrastructure.Database;
using System.Collections.Generic;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Responsible for handling fetching data for rider basic premium.
    /// </summary>
    public class RiderBasicPremiumRepository : IRiderBasicPremiumRepository
    {
        private readonly SQLiteConnection _db;

        public RiderBasicPremiumRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        /// <summary>
        /// This is implemented explicitly, so Table is reachable only through the
        /// IRiderBasicPremiumRepository interface.
        /// </summary>
        IEnumerable<RiderBasicPremium> IRiderBasicPremiumRepository.Table => _db.Table<RiderBasicPremium>();
    }
}
