/*
 * Keeps PortalPolicy records: find one by policy number, list or delete those of an agency id,
 * save, delete chosen items, or delete everything.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;


namespace TalsaRo.Core.Services
{
    public interface IPortalPolicyService
    {
        PortalPolicy FindByPolicyNo(string policyNo);
        IList<PortalPolicy> AllPolicies(string agencyId);
        void Save(PortalPolicy portalPolicy);
        void Delete(IList<PortalPolicy> items);
        void DeleteAllPolicyOfAgency(string agencyId);
        void DeleteAll();
    }
}
