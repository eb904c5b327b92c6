namespace TalsaRo.Core
{
    /// <summary>
    /// Medical underwriting class of a plan's sum under consideration.
    /// </summary>
    public enum MedicalType
    {
        Regular,
        Health,
        Plan849,
        Plan905,
        Shila,
        Stambh
    }
}
