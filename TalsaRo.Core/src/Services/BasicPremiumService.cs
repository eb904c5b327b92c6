/*
 * Looks up basic premium rows for a plan, caching the rows for one plan and age at a time in
 * _basicPremiums. Most lookups load through LoadBasicPremium, then filter the cached list in
 * memory by term, Ppt, option, gender, sum assured or year. The plan-only overload queries the
 * repository directly and leaves the cache untouched.
 */
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Services
{
    public class BasicPremiumService : IBasicPremiumService
    {
        private readonly IBasicPremiumRepository _repository;
        private int _basicPremiumAge;

        /// <summary>
        /// Rows for the plan and age last loaded; stays null until LoadBasicPremium runs a query.
        /// </summary>
        private IList<BasicPremium> _basicPremiums;
        private int _planId;

        public BasicPremiumService(IBasicPremiumRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Queries only when the plan or age differs from the stored key; for the same pair it
        /// returns at once, keeping whatever list is held.
        /// </summary>
        private void LoadBasicPremium(int planId, int age)
        {
            if (_planId != planId || age != _basicPremiumAge)
            {
                _basicPremiums = _repository.Table.Where(x => x.PlanId == planId && x.Age == age).ToList();
                _planId = planId;
                _basicPremiumAge = age;
            }
        }

        public BasicPremium BasicPremium(int planId, int age, int term, int ppt, int year, int? sa)
        {
            if (_planId != planId || _basicPremiumAge != age || _basicPremiums.Count == 0)
            {
                LoadBasicPremium(planId, age);
            }
            var basicPremiums = _basicPremiums.Where(x => x.Term == term && x.Ppt == ppt);
            // When sa is null the sum-assured band filter is skipped. Otherwise both band ends are
            // inclusive, so sa 500000 matches a row with ToSa 500000.
            if (sa.HasValue)
            {
                basicPremiums = basicPremiums.Where(x => sa >= x.FromSa && sa <= x.ToSa);
            }
            // Among rows whose sum-assured band matches and whose FromYear is not after the given
            // year, the one with the latest FromYear is chosen. Returns null when nothing matches.
            return basicPremiums.Where(x => x.FromYear <= year).OrderByDescending(x => x.FromYear).FirstOrDefault();
        }

        /// <summary>
        /// Bypasses the cache and returns every row of the plan across all ages.
        /// </summary>
        public IList<BasicPremium> BasicPremium(int planId)
        {
            return _repository.Table.Where(x => x.PlanId == planId).ToList();
        }

        /// <summary>
        /// Hands back the cached list itself, not a copy.
        /// </summary>
        public IList<BasicPremium> BasicPremium(int planId, int age)
        {
            LoadBasicPremium(planId, age);
            return _basicPremiums;
        }

        public IList<BasicPremium> BasicPremium(int planId, int age, int term)
        {
            LoadBasicPremium(planId, age);
            return _basicPremiums.Where(x => x.Term == term).ToList();
        }

        public IList<BasicPremium> BasicPremium(int planId, int age, Gender gender)
        {
            LoadBasicPremium(planId, age);
            return _basicPremiums.Where(x => x.Gender == (int)gender).ToList();
        }

        public BasicPremium BasicPremium(int planId, int age, int term, int ppt, int? option)
        {
            if (_planId != planId || _basicPremiumAge != age || _basicPremiums.Count == 0)
            {
                LoadBasicPremium(planId, age);
            }
            var basicPremiums = _basicPremiums.Where(x => x.Term == term && x.Ppt == ppt);
            // A null or non-positive option means no option filter, so the first row for the term
            // and Ppt in stored order is returned.
            if (option != null && option > 0)
            {
                basicPremiums = basicPremiums.Where(x => x.PlanOption == option);
            }
            return basicPremiums.FirstOrDefault();
        }

        public BasicPremium BasicPremium(int planId, int age, int term, int ppt, int option, Gender gender)
        {
            if (_planId != planId || _basicPremiumAge != age || _basicPremiums.Count == 0)
            {
                LoadBasicPremium(planId, age);
            }
            // All four criteria must match; gender is compared through its int value because rows
            // store it as an int.
            var basicPremiums = _basicPremiums.Where(x => x.PlanOption == option && x.Term == term && x.Ppt == ppt && x.Gender == (int)gender);
            return basicPremiums.FirstOrDefault();
        }
    }
}
