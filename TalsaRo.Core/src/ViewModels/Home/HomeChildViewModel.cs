/*
 * Declares an empty internal view model class with no state.
 */
using TalsaRo.Core.ViewModels;

using TalsaRo.Core.Entities;
using MvvmCross.Plugin.Messenger;

	
namespace TalsaRo.Core.ViewModels.Home
{
	class HomeChildViewModel
	{
		public HomeChildViewModel()
		{
		}
	}
}
