/*
 * Declares storage for Combination records: lookup by id, by a PolicyDetail id or by client; paged
 * lists shaped by whereSql and orderBySql text; save; and bulk delete.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface ICombinationService
    {
        Combination FindById (object id);
        IList<Combination> FindAllStartingWith(string whereSql, string orderBySql, int pageIndex, int pageSize);
        IList<Combination> FindAllOfClient(object prospectiveClientId);
        PolicyDetail FindPolicyDetailById (object id);
        Combination FindByDetailId (object id);
        void Save(Combination entity);
        void Delete(IList<Combination> items);
    }
}
