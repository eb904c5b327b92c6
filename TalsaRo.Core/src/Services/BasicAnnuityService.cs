/*
 * Looks up annuity rate rows for a plan, annuity option, age and joint age, and reads one payout
 * rate from them by payment mode and deferment period. Both public methods go through
 * LoadBasicAnnuity. It picks a repository table by plan and option, maps the rows to
 * BasicAnnuityDto and keeps the result in _basicAnnuties along with the key it was loaded for.
 * Repeated calls with the same key reuse that list without querying the repository, so an instance
 * carries state from one call to the next.
 */
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Services
{
    public class BasicAnnuityService : IBasicAnnuityService
    {
        private readonly IBasicAnnuityRepository _repository;
        /// <summary>
        /// Rows from the last load, and null until the first call; together with _planId,
        /// _annuityOption, _age and _jointAge it forms a one-entry cache.
        /// </summary>
        private IList<BasicAnnuityDto> _basicAnnuties;
        private int _planId;
        private AnnuityOption _annuityOption;
        private int _defermentPeriod;
        private decimal _rate;
        private int _age;
        private int _jointAge;

        public BasicAnnuityService(IBasicAnnuityRepository repository)
        {
            _repository = repository;
        }

        #region Private Members
        /// <summary>
        /// Reloads only when nothing is cached or any of the four key values differs from the last
        /// load. An empty result is still a non-null list, so it counts as cached.
        /// </summary>
        private void LoadBasicAnnuity(int planId, AnnuityOption annuityOption, int age, int jointAge)
        {
            if (_basicAnnuties == null || planId != _planId || annuityOption != _annuityOption || age != _age || jointAge != _jointAge)
            {
                // The enum is converted once because the repository rows hold the option as an int
                // id.
                var annuityOptionId = (int)annuityOption;

                // Plan 850 spreads its rates over several tables chosen by annuity option. An
                // option not handled here leaves an empty list, so rate lookups for it return
                // zero.
                if (planId == 850)
                {
                    if (annuityOption == AnnuityOption.ForLife || annuityOption == AnnuityOption.For5 || annuityOption == AnnuityOption.For10 || annuityOption == AnnuityOption.For15 || annuityOption == AnnuityOption.For20 || annuityOption == AnnuityOption.Increasing3Percent || annuityOption == AnnuityOption.ReturnOfPurchasePrice)
                    {
                        // The seven options listed share one table, sorted by Term so the list
                        // runs in deferment-period order.
                        _basicAnnuties = _repository.BasicAnnuity850A2GTable.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).OrderBy(o => o.Term).ToList();
                    }
                    else if (annuityOption == AnnuityOption.ToSpouse50)
                    {
                        // ToSpouse50 rows come from their own table and keep repository order;
                        // unlike the branch above they are not sorted by Term.
                        _basicAnnuties = _repository.BasicAnnuity850HTable.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();
                    }
                    else if (annuityOption == AnnuityOption.ToSpouse100)
                    {
                        _basicAnnuties = _repository.BasicAnnuity850ITable.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();
                    }
                    else if (annuityOption == AnnuityOption.ToSpouseRPP)
                    {
                        // ToSpouseRPP rates are split over five tables by term range. Each table
                        // is queried with the same filter, and the pieces are merged below.
                        var jTermZero = _repository.BasicAnnuity850JTerm0Table.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();

                        var jTerm1To5 = _repository.BasicAnnuity850JTerm1To5Table.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();

                        var jTerm6To10 = _repository.BasicAnnuity850JTerm6To10Table.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();

                        var jTerm11To15 = _repository.BasicAnnuity850JTerm11To15Table.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();

                        var jTerm16To20 = _repository.BasicAnnuity850JTerm16To20Table.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                            Select(a => new BasicAnnuityDto { PlanId = 850, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();

                        var basicAnnuities = new List<BasicAnnuityDto>();
                        if (jTermZero != null)
                        {
                            basicAnnuities.AddRange(jTermZero);
                        }
                        if (jTerm1To5 != null)
                        {
                            basicAnnuities.AddRange(jTerm1To5);
                        }
                        if (jTerm6To10 != null)
                        {
                            basicAnnuities.AddRange(jTerm6To10);
                        }
                        if (jTerm11To15 != null)
                        {
                            basicAnnuities.AddRange(jTerm11To15);
                        }
                        if (jTerm16To20 != null)
                        {
                            basicAnnuities.AddRange(jTerm16To20);
                        }
                        // Sorting after the merge gives one list ordered by Term. For example,
                        // rows with terms 12, 0 and 3 from three tables end up as 0, 3, 12.
                        _basicAnnuties = basicAnnuities.OrderBy(x => x.Term).ToList();
                    }
                    else
                    {
                        _basicAnnuties = new List<BasicAnnuityDto>();
                    }
                }
                else if (planId == 857)
                {
                    // Term is not copied for plan 857, so every row keeps the DTO's default Term.
                    // BasicAnnuity finds a row only when the deferment period equals that default.
                    _basicAnnuties = _repository.BasicAnnuity857Table.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                        Select(a => new BasicAnnuityDto { PlanId = 857, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Yly = a.Yly, Hly = a.Hly, Qly = a.Qly, Mly = a.Mly }).ToList();
                }
                else if (planId == 858)
                {
                    // Plan 858 keeps only the yearly rate and sets the other three modes to zero,
                    // so BasicAnnuity returns 0 for half-yearly, quarterly or monthly requests.
                    _basicAnnuties = _repository.BasicAnnuity858Table.Where(x => x.AnnuityOptionId == annuityOptionId && x.Age == age && x.JointAge == jointAge).
                        Select(a => new BasicAnnuityDto { PlanId = 858, AnnuityOptionId = a.AnnuityOptionId, Age = a.Age, JointAge = a.JointAge, Term = a.Term, Yly = a.Yly, Hly = 0m, Qly = 0m, Mly = 0m }).ToList();
                }
                else
                {
                    // This table already yields BasicAnnuityDto rows and is filtered by plan,
                    // option and age only. jointAge does not narrow this query, though it is still
                    // stored as part of the cache key.
                    _basicAnnuties = _repository.Table.Where(x => x.PlanId == planId && x.AnnuityOptionId == annuityOptionId && x.Age == age).ToList();
                }
                // The key is recorded after the list is assigned, so the next call with identical
                // arguments takes the cached path.
                _planId = planId;
                _annuityOption = annuityOption;
                _age = age;
                _jointAge = jointAge;
            }
        }
        #endregion

        #region BasicAnnuity
        /// <summary>
        /// Returns the rate from the row whose Term equals defermentPeriod, in the column chosen by
        /// mode. Returns 0 when no row has that term or the mode is none of the four handled
        /// values. Example: defermentPeriod 10 with Mode.Qly returns the Qly value of the Term 10
        /// row; if two rows share term 10, the first in list order wins.
        /// </summary>
        public decimal BasicAnnuity(int planId, AnnuityOption annuityOption, int age, int jointAge, Mode mode, int defermentPeriod)
        {
            var rate = 0m;
            LoadBasicAnnuity(planId, annuityOption, age, jointAge);
            if (_basicAnnuties != null)
            {
                var basicAnnuity = _basicAnnuties.Where(x => x.Term == defermentPeriod).FirstOrDefault();
                if (basicAnnuity != null)
                {
                    if (mode == Mode.Yly)
                    {
                        rate = basicAnnuity.Yly;
                    }
                    else if (mode == Mode.Hly)
                    {
                        rate = basicAnnuity.Hly;
                    }
                    else if (mode == Mode.Qly)
                    {
                        rate = basicAnnuity.Qly;
                    }
                    else if (mode == Mode.Mly)
                    {
                        rate = basicAnnuity.Mly;
                    }
                    _rate = rate;
                }
            }
            return rate;
        }

        /// <summary>
        /// Returns the cached list itself rather than a copy, so changes made by the caller show up
        /// in later rate lookups for the same key.
        /// </summary>
        public IList<BasicAnnuityDto> BasicAnnuity(int planId, AnnuityOption annuityOption, int age, int jointAge)
        {
            LoadBasicAnnuity(planId, annuityOption, age, jointAge);
            return _basicAnnuties;
        }
        #endregion
    }
}
