namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marker for plans covering two lives; riders are mirrored on the joint holder.
    /// </summary>
    public interface IJointLife
    {
    }
}
