using Android.App;
using Android.Runtime;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Views;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Combination
{
    [Activity(Label = "Combinations")]
    public class CombinationRegisterActivity : BaseActivity, AbsListView.IOnScrollListener
    {
        private CombinationRegisterViewModel _viewModel;
        public new CombinationRegisterViewModel ViewModel => _viewModel ?? (_viewModel = (CombinationRegisterViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.combination_register);
            FindViewById<MvxListView>(Resource.Id.register_list)?.SetOnScrollListener(this);
        }

        /// <summary>
        /// As in the register fragments: the next page is asked for once the last rows show.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (firstVisibleItem + visibleItemCount >= totalItemCount - 4 && ViewModel.CanLoadMore && !ViewModel.IsBusy)
                ViewModel.LoadMoreCommand.Execute(visibleItemCount);
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState) { }
    }
}
