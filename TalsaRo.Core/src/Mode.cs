namespace TalsaRo.Core
{
    /// <summary>
    /// Premium or annuity payment mode; None (0) means not entered and All (-1) is the "any mode" wildcard. ANNUAL is another name for Yly (1).
    /// </summary>
    public enum Mode
    {
        None = 0,
        Yly = 1,
        Hly = 2,
        Qly = 3,
        Mly = 4,
        MlyECS = 5,
        SSS = 6,
        Single = 7,
        All = -1,
        ANNUAL = Yly
    }
}
