/*
 * MiniPolicy repository with lookup by policy number and counts of all or incomplete policies
 * under a raw where clause. It also offers bulk delete chosen by the incomplete flag, paged family
 * listing, search-content refresh, birthday lookups between two dates and an agency list.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Repositories
{
    public interface IMiniPolicyRepository : IRepository<MiniPolicy>
    {
        MiniPolicy FindByPolicyNo(string policyno);

        int TotalPolicies(string whereSql);

        int TotalIncompletePolicies(string whereSql);

        void DeleteAll(bool incomplete);

        IList<StringRecord> FindAllFamilies(string whereSql, int pageIndex, int pageSize);

        void UpdateSearchContent();

        IList<MiniPolicy> BirthdayList(DateTime startDate, DateTime endDate);

        IList<StringRecord> AgencyList();
    }
}
