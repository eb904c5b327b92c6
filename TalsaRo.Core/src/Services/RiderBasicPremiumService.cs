/*
 * Looks up rider premium rates in the rate table. It caches the rows of one rider and age at a
 * time, so repeated calls for that pair run no new query. Both BasicPremium overloads first make
 * sure the cache holds the right rows. They then filter by term and ppt, and by plan in the second
 * overload, and return the first match's rate, or 0 when nothing matches. FemaleRate is returned
 * only for a female and the rider id equal to Constants.CinRiderId.
 */
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;
using System.Linq;
using TalsaRo.Core.NavigationEntities;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public class RiderBasicPremiumService : IRiderBasicPremiumService
   {
         
        private readonly IRiderBasicPremiumRepository _repository;
        private IList<RiderBasicPremium> _basicPremiums;
        private int _riderId;
        private int _basicPremiumAge;

        public RiderBasicPremiumService(IRiderBasicPremiumRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Skips the query when the requested pair is already cached. Otherwise it replaces the
        /// cached rows and records the new pair.
        /// </summary>
        private void LoadBasicPremium(int riderId, int age)
        {
            if(_riderId == riderId && age == _basicPremiumAge)
            {
                return;
            }

            _basicPremiums = _repository.Table.Where(x => x.RiderId == riderId && x.Age == age).ToList();

            _riderId = riderId;
            _basicPremiumAge = age;
        }

        public virtual decimal BasicPremium(int riderId, int age, int term, int ppt, Gender gender)
        {
            // Reloads when the rider or age differs or the cached list is empty. For the same
            // pair, LoadBasicPremium returns early, so an empty list for that pair is not queried
            // again.
            if(_riderId != riderId || _basicPremiumAge != age || _basicPremiums.Count == 0)
            {
                LoadBasicPremium(riderId, age);
            }
            // Example: rider 5, age 30, term 20, ppt 20 returns the Rate of the first cached row
            // with Term 20 and Ppt 20, or 0M when there is none.
            var filterbasicPremiums = _basicPremiums.Where(x => x.Term == term && x.Ppt == ppt);
            if(filterbasicPremiums != null)
            {
                var basicPremium = filterbasicPremiums.FirstOrDefault();
                if (basicPremium == null)
                {
                    return 0M;
                }

                // The female rate applies only to the rider whose id equals Constants.CinRiderId;
                // every other rider uses Rate for both genders.
                if(Gender.Female == gender && riderId == Constants.CinRiderId)
                {
                    return basicPremium.FemaleRate; 
                }
                return basicPremium.Rate;
            }
            
            return 0M;
        }

        /// <summary>
        /// Works like the other overload but also matches PlanId. The cache is still keyed only by
        /// rider and age, so both overloads share the same loaded rows.
        /// </summary>
        public virtual decimal BasicPremium(int riderId, int planId, int age, int term, int ppt, Gender gender)
        {
            if (_riderId != riderId || _basicPremiumAge != age || _basicPremiums.Count == 0)
            {
                LoadBasicPremium(riderId, age);
            }

            var filterBasicPremium = _basicPremiums.Where(x =>  x.PlanId == planId && x.Term == term && x.Ppt == ppt);
            if (filterBasicPremium != null)
            {
                if (Gender.Female == gender && riderId == Constants.CinRiderId)
                {
                    var riderBasicPremium = filterBasicPremium.FirstOrDefault();
                    return riderBasicPremium == null ? 0 : riderBasicPremium.FemaleRate;
                }

                var result = filterBasicPremium.FirstOrDefault();
                return result == null ? 0 : result.Rate;
            }

            return 0M;
        }
    }
}
