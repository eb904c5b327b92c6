/*
 * Hands out numbers per BookType from one counter row per type, found by the enum's name string.
 * NextNo advances LastNo and saves it, while NextTempNo reads LastTempNo without writing.
 * Whichever method runs first for a type inserts that row with both counters at 1.
 */
using System.Linq;
using TalsaRo.Core.DTO;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.Enums;
using TalsaRo.Core.Infrastructure.Database;
using SQLite;

namespace TalsaRo.Core.Repositories.IdGenerator
{
    public class IdGeneratorRepository : IIdGeneratorRepository
    {
        private SQLiteConnection _db;

        public IdGeneratorRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBDATANAME, true);
        }

        public int NextTempNo(BookType bookType)
        {
            // The name is computed before the query so the filter compares the column with a plain
            // string. Renaming an enum member would leave its existing row unmatched.
            var _bookType = bookType.ToString();
            var dto = _db.Table<NoGeneratorDto>().Where(x => x.BookType == _bookType).FirstOrDefault();
            if (dto != null)
            {
                dto.LastTempNo = dto.LastTempNo;
            }
            else
            {
                // The first call for a type creates the row and returns 1.
                dto = new NoGeneratorDto { BookType = bookType.ToString(), LastNo = 1, LastTempNo = 1 };
                _db.Insert(dto);
            }
            return dto.LastTempNo;
        }

        public int NextNo(BookType bookType)
        {
            var _bookType = bookType.ToString();
            var dto = _db.Table<NoGeneratorDto>().Where(x => x.BookType == _bookType).FirstOrDefault();
            if (dto != null)
            {
                // The incremented LastNo is written back to the stored row.
                dto.LastNo = dto.LastNo + 1;
                _db.Update(dto);
            }
            else
            {
                dto = new NoGeneratorDto { BookType = bookType.ToString(), LastNo = 1, LastTempNo = 1 };
                _db.Insert(dto);
            }
            // For example, a stored LastNo of 7 yields 8. A type with no row yields 1, and the
            // next call yields 2.
            return dto.LastNo;

        }


    }
}
