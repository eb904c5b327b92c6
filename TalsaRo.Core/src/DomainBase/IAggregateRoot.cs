namespace TalsaRo.Core.DomainBase
{
    /// <summary>
    /// Marks the entities that have a repository of their own.
    /// </summary>
    public interface IAggregateRoot : IEntity
    {
    }
}
