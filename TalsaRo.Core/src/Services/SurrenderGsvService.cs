/*
 * Returns the guaranteed surrender value rate for a plan id, term and year. It caches the table
 * rows of one plan and term, and also the last triple and its rate.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Services
{

    public class SurrenderGsvService : ISurrenderGsvService
    {
        /// <summary>
        /// Key and value of the last answer. Starting at zero, a first call of Factor(0, 0, 0)
        /// returns 0 without a query.
        /// </summary>
        int _id = 0;
        int _term = 0;
        int _year = 0;
        decimal _rate = 0;
        public readonly ISurrenderGsvRepository _repository;

        IList<SurrenderGsv> _basicRates = new List<SurrenderGsv>();

        public SurrenderGsvService(ISurrenderGsvRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Reloads when the plan or term changes, or when the cached list is empty, and then
        /// records the loaded pair.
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
        /// A repeated triple is answered from _rate. A new year for the same plan and term only
        /// filters the cached rows, and a year with no row gives 0.
        /// </summary>
        public decimal Factor(int id, int term, int year)
        {
            if (id == _id && term == _term && year == _year)
                return _rate;
            Load(id, term);
            _year = year;
            _rate = _basicRates.Where(s => s.PlanId == id && s.Term == term && s.Year == year).Select(s => s.Rate).FirstOrDefault();

            return _rate;
        }
    }
}
