namespace TalsaRo.Core
{
    /// <summary>
    /// Kind of hospital cash benefit.
    /// </summary>
    public enum IdbType
    {
        NonIcu,
        Icu,
        Dcpb,
        Osb
    }
}
