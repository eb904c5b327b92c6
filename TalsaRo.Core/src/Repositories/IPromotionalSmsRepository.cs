/*
 * PromotionalSms repository with an extra paged FindAll that filters by one value instead of raw
 * SQL fragments.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public interface IPromotionalSmsRepository : IRepository<PromotionalSms>
    {
        IList<PromotionalSms> FindAll(string value, int pageIndex, int pageSize);
    }
}
