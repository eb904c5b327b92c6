/*
 * Bundles a PolicyDetailRecord and a DataEntryType string into one object whose properties are set
 * after construction.
 */
using TalsaRo.Core.NavigationEntities;


namespace TalsaRo.Core.ViewModels
{
    public class HealthPlanMemberViewModelParam
    {
        public PolicyDetailRecord PolicyDetailRecord { get; set; }
        public string DataEntryType { get; set; }
        /// <summary>
        /// Sets nothing, so both properties stay null until a caller assigns them.
        /// </summary>
        public HealthPlanMemberViewModelParam()
        {

        }
    }
}
