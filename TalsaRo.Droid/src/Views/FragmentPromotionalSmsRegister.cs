/*
 * Hosts the promotional SMS register list and asks its view model for more rows as the user
 * scrolls near the end. OnCreateView inflates the bound layout and registers the fragment as the
 * list's scroll listener, so every scroll event reaches OnScroll, which decides whether to run the
 * load-more command.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    public class FragmentPromotionalSmsRegister : MvxFragment, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Serializes the pagination check so only one scroll callback at a time can read
        /// CanLoadMore and IsBusy and then run the command.
        /// </summary>
        readonly object Lock = new object();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.f_promotional_sms_register, null);
            var lv = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.lv_promotional_sms);
            // If the layout has no such list, no scroll listener is set and pagination never
            // triggers.
            if (lv != null)
                lv.SetOnScrollListener(this);

            return view;
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            var vm = ((PromotionalSmsRegisterViewModel)ViewModel);
            // Loads more when the last visible row is within four rows of the end, and not while a
            // load is running. For example, first 10, visible 8 and total 22 gives 18 >= 18, so
            // the command runs with 8 as its parameter.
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
