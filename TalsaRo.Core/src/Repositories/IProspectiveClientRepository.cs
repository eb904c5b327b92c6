/*
 * ProspectiveClient repository that adds a lookup by name.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public interface IProspectiveClientRepository : IRepository<ProspectiveClient>
    {
        ProspectiveClient FindByName(string name);

    }
}
