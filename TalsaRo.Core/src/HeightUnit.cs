namespace TalsaRo.Core
{
    /// <summary>
    /// Unit of height.
    /// </summary>
    public enum HeightUnit
    {
        Centimeter,
        Feet
    }
}
