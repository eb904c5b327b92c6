namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Guaranteed surrender value factor (%) on vested bonus by plan type, term and policy year.
    /// </summary>
    public class SurrenderGsvBonus
    {
        public int PlanId { get; set; }
        public int Term { get; set; }
        public int Year { get; set; }
        public decimal Rate { get; set; }
    }
}
