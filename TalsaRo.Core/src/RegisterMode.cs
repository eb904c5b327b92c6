namespace TalsaRo.Core
{
    /// <summary>
    /// How a register screen is used; Search is another name for Select (a tapped row is returned to the caller).
    /// </summary>
    public enum RegisterMode
    {
        DataEntry,
        Browse,
        Select,
        Search = Select,
        Setting
    }
}
