/*
 * QuotationDto maps to the Quotation table with number, date, member and income tax rate.
 * QuotationListDto has no Table attribute or key; it carries the same identifying fields plus
 * person name, title, Dob, gender and a DetailHint string for display.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("Quotation")]
    public class QuotationDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public int No { get; set; }
        public DateTime Date { get; set; }
        public string MemberId { get; set; }
        public decimal IncomeTaxRate { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

    public class QuotationListDto : IDto
    {
        public string Id { get; set; }
        public int No { get; set; }
        public DateTime Date { get; set; }
        public string MemberId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string PrintName { get; set; }
        public DateTime Dob { get; set; }
        public string Gender { get; set; }
        public string DetailHint { get; set; }
    }
}
