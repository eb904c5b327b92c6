namespace TalsaRo.Core.DTO
{
    /// <summary>
    /// Marker for rows mapped to the data database.
    /// </summary>
    public interface IDto
    {
    }
}
