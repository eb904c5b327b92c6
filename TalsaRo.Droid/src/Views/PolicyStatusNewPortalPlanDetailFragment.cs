/*
 * Shows the PolicyStatusNewPortalPlanDetail layout as an embedded MvvmCross fragment;
 * BindingInflate binds the layout to the fragment's view model, and there is no other logic.
 */
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Messages;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace TalsaRo.Droid.Views
{
    public class PolicyStatusNewPortalPlanDetailFragment : MvxFragment
    {

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater,
            Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.BindingInflate(Resource.Layout.PolicyStatusNewPortalPlanDetail, null);
        }
    }
}
