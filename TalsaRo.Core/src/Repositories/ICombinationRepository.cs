/*
 * Combination repository that can also fetch one PolicyDetail by id and find a Combination by
 * detail id.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public interface ICombinationRepository : IRepository<Combination>
    {
        PolicyDetail FindPolicyDetailById(object id);

        Combination FindByDetailId(object id);
    }
}
