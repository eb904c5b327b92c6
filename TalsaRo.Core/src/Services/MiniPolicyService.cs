/*
 * Wraps the mini-policy repository for callers, building SQL filter strings for family and agency
 * lookups and reshaping birthday results into records for the current year. Save and Delete stage
 * changes on the repository and then call Commit on the injected unit of work, so both objects
 * must share one store. The other methods pass straight through to the repository.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Services
{
    public class MiniPolicyService : IMiniPolicyService
    {

        private IUnitOfWork _unitOfWork;

        IMiniPolicyRepository _repository;

        public MiniPolicyService(IUnitOfWork unitOfWork, IMiniPolicyRepository repository)
        {
            _unitOfWork = unitOfWork; _repository = repository;
        }

        public MiniPolicy FindById(object id)
        {
            return _repository.FindById(id);
        }

        public IList<MiniPolicy> FindAll( int pageIndex, int pageSize)
        {
            // Unfiltered page ordered by "Doc Desc".
            return _repository.FindAll(string.Empty, "Doc Desc", pageIndex, pageSize);
        }

        public IList<MiniPolicy> FindAllStartingWith( string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            return _repository.FindAll(whereSql, orderBySql, pageIndex, pageSize);
        }

        public MiniPolicy FindByPolicyNo(string policyno)
        {
            return _repository.FindByPolicyNo(policyno); 
        }


        public void Save(MiniPolicy miniPolicy)
        {
            // Assigning through the indexer keyed by Id stores the policy, and Commit then writes
            // it.
            _repository[miniPolicy.Id] = miniPolicy;
            _unitOfWork.Commit();
        }

        public void Delete( IList<MiniPolicy> items)
        {
            // All deletions share one Commit after the loop; an empty list still commits.
            foreach (MiniPolicy item in items)
            {
                _repository.Delete(item);
            }
            _unitOfWork.Commit();
        }      

        public int TotalPolicies(string whereSql)
        {
            return _repository.TotalPolicies(whereSql);
        }
        
        public int TotalIncompletePolicies(string whereSql )
        {
            return _repository.TotalIncompletePolicies(whereSql);
        }
        
        public void DeleteAll(bool incomplete)
        {
            // Unlike Save and Delete, no Commit follows this call.
            _repository.DeleteAll(incomplete);
        }

        public IList<StringRecord> FindAllFamiliesStartingWith(string column, string value, int pageIndex, int pageSize)
        {
            var whereSql = string.Empty;
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Matches value anywhere in the column, not only at its start: "Ram" gives like
                // '%Ram%', and O'Neil becomes '%O''Neil%' after quote doubling. The column is
                // inserted as given, so it must be a column name. A null or blank value leaves
                // whereSql empty, so the page covers every family.
                whereSql = string.Format("{0} like '%{1}%' ", column, value.Replace("'", "''"));
            }
            return _repository.FindAllFamilies(whereSql, pageIndex, pageSize);
        }

        public void UpdateSearchContent()
        {
            _repository.UpdateSearchContent();
        }

        public IList<BirthdayRecord> BirthdayList(DateTime startDate, DateTime endDate)
        {
            IList<BirthdayRecord> list = new List<BirthdayRecord>();
            IList<MiniPolicy> policies = _repository.BirthdayList(startDate, endDate);
            foreach (MiniPolicy p in policies)
            {                
                // Moves each birth date into the current year and clamps the day to that month's
                // length, because new DateTime throws for a day past the month's end. A 29
                // February birthday becomes 28 February in a non-leap year. Age is measured at
                // endDate, not today.
                int day = Math.Min(p.Dob.Day, DateTime.DaysInMonth(DateTime.Today.Year, p.Dob.Month));
                list.Add(new BirthdayRecord() { Name= p.Name, Dob= new DateTime(DateTime.Today.Year, p.Dob.Month, day), Age = Helper.Age(false,p.Dob,endDate)});
            }
            return list;
        }

        public IList<StringRecord> AgencyList()
        {
            return _repository.AgencyList();
        }
        
        public IList<MiniPolicy> AllPoliciesOfAgency(string agencyCode)
        {
            // An empty order and page size int.MaxValue from index 0 fetch every matching policy;
            // a null or empty code returns null, not an empty list.
            if (!string.IsNullOrEmpty(agencyCode))
                return FindAllStartingWith("Agency = '" + agencyCode.Replace("'", "''") + "'", string.Empty, 0, int.MaxValue);
            return null;
        }
    }
}
