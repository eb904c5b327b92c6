using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Infrastructure.EntityFactoryFrameWork
{
    public class ProspectiveClientFactory : IEntityFactory<ProspectiveClient>
    {
        public ProspectiveClient BuildEntity(IRepository<ProspectiveClient> repository, object key)
        {
            return repository.FindById(key);
        }
    }
}
