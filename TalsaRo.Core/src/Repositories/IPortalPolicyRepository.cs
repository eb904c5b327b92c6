/*
 * PortalPolicy repository adding lookup by policy number and bulk deletion, either for one agency
 * id or for all.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public interface IPortalPolicyRepository : IRepository<PortalPolicy>
    {
        PortalPolicy FindByPolicyNo(string policyNo);

        void DeleteAllPolicyOfAgency(string agencyId);

        void DeleteAll();

    }
}
