/*
 * Carries the combination type and stored key, empty for a new entry, into Prepare.
 */
namespace TalsaRo.Core.ViewModels
{
    public class CombinationViewModelParam
    {
        public CombinationType CombinationType { get; set; }
        public string Key { get; set; }
    }
}
