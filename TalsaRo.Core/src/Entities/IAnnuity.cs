namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Marker for annuity plans (pension paid instead of or after the cover).
    /// </summary>
    public interface IAnnuity
    {
    }
}
