namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Special surrender value factor (%) by factor table, term and elapsed duration in half-years.
    /// </summary>
    public class Surrender
    {
        public string FactorTable { get; set; }
        public int Term { get; set; }
        public decimal Duration { get; set; }
        public decimal Rate { get; set; }
    }
}
