using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// The rest of IRepository over the fixed in-memory list; there is no table, so the where and
    /// order fragments are not applied.
    /// </summary>
    public partial class PromotionalSmsRepository
    {
        public IList<PromotionalSms> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            return FindAll(null, pageIndex, pageSize);
        }

        public void Add(PromotionalSms entity)
        {
            _list.Add(entity);
        }

        public void Delete(PromotionalSms entity)
        {
            _list.Remove(entity);
        }

        public PromotionalSms this[object key]
        {
            get { return FindById(key); }
            set
            {
                _list.Remove(FindById(key));
                _list.Add(value);
            }
        }
    }
}
