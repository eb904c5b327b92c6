/*
 * Opens synchronous and asynchronous SQLite connections from a SqLiteConfig, with subclasses
 * supplying the platform-specific database path. Each call creates a new connection, which the
 * caller then owns. The string overloads build a default config that stores dates as ticks and
 * opens read-write, creating the file if it is missing.
 */
using System.Collections.Concurrent;
using SQLite;
using MvvmCross.Plugin;
using MvvmCross.Base;

namespace TalsaRo.Core.Infrastructure.Database
{
    public abstract class MvxSqliteConnectionFactoryBase : IMvxSqliteConnectionFactory
    {
        /// <summary>
        /// Gets the full database path based on the current platform.
        /// </summary>
        public abstract string GetPlattformDatabasePath(string databaseName);

        /// <summary>
        /// With prefixPlatformPath set to false, the database name is used exactly as given;
        /// otherwise the subclass maps it to a platform path.
        /// </summary>
        protected string GetConnectionString(SqLiteConfig config, bool prefixPlatformPath = true)
        {
            if (!prefixPlatformPath)
            {
                return config.DatabaseName;
            }

            return GetPlattformDatabasePath(config.DatabaseName);
        }

        public SQLiteConnection GetConnection(string databaseName, bool prefixPlatformPath = true)
        {
            var config = new SqLiteConfig(databaseName);
            return new SQLiteConnection(GetConnectionString(config, prefixPlatformPath), config.OpenFlags, config.StoreDateTimeAsTicks);
        }

        public SQLiteConnection GetConnection(SqLiteConfig config, bool prefixPlatformPath = true)
        {
            return new SQLiteConnection(GetConnectionString(config, prefixPlatformPath), config.OpenFlags, config.StoreDateTimeAsTicks);
        }

        public SQLiteAsyncConnection GetAsyncConnection(string databaseName, bool prefixPlatformPath = true)
        {
            var config = new SqLiteConfig(databaseName);
            var asyncConnection = new SQLiteAsyncConnection(
                  GetConnectionString(config, prefixPlatformPath)
                , config.OpenFlags
                , config.StoreDateTimeAsTicks);

            return asyncConnection;
        }

        /// <summary>
        /// Uses the caller's config as given, so custom open flags or non-tick date storage only
        /// take effect through these config overloads.
        /// </summary>
        public SQLiteAsyncConnection GetAsyncConnection(SqLiteConfig config, bool prefixPlatformPath = true)
        {
            var asyncConnection = new SQLiteAsyncConnection(
                  GetConnectionString(config, prefixPlatformPath)
                , config.OpenFlags
                , config.StoreDateTimeAsTicks);

            return asyncConnection;
        }
    }
}
