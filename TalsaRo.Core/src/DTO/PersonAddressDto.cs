/*
 * SQLite row for one address of a person, found by PersonId; DefaultAddress marks the default
 * among that person's addresses.
 */
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("PersonAddress")]
    public class PersonAddressDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string PersonId { get; set; }
        public string Address { get; set; }
        public string Area { get; set; }
        public bool DefaultAddress { get; set; }
    }
}
