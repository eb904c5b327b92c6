/*
 * Builds a fixed list of ten rider types the first time it is needed and serves lookups from it.
 * Riders that take rates from the table receive the shared IRiderBasicPremiumService.
 */
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Riders;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Services
{
    public class RiderService : IRiderService
    {
        private IRiderBasicPremiumService _riderBasicPremiumService;

        public RiderService(IRiderBasicPremiumService riderBasicPremiumService)
        {
            _riderBasicPremiumService = riderBasicPremiumService;
        }

        private IList<IRider> _riders;

        /// <summary>
        /// Returns null when no rider has the given id; if ids repeat, the first in list order
        /// wins.
        /// </summary>
        public IRider FindRiderById(int id)
        {
            return AllRiders().Where(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// The same list instance goes to every caller, so a change made through one reference is
        /// seen by later lookups.
        /// </summary>
        public IList<IRider> AllRiders()
        {
            if (_riders == null)
            {
                UpdateRiders();
            }

            return _riders;
        }

        /// <summary>
        /// An existing list is cleared and refilled in place, so references held elsewhere see the
        /// new contents. The order of the Add calls is the order AllRiders returns.
        /// </summary>
        private void UpdateRiders()
        {
            if(_riders != null)
            {
                _riders.Clear();
            }
            else
            {
                _riders = new List<IRider>();
            }
            
            _riders.Add(new DabRider());
            _riders.Add(new TermRider(_riderBasicPremiumService));
            _riders.Add(new CiRider(_riderBasicPremiumService));
            _riders.Add(new CiPwbRider(_riderBasicPremiumService));
            _riders.Add(new PwbRider(_riderBasicPremiumService));
            _riders.Add(new FamilyBenefitRider(_riderBasicPremiumService));

            _riders.Add(new CdbRider());
            _riders.Add(new TermRiderNew(_riderBasicPremiumService));
            _riders.Add(new CinRider(_riderBasicPremiumService));
            _riders.Add(new AccidentOnlyRider());
        }
    }
}
