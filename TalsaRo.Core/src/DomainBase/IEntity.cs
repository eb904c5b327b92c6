namespace TalsaRo.Core.DomainBase
{
    /// <summary>
    /// Anything with an identity that the unit of work can persist.
    /// </summary>
    public interface IEntity
    {
        object Id { get; }
    }
}
