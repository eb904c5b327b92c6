/*
 * SQLite row for the MiniPolicy table: a flat record of one policy with holder names, plan and
 * term figures, money amounts, status flags and address lines. Unlike most DTOs here, it does not
 * implement IDto.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("MiniPolicy")]
    public class MiniPolicyDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string PolicyNo { get; set; }
        public string Name { get; set; }
        public string FamilyName { get; set; }
        public string PrintName { get; set; }
        public DateTime Dob { get; set; }
        /// <summary>
        /// Age is stored next to Dob, so it can drift from an age computed from Dob unless writers
        /// keep the two in step.
        /// </summary>
        public int Age { get; set; }
        public DateTime Doc { get; set; }
        public string PlanNo { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public int Mode { get; set; }
        public long Sa { get; set; }
        public decimal Premium { get; set; }
        public DateTime Fup { get; set; }
        public int PolicyStatus { get; set; }
        /// <summary>
        /// These amounts are int, whereas Sa is long and Premium is decimal.
        /// </summary>
        public int LoanAmount { get; set; }
        public int PaidupAmount { get; set; }
        public int VestedBonus { get; set; }
        public int SurrenderAmount { get; set; }
        public string Agency { get; set; }

        public string Branch { get; set; }
        public string SearchContent { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool Incomplete { get; set; }
        public bool IsService { get; set; }
        public bool InUse { get; set; }

        public string Add1 { get; set; }

        public string Add2 { get; set; }

        public string Add3 { get; set; }

        public string Zip { get; set; }
    }
}
