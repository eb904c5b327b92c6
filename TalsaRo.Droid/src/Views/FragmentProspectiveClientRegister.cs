/*
 * Hosts the prospective client register list and pages in more records while scrolling.
 * OnCreateView makes this fragment the list's scroll listener, and OnScroll runs the view model's
 * load-more command near the end of the list.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    public class FragmentProspectiveClientRegister : MvxFragment, AbsListView.IOnScrollListener
    {
        readonly object Lock = new object();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view =this.BindingInflate(Resource.Layout.f_prospective_client_register, null);
            var lv = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.lv_prospective_client);
            // Unlike the promotional SMS register, this does not check whether the list was found.
            lv.SetOnScrollListener(this);

            return view;
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            var vm = ((ProspectiveClientRegisterViewModel)ViewModel);
            // Only one scroll callback at a time checks and starts a load. A load is requested
            // once the visible rows reach within four rows of the total, for example 5 + 10 >= 19
            // - 4, and only if more rows exist and no load is running.
            lock (Lock)
            {
                //Validate
                if (vm == null)
                    return;

                //NOTE: Manage pagination
                if ((firstVisibleItem + visibleItemCount) >= totalItemCount - 4 && vm.CanLoadMore && !vm.IsBusy)
                    vm.LoadMoreCommand.Execute(visibleItemCount);
            }
        }

        public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
        {
            
        }
    }
}
