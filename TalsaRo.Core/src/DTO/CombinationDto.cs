/*
 * CombinationDto maps to the Combination table under a string primary key. CombinationListDto
 * carries combination fields together with person fields (name, title, print name, Dob, gender)
 * for display.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("Combination")]
    public class CombinationDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public int No { get; set; }
        public DateTime Date { get; set; }
        public string MemberId { get; set; }
        public int CombinationPlanId { get; set; }
        public bool IncludeDab { get; set; }
        public decimal Inflation { get; set; }
        public bool ProposeMinPolicy { get; set; }
        public int PromotionalSmsId { get; set; }
        public DateTime ModifiedOn { get; set; }
        public decimal Sa { get; set; }
    }

    /// <summary>
    /// Has no Table or PrimaryKey attribute, so SQLite-net would map it under its class name and
    /// without a key.
    /// </summary>
    public class CombinationListDto : IDto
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
        public int PromotionalSmsId { get; set; }
    }
}
