/*
 * Builds one fixed catalogue of plan objects, keeps it in memory, and answers queries over it by
 * date, name or number. The catalogue is created on the first call to AllPlans and reused on every
 * later call. Each plan is handed the same calculation service instances that this class receives
 * in its constructor. Every public query starts from AllPlans, so each one returns a fresh list of
 * the shared plan instances, ordered by Id.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;

using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Services
{
	/// <summary>
	/// Holds the calculation services only so it can pass them into each plan's constructor. No
	/// method here calls those services itself; all its own work is filtering and sorting the
	/// cached plans.
	/// </summary>
	public class PlanService : IPlanService
	{
		/// <summary>
		/// Lazily filled catalogue. It stays null until AllPlans first runs, and callers never
		/// receive this list itself, only sorted copies of it.
		/// </summary>
		private IList<IPlan> _plans;
		private IBasicPremiumService _basicPremiumService;
		private IBonusService _bonusService;
		private ISurrenderService _surrenderService;
		private IFabService _fabService;
		private IRiderService _riderService;
		private ILoyaltyService _loyaltyService;
		private ISurrenderGsvService _surrenderGsvService;
		private ISurrenderGsvBonusService _surrenderGsvBonusService;
		/// <summary>
		/// The only service used by just some plans: it goes to the six plan types built with an
		/// extra annuity argument.
		/// </summary>
		private IBasicAnnuityService _basicAnnuitySerice;
		/// <summary>
		/// Passed only to LicPlan818, the single plan whose constructor takes the factory.
		/// </summary>
		private IPlanFactory _planFactory;

		/// <summary>
		/// Only stores the injected services; no plan is built until the first query. Each argument
		/// is kept exactly as received, with no null check here.
		/// </summary>
		public PlanService(IBasicPremiumService basicPremiumService,
						   IBonusService bonusService, ISurrenderService surrenderService,
						   IFabService fabService, IRiderService riderService,
						   ILoyaltyService loyaltyService,
						   ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService,
						   IBasicAnnuityService basicAnnuityService,
						   IPlanFactory planFactory)
		{
			_basicPremiumService = basicPremiumService;
			_bonusService = bonusService;
			_surrenderService = surrenderService;
			_fabService = fabService;
			_riderService = riderService;
			_loyaltyService = loyaltyService;
			_surrenderGsvService = surrenderGsvService;
			_surrenderGsvBonusService = surrenderGsvBonusService;
			_basicAnnuitySerice = basicAnnuityService;
			_planFactory = planFactory;
		}

        /// <summary>
        /// Returns the whole catalogue ordered by Id, building it first if this is the first call.
        /// Every other query goes through this method, so all of them trigger the build the same
        /// way.
        /// </summary>
        public IList<IPlan> AllPlans()
		{
			// The null check is what makes the build happen once. Later calls skip updatePlans and
			// reuse the plan instances already created.
			if (_plans == null)
			{
				updatePlans();
			}
			// OrderBy followed by ToList returns a new list on each call. Callers can add to or
			// remove from the result without changing the cached catalogue, but its elements are
			// the same plan objects the cache holds. OrderBy is stable, so plans with equal Ids
			// keep the order in which they were added below.
			return _plans.OrderBy(x => x.Id).ToList();
		}

		/// <summary>
		/// Fills the catalogue with one new instance of each plan class. It empties a list that
		/// already exists, or creates a new list when there is none, so the result never holds two
		/// copies of the same set.
		/// </summary>
		private void updatePlans()
		{
			if (_plans != null)
			{
				_plans.Clear();
			}
			else
			{
				_plans = new List<IPlan>();
			}
			// Add order does not decide the order callers see, because AllPlans sorts by Id. A new
			// plan only needs its own Add line here, with the constructor arguments its class
			// expects.
			_plans.Add(new LicPlan814(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan815(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan816(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan817(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			// Takes the plan factory as a ninth argument on top of the eight services every plan
			// receives.
			_plans.Add(new LicPlan818(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService, _planFactory));
			_plans.Add(new LicPlan820(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan821(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan822(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan823(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			// One of six plans, together with 842, 850, 856, 857 and 858, that also receive the
			// basic annuity service. Their constructors take nine arguments instead of eight.
			_plans.Add(new LicPlan189(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService, _basicAnnuitySerice));
			_plans.Add(new LicPlan826(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan827(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan828(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan830(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan904(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan905(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan831(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan832(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan833(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan834(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan835(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan836(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan837(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan838(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan14(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan75(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan2(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan5(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan8(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan48(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan90(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan93(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan102(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan106(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan107(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan108(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan133(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan149(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan159(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan807(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan841(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan842(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService, _basicAnnuitySerice));
			_plans.Add(new LicPlan843(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan844(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan845(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan846(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan848(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan850(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService, _basicAnnuitySerice));
			_plans.Add(new LicPlan851(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan853(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan855(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan914(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan915(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan916(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan917(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan920(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan921(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan932(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan933(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan934(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan936(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan943(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan944(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan945(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan947(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan948(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan951(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan852(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan856(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService, _basicAnnuitySerice));
			_plans.Add(new LicPlan857(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService, _basicAnnuitySerice));
			_plans.Add(new LicPlan935(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan849(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan858(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService, _basicAnnuitySerice));
			_plans.Add(new LicPlan860(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan861(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan859(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan863(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
			_plans.Add(new LicPlan865(_basicPremiumService, _bonusService, _fabService, _surrenderService, _riderService, _loyaltyService, _surrenderGsvService, _surrenderGsvBonusService));
		}

		/// <summary>
		/// Plans whose EndDate is strictly before the given date. For example, a plan whose EndDate
		/// equals the date exactly is still active on that date and is not returned here.
		/// </summary>
		public IList<IPlan> ExpiredPlans(DateTime date)
		{
			// The filter keeps the order it receives, so the extra OrderBy leaves the Id order
			// from AllPlans unchanged.
			return AllPlans().Where(p => p.EndDate < date).OrderBy(p => p.Id).ToList();
		}

        /// <summary>
        /// Plans in force on the given date, with both ends inclusive. A plan whose StartDate or
        /// EndDate equals the date counts as active. A plan that starts after the date falls in
        /// neither this list nor ExpiredPlans.
        /// </summary>
        public IList<IPlan> ActivePlans(DateTime date)
		{
			// Active and expired are exclusive: active needs EndDate at or after the date, and
			// expired needs EndDate before it. For example, with EndDate on day 10, a query for
			// day 10 returns the plan as active, and a query for day 11 returns it as expired.
			return AllPlans().Where(p => p.StartDate <= date && p.EndDate >= date).OrderBy(p => p.Id).ToList();
		}

        /// <summary>
        /// Case-insensitive substring match on FullName. Both sides are upper-cased with the
        /// current culture before Contains compares them. For example, "tech" matches a FullName
        /// containing "TECH". An empty name matches every plan, because Contains with an empty
        /// string is true. A null name throws when ToUpper is called on it.
        /// </summary>
        public IList<IPlan> PlansWithName(string name)
		{
			return AllPlans().Where(p => p.FullName.ToUpper().Contains(name.ToUpper())).OrderBy(p => p.Id).ToList();
		}

        /// <summary>
        /// Returns the plan whose No equals the argument, using exact and case-sensitive string
        /// equality, or null when none matches. If several plans share a No, the one with the
        /// lowest Id wins, because AllPlans is already sorted.
        /// </summary>
        public IPlan FindByNo(string no)
		{
			// FirstOrDefault stops at the first match, so duplicates after it are never looked at.
			return AllPlans().Where(p => p.No == no).FirstOrDefault();
		}

        /// <summary>
        /// First narrows the plans to those active on the date, then applies the same
        /// case-insensitive FullName match as PlansWithName. The result is therefore the overlap of
        /// ActivePlans and PlansWithName, still ordered by Id.
        /// </summary>
        public IList<IPlan> ActivePlansWithName(string name, DateTime date)
		{
			return ActivePlans(date).Where(p => p.FullName.ToUpper().Contains(name.ToUpper())).OrderBy(p => p.Id).ToList();
		}

        /// <summary>
        /// Same as ActivePlansWithName, but it starts from the plans whose EndDate is strictly
        /// before the date. An empty name returns every expired plan, and a null name throws in the
        /// same way as in PlansWithName.
        /// </summary>
        public IList<IPlan> ExpiredPlansWithName(string name, DateTime date)
		{
			return ExpiredPlans(date).Where(p => p.FullName.ToUpper().Contains(name.ToUpper())).OrderBy(p => p.Id).ToList();
		}
	}
}
