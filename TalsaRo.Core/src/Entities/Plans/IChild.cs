namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marker for children's plans.
    /// </summary>
    public interface IChild
    {
    }
}
