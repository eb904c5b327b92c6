/*
 * Exposes a combination to the UI: number, holder name, age and income tax rate as strings, the
 * read-only Combination, and an observable list of selected policy details.
 */
using System.Collections.ObjectModel;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.ViewModels
{
    public interface ICombinationViewModel
    {
        string No { get; set; }
        string HolderName { get; set; }
        string HolderAge { get; set; }
        string IncomeTaxRate { get; set; }
        Combination Combination { get; }
        ObservableCollection<PolicyDetailSelectedRecord> PlanDetails { get; set; }
    }
}
