namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marker for pure term assurance plans.
    /// </summary>
    public interface ITerm
    {
    }
}
