namespace TalsaRo.Core
{
    /// <summary>
    /// Hospital cash benefit per day or per year.
    /// </summary>
    public enum IdbAllowance
    {
        Daily,
        Yearly
    }
}
