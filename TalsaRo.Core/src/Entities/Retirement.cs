/*
 * Holds the retirement inputs of a Combination and keeps a plan object in step with
 * CombinationType. The plan factory comes from the MvvmCross container at construction. Setting
 * CombinationType asks it for the "814" or "815" plan, and MaximumAge reads that plan's maturity
 * age.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Plans;
using MvvmCross;

namespace TalsaRo.Core.Entities
{
    public class Retirement : Combination
    {
        IPlan _plan;
        CombinationType _combinationType;
        IPlanFactory _factory;
        PolicyDetail _policyDetail;
        public Retirement() : this(null) { }

        public Retirement(object id) : base(id)
        {
            _factory = Mvx.Resolve<IPlanFactory>();
            _policyDetail = new PolicyDetail();
        }

        #region Properties
        public CombinationType CombinationType
        {
            get
            {
                return _combinationType;
            }
            set
            {
                _combinationType = value;
                // Each assignment rebuilds the plan; a type other than the two retirement values
                // leaves the previous plan in place.
                UpdateMainPlan();
            }
        }

        public bool ProposeMinPolicy { get; set; }
        public int StartAge { get; set; }
        public int EndAge { get; set; }
        public decimal Amount { get; set; }
        public bool IncreasePensionWithInflation { get; set; }
        public decimal InflationRate { get; set; }
        public bool IncludeDab { get; set; }
        #endregion

        /// <summary>
        /// Requires CombinationType to have been set to Retirement814 or Retirement815 first, since
        /// _plan stays null until then.
        /// </summary>
        public int MaximumAge()
        {
            int maximumAge = _plan.MaturityAge();
            if (ProposeMinPolicy)
            {
                // Gives the age of the last of MAX_MATURITY_INSTALLMENT yearly payments starting
                // at maturity age, because the payments are counted from maturity inclusive.
                maximumAge = maximumAge + Constants.MAX_MATURITY_INSTALLMENT - 1;
            }
            return maximumAge;
        }

        private void UpdateMainPlan()
        {
            if (this._combinationType == CombinationType.Retirement814)
            {
                _plan = _factory.CreateInstance("814");
            }
            else if (this._combinationType == CombinationType.Retirement815)
            {
                _plan = _factory.CreateInstance("815");
            }
        }
    }
}
