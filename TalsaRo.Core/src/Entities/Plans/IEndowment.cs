namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marker for endowment plans (sum assured paid on maturity).
    /// </summary>
    public interface IEndowment
    {
    }
}
