namespace TalsaRo.Core
{
    /// <summary>
    /// Kind of contact number or handle.
    /// </summary>
    public enum ContactType
    {
        Mobile,
        ResidencePhone,
        OfficePhone,
        Telephone,
        Email,
        Fax,
        Facebook,
        Twitter,
        GooglePlus
    }
}
