namespace TalsaRo.Core
{
    /// <summary>
    /// Cancer cover benefit option; 0 means none chosen.
    /// </summary>
    public enum CancerCoverOption
    {
        LevelSumInsured = 1,
        IncreasingSumAssured = 2
    }
}
