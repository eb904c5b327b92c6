/*
 * Keeps one text value per DataEntryType key in the settings table of the data database
 * (Constants.DBDATANAME), with a lookup that returns an empty string for a missing key and a save
 * that inserts or updates.
 */
using TalsaRo.Core.DTO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using SQLite;
using System;
using System.Linq;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Responsible for handling system setting.
    /// </summary>
    public class SettingRepository : ISettingRepository
    {
        private readonly SQLiteConnection _db;

        public SettingRepository(IMvxSqliteConnectionFactory factory)
        {
            _db = factory.GetConnection(Constants.DBDATANAME, true);
        }

        /// <summary>
        /// Callers cannot tell an unset key from a key saved with an empty value, since both return
        /// string.Empty.
        /// </summary>
        public String FindById(DataEntryType id)
        {
            var dto = _db.Table<SettingDto>().Where(x => x.Id == id).FirstOrDefault();
            if (dto == null)
            {
                return string.Empty;
            }

            return dto.Value;
        }        

        /// <summary>
        /// Works as an upsert: the first save for a key inserts a row, and later saves overwrite
        /// its value, so each key keeps at most one row through this method.
        /// </summary>
        public void Save(DataEntryType id, string settings)
        {
            var dto = _db.Table<SettingDto>().Where(x => x.Id == id).FirstOrDefault();
            if (dto == null)
            {
                dto = new SettingDto
                {
                    Id = id,
                    Value = settings
                };

                _db.Insert(dto);
            }
            else
            {
                dto.Value = settings;
                _db.Update(dto);
            }            
        }
    }
}
