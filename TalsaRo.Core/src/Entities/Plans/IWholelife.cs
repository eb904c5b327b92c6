namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marker for whole-life plans.
    /// </summary>
    public interface IWholelife
    {
    }
}
