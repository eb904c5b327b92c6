/*
 * Looks up loyalty rate rows for a plan directly from the repository table on every call, with no
 * caching between calls.
 */
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Repositories;
using MvvmCross;

namespace TalsaRo.Core.Services
{
    public class LoyaltyService : ILoyaltyService
    {

        private ILoyaltyRepository _loyaltyRepository;

        public LoyaltyService(ILoyaltyRepository loyaltyRepository)
        {
            _loyaltyRepository = loyaltyRepository;
        }

        public Loyalty LaRate(int planId, int term,int duration)
        {
            // All four bounds are inclusive and the first match is returned, or null; for example
            // term 20 and duration 10 fit a row with terms 15 to 25 and years 6 to 10.
            return _loyaltyRepository.Table.Where(l=> l.PlanId == planId && 
                                                      l.FromTerm <= term && 
                                                      l.ToTerm >= term && 
                                                      l.FromYear <= duration && 
                                                      l.ToYear >= duration).FirstOrDefault();
        }

        public IEnumerable<Loyalty> LaRate(int planId)
        {
            // ToList materializes the plan's rows before returning them.
            return _loyaltyRepository.Table.Where(l => l.PlanId == planId).ToList(); ;
        }
    }
}
