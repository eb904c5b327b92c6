/*
 * Serves agency lookups, paged listings, saves and deletes by passing them to an agency
 * repository, and commits the unit of work after each write. FindInUse filters on the in-use flag
 * and sorts by name, and DefaultAgencyForDataDownload builds on it to choose one agency.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Infrastructure.RepositoryFramework;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class AgencyService : IAgencyService
    {
        private IAgencyRepository _repository;
        private IUnitOfWork _unitOfWork;

        public AgencyService(IUnitOfWork unitOfWork, IAgencyRepository repository)
        {
            _repository = repository;
            _unitOfWork = unitOfWork;
        }

        

        public Agency FindById(object key)
        {
            return _repository.FindById(key);
        }

        public Agency FindByName(string name)
        {
            return _repository.FindByName(name);
        }

        public Agency FindByAgencyCode(string agencyCode)
        {
            return _repository.FindByAgencyCode(agencyCode);
        }

        public Agency FindByPortalId(string portalId)
        {
            return _repository.FindByPortalId(portalId);
        }


        public IList<Agency> FindAll(int pageIndex, int pageSize)
        {
            return _repository.FindAll(string.Empty, string.Empty, pageIndex, pageSize);
        }

       
        public IList<Agency> FindAllStartingWith(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            return _repository.FindAll(whereSql, orderBySql, pageIndex, pageSize);
        }

        public IList<Agency> FindInUse(int pageIndex, int pageSize)
        {
            // The where and order-by arguments are SQL text fragments.
            return _repository.FindAll("Agency.Inuse = 1", "Name", pageIndex, pageSize);
        }

        /// <summary>
        /// Stores through the repository's indexer, keyed by the agency's Id, and then commits.
        /// </summary>
        public void Save(Agency agency)
        {
            ((IRepository<Agency>)_repository)[agency.Id] = agency;
            _unitOfWork.Commit();
        }

        public void Delete(IList<Agency> items)
        {
            foreach (var agency in items)
            {
                _repository.Delete(agency);
            }
            // Commit runs once, after every item is deleted, so the whole list goes out in one
            // commit.
            _unitOfWork.Commit();
        }

       
        public Agency DefaultAgencyForDataDownload()
        {
            // Page 0 with a page size of int.MaxValue fetches every in-use agency in one page.
            IList<Agency> agencyList = FindInUse(0, int.MaxValue);

            // if only one is in use then that is the default
            if (agencyList != null && agencyList.Count == 1)
                return agencyList[0];

            // else return the first in use that has portal user name, password and date of birth
            foreach(Agency agency in agencyList)
            {
                // Dob must be later than DateTime.MinValue. For example, if two agencies are in
                // use and only the second has a user name, a password and a Dob, the second is
                // returned.
                if (!string.IsNullOrEmpty(agency.NewPortalUserName) && !string.IsNullOrEmpty(agency.NewPortalPassword) && agency.Dob != null && agency.Dob > DateTime.MinValue)
                    return agency;
            }

            return null;  // no portal information is available
        }
    }
}
