namespace TalsaRo.Core
{
    /// <summary>
    /// What a data import brings in.
    /// </summary>
    public enum PortalDataImportOption
    {
        Newpolicy,
        Fup,
        FupAndNewPolicy,
        Birthday,
        Doctor,
        TalsaRoFile,
        TalsaRoKekalSyndication
    }
}
