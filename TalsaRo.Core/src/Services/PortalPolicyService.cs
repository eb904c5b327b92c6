/*
 * Passes portal-policy operations to the repository and commits the injected unit of work after
 * Save and Delete, but not after the two bulk deletes.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Repositories;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public class PortalPolicyService : IPortalPolicyService
    {
        private IPortalPolicyRepository _portalPolicyRepository;
        private IUnitOfWork _unitOfWork;

        public PortalPolicyService(IUnitOfWork unitOfWork, IPortalPolicyRepository repository)
        {
            _portalPolicyRepository = repository;
            _unitOfWork = unitOfWork;
        }

        public PortalPolicy FindByPolicyNo(string policyNo)
        {
            return _portalPolicyRepository.FindByPolicyNo(policyNo);
        }

        public void Delete(IList<PortalPolicy> items)
        {
            // A single Commit covers all deletions, and it runs even for an empty list.
            foreach (PortalPolicy p in items)
            {
                _portalPolicyRepository.Delete(p);
            }

            _unitOfWork.Commit();
        }

        public void Save(PortalPolicy portalPolicy)
        {
            _portalPolicyRepository[portalPolicy.Id] = portalPolicy;
            _unitOfWork.Commit();
        }

        public void DeleteAllPolicyOfAgency(string agencyCode)
        {
            _portalPolicyRepository.DeleteAllPolicyOfAgency(agencyCode);
        }

        public void DeleteAll()
        {
            _portalPolicyRepository.DeleteAll();
        }

        public IList<PortalPolicy> AllPolicies(string agencyCode)
        {
            // Single quotes in the code are doubled before it is quoted into the filter. A null
            // code becomes an empty string through ?. and concatenation, which gives AgencyCode =
            // '' rather than an exception. Page 0 with size Int32.MaxValue returns every match.
            return _portalPolicyRepository.FindAll("PortalPolicy.AgencyCode = '" + agencyCode?.Replace("'", "''") + "'", "", 0, Int32.MaxValue);
        }
    }
}
