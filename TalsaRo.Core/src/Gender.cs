namespace TalsaRo.Core
{
    /// <summary>
    /// Gender of a person; MALE and FEMALE are other names for Male and Female.
    /// </summary>
    public enum Gender
    {
        Male,
        Female,
        MALE = Male,
        FEMALE = Female
    }
}
