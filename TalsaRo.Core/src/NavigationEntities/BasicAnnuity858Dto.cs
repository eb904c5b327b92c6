/*
 * Maps BasicAnnuity858 rows keyed by option, age, joint age and term, holding only a Yly value.
 */
using SQLite;


namespace TalsaRo.Core.NavigationEntities
{
    [Table("BasicAnnuity858")]
    public class BasicAnnuity858Dto
    {
        public int AnnuityOptionId { get; set; }
        public int Age { get; set; }
        public int JointAge { get; set; }
        public int Term { get; set; }
        public decimal Yly { get; set; }
    }
}
