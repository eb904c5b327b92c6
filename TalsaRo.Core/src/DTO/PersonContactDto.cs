/*
 * SQLite row for one contact number of a person, typed by ContactType; DefaultForContactType flags
 * the default number within that type.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("PersonContact")]
    public class PersonContactDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string PersonId { get; set; }
        public ContactType ContactType { get; set; }
        public string No { get; set; }
        public bool DefaultForContactType { get; set; }
    }
}
