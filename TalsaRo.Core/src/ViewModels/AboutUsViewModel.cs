/*
 * A view model with no state or behaviour of its own beyond what BaseViewModel supplies.
 */
namespace TalsaRo.Core.ViewModels
{
    public class AboutUsViewModel : BaseViewModel
    {
        public AboutUsViewModel()
        {
        }
    }
}
