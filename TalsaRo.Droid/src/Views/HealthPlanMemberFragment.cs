/*
 * Shows the HealthPlanMember layout as an MvvmCross dialog fragment; BindingInflate wires the
 * layout's bindings to the fragment's view model, and there is no other logic.
 */
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Messages;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace TalsaRo.Droid.Views
{
    public class HealthPlanMemberFragment : MvxDialogFragment
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater,
            Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.BindingInflate(Resource.Layout.HealthPlanMember, null);
        }
    }
}
