/*
 * SQLite key–value row whose primary key is a DataEntryType enum value, with the setting held as
 * text.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("Setting")]
    public class SettingDto
    {
        [PrimaryKey]
        public DataEntryType Id { get; set; }

        public string Value { get; set; }
    }
}
