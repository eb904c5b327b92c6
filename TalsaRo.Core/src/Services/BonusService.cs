/*
 * Looks up bonus rate rows for one bonus type, keeping that type's rows in memory and reusing them
 * until a different type is requested. The two BonusRate overloads match a row by term, sa range,
 * date window and revision flag, and one of them also matches by ppt. Both remember the last
 * arguments and result, so an identical repeat call skips the search. FutureBonusRate ignores
 * dates and takes the non-revision row with the highest ValuationYear. All lookups share the one
 * cached list and key fields, so an instance holds a single type's rates at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class BonusService : IBonusService
    {
        /// <summary>
        /// Holds only rows whose BonusType equals _type, filled by LoadBonus; every lookup filters
        /// this in-memory list rather than the repository.
        /// </summary>
        private IList<Bonus> _bonusRates;
        private DateTime _lastValuationOn = DateTime.MinValue;
        private string _type;
        private int _term;
        private int _ppt;
        private long _sa;
        private DateTime _asOnDate;
        private bool _revision;
        /// <summary>
        /// Last result of either BonusRate overload, which may be null when no row matched.
        /// </summary>
        private Bonus _bonusRate;
        private bool _byPpt;

        private readonly IBonusRepository _bonusRepository;
        public BonusService(IBonusRepository bonusRepository)
        {
            _bonusRepository = bonusRepository;
        }         

        public Bonus BonusRate(string type, int term, long sa, DateTime asOnDate, bool revision)
        {
            // A hit needs the previous call to have been this overload, without ppt, and every
            // argument to equal the stored key; a cached null is returned as well, so a miss is
            // not searched again.
            if (!_byPpt && type == _type && term == _term && sa == _sa && asOnDate == _asOnDate && revision == _revision)
                return _bonusRate;

            // LoadBonus must run before the key fields are set, because on a type change it zeroes
            // them and would wipe values assigned earlier.
            LoadBonus(type);
            _term = term;
            _sa = sa;
            _byPpt = false;
            _asOnDate = asOnDate;
            _revision = revision;

            // Every bound is inclusive and the first matching row in list order wins; for example
            // term 20 fits a row with FromTerm 16 and ToTerm 20 but not one with ToTerm 19. Yields
            // null when nothing fits.
            _bonusRate = _bonusRates.Where(x => x.BonusType == type && x.FromTerm <= term && x.ToTerm >= term &&
                                                  x.FromSa <= sa && x.ToSa >= sa && x.FromDoc <= asOnDate &&
                                                  x.ToDoc >= asOnDate && x.Revision == revision).FirstOrDefault();



            return _bonusRate;
        }

        public Bonus BonusRate(string type, int term, int ppt, long sa, DateTime asOnDate, bool revision)
        {
            // Both overloads share the cached key and result; _byPpt records which overload filled
            // it, so a hit needs the same overload and the fields compared here.
            if (_byPpt && type == _type && term == _term && ppt == _ppt && sa == _sa && asOnDate == _asOnDate && revision == _revision)
                return _bonusRate;

            LoadBonus(type);
            _term = term;
            _sa = sa;
            _ppt = ppt;
            _byPpt = true;
            _asOnDate = asOnDate;
            _revision = revision;

            // Same match as the overload without ppt plus an inclusive ppt range; for example ppt
            // 15 fits a row with FromPPT 10 and ToPPT 15.
            _bonusRate = _bonusRates.Where(x => x.BonusType == type && x.FromTerm <= term && x.ToTerm >= term && x.FromPPT <= ppt && x.ToPPT >= ppt &&
                                                  x.FromSa <= sa && x.ToSa >= sa && x.FromDoc <= asOnDate &&
                                                  x.ToDoc >= asOnDate && x.Revision == revision).FirstOrDefault();

            return _bonusRate;
        }

        private void LoadBonus(string type)
        {
            // Reloads when the type differs or no type is cached yet; a null or empty type
            // therefore queries the repository on every call.
            if ((!String.IsNullOrEmpty(_type) && type == _type)) return;

            _type = type;
            _term = 0;
            _ppt = 0;
            _sa = 0;
            _asOnDate = DateTime.MinValue;
            _revision = false;
            _lastValuationOn = DateTime.MinValue;


            // Filters by BonusType at the repository and copies the rows into a list, so later
            // lookups run in memory until the type changes.
            _bonusRates = _bonusRepository.Table.Where(x => x.BonusType == type).ToList();
        }

        /// <summary>
        /// Returns the cached list instance itself, so changes a caller makes to it affect later
        /// lookups.
        /// </summary>
        public IList<Bonus> BonusRate(string type)
        {
            LoadBonus(type);
            return _bonusRates;
        }

        public DateTime BonusLastValuationOn(string type)
        {
            // Returns the shared constant; the type argument is not read.
            return Constants.BONUS_LAST_VALUATION_DATE;
        }

        public decimal FutureBonusRate(string type, int term, long sa)
        {
            LoadBonus(type);

            // Only non-revision rows inside the term and sa ranges count, with no date check.
            // Descending ValuationYear order picks the latest, so rows for years 4 and 7 give the
            // year-7 rate. No match gives zero instead of null.
            var bonusRate = _bonusRates.Where(br => br.BonusType == type &&
                                                    br.FromTerm <= term &&
                                                    br.ToTerm >= term &&
                                                    br.FromSa <= sa &&
                                                    br.ToSa >= sa && br.Revision == false)
                                        .OrderByDescending(x => x.ValuationYear)
                                        .FirstOrDefault();
            return bonusRate == null ? decimal.Zero : bonusRate.Rate;
        }

        public decimal FutureBonusRate(string type, int term, int ppt, long sa)
        {
            LoadBonus(type);

            // Same selection as the overload above with an inclusive ppt range added.
            var bonusRate = _bonusRates.Where(br => br.BonusType == type &&
                                                    br.FromTerm <= term &&
                                                    br.ToTerm >= term &&
                                                    br.FromPPT <= ppt &&
                                                    br.ToPPT >= ppt &&
                                                    br.FromSa <= sa &&
                                                    br.ToSa >= sa && br.Revision == false)
                                        .OrderByDescending(x => x.ValuationYear)
                                        .FirstOrDefault();
            return bonusRate == null ? decimal.Zero : bonusRate.Rate;
        }


    }
}
