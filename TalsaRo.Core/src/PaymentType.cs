namespace TalsaRo.Core
{
    /// <summary>
    /// One payment or a series.
    /// </summary>
    public enum PaymentType
    {
        Lumpsum,
        Recurring
    }
}
