namespace TalsaRo.Core
{
    /// <summary>
    /// Major surgical benefit level, as a percentage.
    /// </summary>
    public enum MsbType
    {
        Msb100,
        Msb60,
        Msb40,
        Msb20
    }
}
