/*
 * Stores Quotation records: find one by its id or a detail id, fetch a PolicyDetail directly, page
 * all or column-filtered quotations, list a client's quotations, save, and delete.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IQuotationService
    {
        Quotation FindById (object id);
        Quotation FindByDetailId (object id);
        IList<Quotation> FindAll (int pageIndex, int pageSize);
        IList<Quotation> FindAllStartingWith(string column, string value, int pageIndex, int pageSize);
        IList<Quotation> FindAllOfClient (object prospectiveClientId);
        PolicyDetail FindPolicyDetailById (object id);
        void Save(Quotation quotation);
        void Delete(IList<Quotation> items);
    }
}
