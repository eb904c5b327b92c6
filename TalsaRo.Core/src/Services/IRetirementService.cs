using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IRetirementService
    {
        Retirement FindById(object id);
        IList<Retirement> FindAll(int pageIndex, int pageSize);
        IList<Retirement> FindAllStartingWith(string whereSql, string orderBySql, int pageIndex, int pageSize);
        void Save(Retirement retirement);
        void Delete(IList<Retirement> items);
    }
}
