namespace TalsaRo.Core
{
    /// <summary>
    /// Action group of a contact type.
    /// </summary>
    public enum ContactTypeGroup
    {
        Call,
        Email,
        Fax,
        Facebook,
        Twitter,
        GooglePlus,
        Others
    }
}
