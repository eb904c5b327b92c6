/*
 * Maps rows of the BasicAnnuity SQLite table, which carry a PlanId beside annuity option, age,
 * joint age and term, plus Yly, Hly, Qly and Mly values.
 */
using SQLite;

namespace TalsaRo.Core.NavigationEntities
{
    [Table("BasicAnnuity")]
    public class BasicAnnuityDto
    {
        public int PlanId { get; set; }
        public int AnnuityOptionId { get; set; }
        public int Age { get; set; }
        public int JointAge { get; set; }
        public int Term { get; set; }
        public decimal Yly { get; set; }
        public decimal Hly { get; set; }
        public decimal Qly { get; set; }
        public decimal Mly { get; set; }

    }
}
