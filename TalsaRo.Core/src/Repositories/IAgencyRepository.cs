/*
 * Agency repository adding lookups by portal id, name and agency code to the generic IRepository
 * members.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public interface IAgencyRepository : IRepository<Agency>
    {
        Agency FindByPortalId(string value);

        Agency FindByName(string name);

        Agency FindByAgencyCode(string agencyCode);
    }
}
