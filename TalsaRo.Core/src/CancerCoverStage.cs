namespace TalsaRo.Core
{
    /// <summary>
    /// Stage of a cancer claim.
    /// </summary>
    public enum CancerCoverStage
    {
        Stage1 = 1,
        Stage2 = 2
    }
}
