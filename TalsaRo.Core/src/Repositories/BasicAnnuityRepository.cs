/*
 * Exposes read access to a family of annuity factor tables in one SQLite database, with one
 * property per mapped row type. The constructor takes the connection from the injected factory
 * once, and every property shares it. No property filters, caches or writes, so callers filter the
 * returned sequences themselves.
 */
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Core.NavigationEntities;
using System.Collections.Generic;
using SQLite;

namespace TalsaRo.Core.Repositories
{
    public class BasicAnnuityRepository : IBasicAnnuityRepository
    {
        private readonly SQLiteConnection _db;

        public BasicAnnuityRepository(IMvxSqliteConnectionFactory factory)
        {
            // The database name is the shared Constants.DBNAME, which every repository here opens,
            // so they all read the same file.
            _db = factory.GetConnection(Constants.DBNAME, true);
        }

        public IEnumerable<BasicAnnuityDto> Table
        {
            // Table<T>() yields a sqlite-net query, and each enumeration re-runs it. Because the
            // declared type is IEnumerable, callers' LINQ filters bind to in-memory LINQ and run
            // after the rows are read.
            get { return _db.Table<BasicAnnuityDto>(); }
        }
        public IEnumerable<BasicAnnuity850A2GDto> BasicAnnuity850A2GTable
        {
            get { return _db.Table<BasicAnnuity850A2GDto>(); }
        }

        public IEnumerable<BasicAnnuity850HDto> BasicAnnuity850HTable
        {
            get { return _db.Table<BasicAnnuity850HDto>(); }
        }

        public IEnumerable<BasicAnnuity850IDto> BasicAnnuity850ITable
        {
            get { return _db.Table<BasicAnnuity850IDto>(); }
        }

        public IEnumerable<BasicAnnuity850JTerm0> BasicAnnuity850JTerm0Table
        {
            get { return _db.Table<BasicAnnuity850JTerm0>(); }
        }

        public IEnumerable<BasicAnnuity850JTerm1To5> BasicAnnuity850JTerm1To5Table
        {
            get { return _db.Table<BasicAnnuity850JTerm1To5>(); }
        }

        public IEnumerable<BasicAnnuity850JTerm6To10> BasicAnnuity850JTerm6To10Table
        {
            get { return _db.Table<BasicAnnuity850JTerm6To10>(); }
        }

        public IEnumerable<BasicAnnuity850JTerm11To15> BasicAnnuity850JTerm11To15Table
        {
            get { return _db.Table<BasicAnnuity850JTerm11To15>(); }
        }

        public IEnumerable<BasicAnnuity850JTerm16To20> BasicAnnuity850JTerm16To20Table
        {
            get { return _db.Table<BasicAnnuity850JTerm16To20>(); }
        }

        public IEnumerable<BasicAnnuity857Dto> BasicAnnuity857Table
        {
            get { return _db.Table<BasicAnnuity857Dto>(); }
        }

        public IEnumerable<BasicAnnuity858Dto> BasicAnnuity858Table
        {
            get { return _db.Table<BasicAnnuity858Dto>(); }
        }
    }
}
