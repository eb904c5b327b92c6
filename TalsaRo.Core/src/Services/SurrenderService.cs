/*
 * Looks up surrender factors by table, term and duration, keeping two caches: the last answer, and
 * a slice of the repository's rows for the current table. SurrenderFactor checks the answer cache
 * first, calls Load to refresh the slice when needed, then searches the slice. An unmatched key
 * yields 0, which is cached like any other result.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using System.Linq;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public class SurrenderService : ISurrenderService
    {
        private string _table;
        private int _term;
        private int _storedTerm;
        private decimal _duration;
        private decimal _rate;
        public readonly ISurrenderRepository _repository;
        private IList<Surrender> _basicRates = new List<Surrender>();

        public SurrenderService(ISurrenderRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Table 2A keeps every row from the requested term upward, so later larger terms reuse it.
        /// Only a new table, a smaller term or an empty slice triggers a reload.
        /// </summary>
        private void Load(string table, int term)
        {
            if (table == "2A")
            {
                if (table != _table || term < _storedTerm || _basicRates.Count == 0)
                {
                    _basicRates = _repository.Table.Where(s => s.FactorTable == table && s.Term >= term).ToList();
                    _table = table;
                    _storedTerm = term;
                }
            }
            else if (table != _table || term < _storedTerm || term > _storedTerm + 5
                                    || _basicRates.Count == 0)
            {
                // Other tables hold a six-term window: after loading term 10, terms 10 to 15 reuse
                // it, while 16 or 9 reload.
                _basicRates = _repository.Table
                                            .Where(s => s.FactorTable == table && s.Term >= term && s.Term <= term + 5)
                                            .ToList();
                _table = table;
                _storedTerm = term;
            }
        }

        public decimal SurrenderFactor(string table, int term, decimal duration)
        {
            if (table == _table && term == _term && duration == _duration)
            {
                return _rate;
            }
            Load(table, term);
            _table = table;
            _term = term;
            _duration = duration;

            var factor = _basicRates.Where(s => s.FactorTable == table && s.Term == term && s.Duration == duration)
                                    .FirstOrDefault();

            if (factor != null)
            {
                _rate = factor.Rate;
            }
            else
            {
                _rate = 0;
            }
            return _rate;
        }
    }
}
