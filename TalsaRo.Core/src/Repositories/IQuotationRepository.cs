/*
 * Quotation repository that can also fetch one PolicyDetail by id and find a Quotation by detail
 * id.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public interface IQuotationRepository : IRepository<Quotation>
    {
        PolicyDetail FindPolicyDetailById(object id);

        Quotation FindByDetailId(object id);
    }
}
