/*
 * Fragment form of the policy register list. It inflates the register layout with bindings, then
 * registers itself as the list's scroll listener, so scrolling near the end asks the
 * MiniPolicyRegisterViewModel for another page. Loading is gated by the view model's CanLoadMore
 * and IsBusy flags, so this code only decides when to ask.
 */
using Android.OS;
using Android.Views;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.Helpers;
using MvvmCross.Plugin.Messenger;
using Android.Widget;
using MvvmCross.Base;

namespace TalsaRo.Droid.Views
{
    public class FragmentMiniPolicyRegister : MvxFragment, AbsListView.IOnScrollListener
    {

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.activity_mini_policy_register, null);
            MvvmCross.Platforms.Android.Binding.Views.MvxListView listView = 
                view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.policyregisterList);
            // Without this the list never reports scrolling and no further pages load; a layout
            // lacking the list is tolerated.
            if (listView != null) listView.SetOnScrollListener(this);
            return view;
        }

        private readonly object Lock = new object();
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            var model = (MiniPolicyRegisterViewModel)ViewModel;
            lock (Lock)
            {
                if (model == null)
                {
                    return;
                }
                // Fires once the last visible row is within four of the end: first 10, visible 6,
                // total 20 gives 16 >= 16, so loading starts; IsBusy stops repeat requests while a
                // page is still loading.
                if (firstVisibleItem + visibleItemCount >= totalItemCount - 4)
                {
                    if (model.CanLoadMore && model.IsBusy == false)
                    {
                        model.LoadMoreCommand.Execute(visibleItemCount);
                    }
                }
            }
        }

        public void OnScrollStateChanged(AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {
            
        }
    }
}
