/*
 * Hosts the quotation register list and pages it in. The fragment inflates a bound layout and
 * registers itself as the list's scroll listener. On each scroll it asks the
 * QuotationRegisterViewModel to load more rows once the visible window nears the end.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views;

public class FragmentQuotationRegister : MvxFragment, AbsListView.IOnScrollListener
{
    readonly object Lock = new object();

    public override View OnCreateView(LayoutInflater inflater,
                                      ViewGroup container,
                                      Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);

        var view = this.BindingInflate(Resource.Layout.fragment_quotation_register, null);

        var list = view.FindViewById<MvxListView>(Resource.Id.register_list);

        // Without this listener OnScroll never runs, so the list would not load further pages.
        if (list is not null)
            list.SetOnScrollListener(this);

        return view;
    }

    #region AbsListView.IOnScrollListener

    public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
    {
        var viewModel = (QuotationRegisterViewModel)ViewModel;
        lock (Lock)
        {
            // A fragment not yet bound to a view model does nothing on scroll.
            if (viewModel == null) return;
            // Fires when the last visible row is within four of the end. For example, first 10
            // plus 6 visible gives 16, against 20 − 4 = 16, so it fires. CanLoadMore and IsBusy
            // stop repeat loads while one is running or when nothing is left. The visible count is
            // passed as the command parameter.
            if (firstVisibleItem + visibleItemCount >= totalItemCount - 4 && viewModel.CanLoadMore && !viewModel.IsBusy)
                viewModel.LoadMoreCommand.Execute(visibleItemCount);
        }
    }

    public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState) { }

    #endregion 
}
