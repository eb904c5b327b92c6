/*
 * SQLite row for the Member table, holding only a string key and Dob.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("Member")]
    public class MemberDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public DateTime Dob { get; set; }
    }
}
