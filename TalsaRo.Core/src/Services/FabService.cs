/*
 * Finds fab rate rows by FabType, premium paid and sa range. It keeps one type's rows in memory
 * together with the last lookup's arguments and result. A call repeating the previous arguments
 * returns the stored result without searching.
 */
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class FabService : IFabService
    {
        private IFabRepository _fabRepository;
        private string _type;
        private int _premiumpaid;
        private long _sa;
        private Fab _rate;
        private IList<Fab> _fabRates;

        public FabService(IFabRepository fabRepository)
        {
            _fabRepository = fabRepository;
        }


        private void LoadRates(string type)
        {
            // Reloads when the type differs or no type is cached; a null or empty type reloads on
            // every call.
            if (!string.IsNullOrEmpty(_type) && type == _type)
                return;

            _type = type;
            _fabRates = _fabRepository.Table.Where(x => x.FabType == type).ToList();
        }

        public Fab FabRate(string type, int premiumPaid, long sa)
        {
            // The last key is compared first; on a match the stored _rate is returned, even when
            // it is null.
            if (_type != type || premiumPaid != _premiumpaid || sa != _sa)
            {
                LoadRates(type);
                _type = type;
                _premiumpaid = premiumPaid;
                _sa = sa;

                // Bounds are inclusive; for example premiumPaid 5 fits a row with FromPremiumPaid
                // 3 and ToPremiumPaid 5. The first match wins, or null if there is none.
                _rate = _fabRates.Where(fr => fr.FabType == type &&
                                   fr.FromPremiumPaid <= premiumPaid &&
                                   fr.ToPremiumPaid >= premiumPaid &&
                                   fr.FromSa <= sa &&
                                   fr.ToSa >= sa).FirstOrDefault();
            }
            return _rate;
        }

        public IList<Fab> FabRate(string type)
        {
            LoadRates(type);
            // Queries the repository again and returns a new list rather than the cached rows.
            return _fabRepository.Table.Where(fr => fr.FabType == type).ToList();

        }
    }
}
