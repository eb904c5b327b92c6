/*
 * Resolves an entity factory from the MvvmCross container for the requested aggregate type. Only
 * ProspectiveClient is mapped; any other type yields null, and types are matched by simple name
 * only.
 */
using MvvmCross;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Infrastructure.EntityFactoryFrameWork
{
    public static class EntityFactoryBuilder
    {
        public static IEntityFactory<T> BuildFactory<T>() where T:IAggregateRoot
        {
            IEntityFactory<T> factory = null;
            if(typeof(T).Name == typeof(ProspectiveClient).Name)
            {
                factory = Mvx.Resolve<IEntityFactory<ProspectiveClient>>() as IEntityFactory<T>;
            }
            return factory;
        }
    }
}
