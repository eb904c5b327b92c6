namespace TalsaRo.Core
{
    /// <summary>
    /// Registration state of the app; a fresh install is Demo.
    /// </summary>
    public enum ApplicationStatus
    {
        Demo,
        Normal,
        LIVE
    }
}
