/*
 * Opens synchronous or asynchronous SQLite connections by database name or by SqLiteConfig.
 * prefixPlatformPath, true by default, controls whether a platform path is prefixed to the
 * database location.
 */
using SQLite;

namespace TalsaRo.Core.Infrastructure.Database
{
	public interface IMvxSqliteConnectionFactory
    {
		SQLiteConnection GetConnection(string databaseName, bool prefixPlatformPath = true);

		SQLiteConnection GetConnection(SqLiteConfig config, bool prefixPlatformPath = true);

		SQLiteAsyncConnection GetAsyncConnection(string databaseName, bool prefixPlatformPath = true);

		SQLiteAsyncConnection GetAsyncConnection(SqLiteConfig config, bool prefixPlatformPath = true);
    }
}
