/*
 * SQLite row keyed by BookType, holding the LastNo and LastTempNo counters for that book type.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("NoGenerator")]
    public class NoGeneratorDto : IDto
    {
        [PrimaryKey]
        public string BookType { get; set; }

        public int LastNo { get; set; }
        public int LastTempNo { get; set; }
    }
}
