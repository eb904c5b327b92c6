/*
 * Pairs a payment mode with the premium for that mode.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class ModePremium
    {
        public Mode Mode { get; set; }
        public decimal Premium { get; set; }
    }
}
