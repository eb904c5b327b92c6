using Android.Runtime;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Views;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// A register screen whose list asks its view model for the next page, as in the register fragments.
    /// </summary>
    public abstract class PagedRegisterActivity<TViewModel> : BaseActivity, AbsListView.IOnScrollListener where TViewModel : BaseViewModel
    {
        private readonly int _layoutId;
        private TViewModel _viewModel;

        protected PagedRegisterActivity(int layoutId) => _layoutId = layoutId;

        public new TViewModel ViewModel => _viewModel ?? (_viewModel = (TViewModel)base.ViewModel);

        // The register view models share CanLoadMore, IsBusy and LoadMoreCommand by name, not through a type.
        private dynamic Register => ViewModel;

        protected override void OnViewModelSet()
        {
            SetContentView(_layoutId);
            FindViewById<MvxListView>(Resource.Id.register_list)?.SetOnScrollListener(this);
        }

        /// <summary>
        /// The next page is asked for once the last rows show.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (firstVisibleItem + visibleItemCount >= totalItemCount - 4 && Register.CanLoadMore && !Register.IsBusy)
                Register.LoadMoreCommand.Execute(visibleItemCount);
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState) { }
    }
}
