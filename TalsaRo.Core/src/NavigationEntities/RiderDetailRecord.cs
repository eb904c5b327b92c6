/*
 * Holds one rider line for a MemberRecord. The string Id is separate from the integer RiderId, and
 * Term, Ppt, Sa and Premium are stored values.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class RiderDetailRecord
    {
        public string Id { get; set; }

        public int RiderId { get; set; }
        
        public MemberRecord Member { get; set; }

        public int Term { get; set; }
        
        public int Ppt { get; set; }
        
        public long Sa { get; set; }
        
        public decimal Premium { get; set; }
    }
}
