/*
 * Maps rows of the BasicAnnuity850A2G SQLite table: decimal values for the Yly, Hly, Qly and Mly
 * modes, keyed by annuity option, age, joint age and term.
 */
using SQLite;


namespace TalsaRo.Core.NavigationEntities
{
    [Table("BasicAnnuity850A2G")]
    public class BasicAnnuity850A2GDto
    {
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
