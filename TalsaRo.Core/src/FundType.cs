namespace TalsaRo.Core
{
    /// <summary>
    /// Unit-linked fund; 0 means none chosen.
    /// </summary>
    public enum FundType
    {
        Bond = 1,
        Secured = 2,
        Balanced = 3,
        Growth = 4
    }
}
