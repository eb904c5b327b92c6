/*
 * Android fragment that inflates the inactive plan layout with MvvmCross binding inflation and
 * returns it unchanged, so its controls bind to the fragment's view model; it adds no behaviour of
 * its own.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace TalsaRo.Droid.Views
{
    public class InactivePlanFragment : MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            var view = this.BindingInflate(Resource.Layout.activity_inactive_plan, null);

            return view;
        }
    }
}
