/*
 * Maps BasicAnnuity857 rows: Yly, Hly, Qly and Mly values keyed by annuity option, age and joint
 * age, with no term column.
 */
using SQLite;


namespace TalsaRo.Core.NavigationEntities
{
    [Table("BasicAnnuity857")]
    public class BasicAnnuity857Dto
    {
        public int AnnuityOptionId { get; set; }
        public int Age { get; set; }
        public int JointAge { get; set; }
        public decimal Yly { get; set; }
        public decimal Hly { get; set; }
        public decimal Qly { get; set; }
        public decimal Mly { get; set; }
    }
}
