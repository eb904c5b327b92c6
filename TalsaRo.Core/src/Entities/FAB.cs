/*
 * A plain data holder for a Fab rate, keyed by its type and by From/To ranges of Sa and premium
 * paid.
 */
namespace TalsaRo.Core.Entities
{
    public class Fab
    {
        public string FabType { get; set; }
        public long FromSa { get; set; }
        public long ToSa { get; set; }
        public int FromPremiumPaid { get; set; }
        public int ToPremiumPaid { get; set; }
        public decimal Rate { get; set; }
    }
}
