/*
 * Stores ProspectiveClient records: lookup by object key or by name, paged listing with or without
 * a column and value filter, save, and deletion of a given list.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IProspectiveClientService
    {
        ProspectiveClient FindById(object key);
        ProspectiveClient FindByName(string name);
        IList<ProspectiveClient> FindAll (int pageIndex, int pageSize);
        IList<ProspectiveClient> FindAllStartingWith(string column, string value, int pageIndex, int pageSize);
        void Save(ProspectiveClient prospectiveClient);
        void Delete(IList<ProspectiveClient> items);
    }
}
