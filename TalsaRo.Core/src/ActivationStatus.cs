namespace TalsaRo.Core
{
    /// <summary>
    /// Older name for the registered state: Activated is ApplicationStatus.LIVE.
    /// </summary>
    public static class ActivationStatus
    {
        public const ApplicationStatus Activated = ApplicationStatus.LIVE;
    }
}
