namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Who claims the tax benefit on the premium; individuals are capped by section limits.
    /// </summary>
    public enum Assessee
    {
        Individual,
        Corporate
    }
}
