/*
 * ProspectiveClientDto maps to the ProspectiveClient table with only a key and an optional
 * WeddingDate. ProspectiveClientListDto has no Table attribute and combines those with person name
 * fields, Dob, Address and Area for listing.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("ProspectiveClient")]
    public class ProspectiveClientDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }
        public DateTime? WeddingDate { get; set; }
    }

    public class ProspectiveClientListDto : IDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Gender { get; set; }
        public string Title { get; set; }
        public string PrintName { get; set; }
        public DateTime Dob { get; set; }
        public DateTime? WeddingDate { get; set; }
        public string Address { get; set; }
        public string Area { get; set; }
    }
}
