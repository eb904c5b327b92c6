namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marker for investment (single or short-pay savings) plans.
    /// </summary>
    public interface IInvestment
    {
    }
}
