/*
 * Holds the database name, whether DateTime values are stored as ticks, and the open flags. When
 * no flags are given, ReadWrite plus Create is used, so a missing file is created.
 */
using SQLite;

namespace TalsaRo.Core.Infrastructure.Database
{
    [Preserve(AllMembers = true)]
    public class SqLiteConfig
    {
        public SqLiteConfig(
            string databaseName,
            bool storeDateTimeAsTicks = true,
            SQLiteOpenFlags? openFlags = null)
        {
            DatabaseName = databaseName;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
            OpenFlags = openFlags ?? (SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }

        public string DatabaseName { get; set; }

        public bool StoreDateTimeAsTicks { get; set; }

        public SQLiteOpenFlags OpenFlags { get; set; }
    }
}
