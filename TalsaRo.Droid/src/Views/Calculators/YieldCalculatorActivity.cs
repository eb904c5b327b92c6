using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    [Activity(Label = "Yield Calculator")]
    public class YieldCalculatorActivity : BaseActivity
    {
        private YieldCalculatorViewModel _viewModel;
        private MvxSubscriptionToken _showDetail;
        public new YieldCalculatorViewModel ViewModel => _viewModel ?? (_viewModel = (YieldCalculatorViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.yield_calculator);
            // A tapped row is edited in its dialog; the token is kept because the messenger holds subscriptions weakly.
            _showDetail = Messenger.Subscribe<ShowDetailMessage>(message =>
            {
                if (message.Sender == ViewModel)
                    new YieldCalculatorDetailFragment { ViewModel = ViewModel }.Show(SupportFragmentManager, "YieldDetail");
            });
        }
    }

    /// <summary>
    /// The tapped row's Date, CashIn and CashOut; Save puts them in the row (and the later rows but the last).
    /// </summary>
    public class YieldCalculatorDetailFragment : BindingDialogFragment<YieldCalculatorViewModel>
    {
        public YieldCalculatorDetailFragment() : base(Resource.Layout.yield_calculator_detail) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            view.FindViewById<Button>(Resource.Id.save_button).Click += (sender, e) =>
            {
                ViewModel.Validate(true);
                if (ViewModel.ErrorCount == 0)
                {
                    ViewModel.AddToList();
                    Dismiss();
                }
            };
            return view;
        }
    }
}
