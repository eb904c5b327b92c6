namespace TalsaRo.Core
{
    /// <summary>
    /// Kind of agency login on the insurer's portal.
    /// </summary>
    public enum AgencyType
    {
        General,
        Clia,
        Agent,
        Merchant
    }
}
