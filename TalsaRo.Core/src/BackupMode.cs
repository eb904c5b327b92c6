namespace TalsaRo.Core
{
    /// <summary>
    /// Backup or restore of the data database.
    /// </summary>
    public enum BackupMode
    {
        Backup,
        Restore
    }
}
