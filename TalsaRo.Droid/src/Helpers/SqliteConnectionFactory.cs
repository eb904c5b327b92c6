using System;
using System.IO;
using TalsaRo.Core.Infrastructure.Database;

namespace TalsaRo.Droid.Helpers
{
    /// <summary>
    /// Database files live in the app's data folder, where HomeView and BackupActivity copy them.
    /// </summary>
    public class SqliteConnectionFactory : MvxSqliteConnectionFactoryBase
    {
        public override string GetPlattformDatabasePath(string databaseName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), databaseName);
        }
    }
}
