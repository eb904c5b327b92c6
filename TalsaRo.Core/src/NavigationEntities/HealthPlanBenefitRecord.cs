/*
 * Holds one named, sortable row of health plan benefits by date and age, with each benefit kept as
 * a daily and a yearly amount, plus the single Msb amount.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class HealthPlanBenefitRecord
    {
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public int Age { get; set; }
        public int HcbNonIcuDaily { get; set; }
        public int HcbNonIcuYearly { get; set; }
        public int HcbIcuDaily { get; set; }
        public int HcbIcuYearly { get; set; }
        public int Msb { get; set; }
        public int DcpbDaily { get; set; }
        public int DcpbYearly { get; set; }
        public int OsbDaily { get; set; }
        public int OsbYearly { get; set; }
        /// <summary>
        /// True only when all nine benefit amounts are zero; Date, Name, SortOrder and Age are not
        /// checked.
        /// </summary>
        public bool IsEmpty => HcbNonIcuDaily == 0 && HcbNonIcuYearly == 0 && HcbIcuDaily == 0 && HcbIcuYearly == 0 && DcpbDaily == 0 && DcpbYearly == 0 && OsbDaily == 0 && OsbYearly == 0 && Msb == 0;
    }
}
