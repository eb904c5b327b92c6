namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marker for money-back plans (survival benefits paid during the term).
    /// </summary>
    public interface IMoneyback
    {
    }
}
