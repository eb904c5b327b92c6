/*
 * Declares storage and queries for MiniPolicy records: lookup by id or policy number, paged lists
 * filtered by SQL text, counts, family, birthday and agency lists, save, and deletion.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Services
{
    public interface IMiniPolicyService
    {
        MiniPolicy FindById(object id);
        IList<MiniPolicy> FindAll (int pageIndex, int pageSize);
        IList<MiniPolicy> FindAllStartingWith(string whereSql, string sortSql, int pageIndex, int pageSize);
        /// <summary>
        /// Families are paged by a column name and value and come back as StringRecord rows, not
        /// MiniPolicy entities.
        /// </summary>
        IList<StringRecord> FindAllFamiliesStartingWith(string column, string value, int pageIndex, int pageSize);
        /// <summary>
        /// BirthdayList takes a start and end date and returns BirthdayRecord rows.
        /// </summary>
        IList<BirthdayRecord> BirthdayList(DateTime startDate, DateTime endDate);
        IList<StringRecord> AgencyList();
        IList<MiniPolicy> AllPoliciesOfAgency(string agencyId);
        MiniPolicy FindByPolicyNo(string policyno);
        int TotalPolicies(string whereSql);
        int TotalIncompletePolicies(string whereSql);
        void Save(MiniPolicy miniPolicy);
        void Delete(IList<MiniPolicy> items);
        void DeleteAll(bool incomplete);
        void UpdateSearchContent();
    }
}
