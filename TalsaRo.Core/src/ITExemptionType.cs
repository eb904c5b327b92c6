namespace TalsaRo.Core
{
    /// <summary>
    /// Income tax section the premium is exempt under.
    /// </summary>
    public enum ITExemptionType
    {
        Sec80C,
        Health
    }
}
