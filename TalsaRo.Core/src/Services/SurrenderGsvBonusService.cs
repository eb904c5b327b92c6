/*
 * Returns the surrender bonus rate for a plan id, term and year. It caches the rows of one plan
 * and term, plus the last answered triple and its rate.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Services
{
    public class SurrenderGsvBonusService : ISurrenderGsvBonusService
    {
        /// <summary>
        /// These four fields hold the last answer. Because they start at zero, a first call with id
        /// 0, term 0 and year 0 returns 0 without querying.
        /// </summary>
        int _id = 0;
        int _term = 0;
        int _year = 0;
        decimal _rate = 0;
        public readonly ISurrenderGsvBonusRepository _repository;

        IList<SurrenderGsvBonus> _basicRates = new List<SurrenderGsvBonus>();

        public SurrenderGsvBonusService(ISurrenderGsvBonusRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Queries only when the plan or term changes or no rows are cached, then records the pair
        /// that was loaded.
        /// </summary>
        void Load(int id, int term)
        {
            if (id != _id || term != _term || _basicRates.Count == 0)
            {
                _basicRates = _repository.Table.Where(s => s.PlanId == id && s.Term == term).ToList();
                _id = id;
                _term = term;
            }
        }

        /// <summary>
        /// Example: calling Factor(7, 20, 3) twice answers the second call from _rate. Factor(7,
        /// 20, 4) reuses the loaded rows and only filters by year. A missing row yields 0.
        /// </summary>
        public decimal Factor(int id, int term, int year)
        {
            if (id == _id && term == _term && year == _year)
                return _rate;
            Load(id, term);
            // These repeat what Load has set, then record the year so that the next identical call
            // is answered from _rate.
            _id = id;
            _term = term;
            _year = year;
            _rate = _basicRates.Where(s => s.PlanId == id && s.Term == term && s.Year == year).Select(s => s.Rate).FirstOrDefault();

            return _rate;
        }
    }
}
