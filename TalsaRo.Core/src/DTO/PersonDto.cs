/*
 * SQLite row for the Person table with name, gender, title and print name; Gender and Title are
 * free strings, not enums.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("Person")]
    public class PersonDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Gender { get; set; }
        public string Title { get; set; }
        public string PrintName { get; set; }
    }
}
