/*
 * A fragment that only inflates content_plan_search bound to its ViewModel; PlanSearchView sets
 * that ViewModel and places the fragment.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;

using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    public class FragmentPlanSearch : MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // BindingInflate connects the layout's bindings to the ViewModel that PlanSearchView
            // assigned before the transaction.
            View view = this.BindingInflate(Resource.Layout.content_plan_search, null);

            return view;
        }
    }
}
