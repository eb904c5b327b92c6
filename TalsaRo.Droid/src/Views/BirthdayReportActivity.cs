using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Birthday Report")]
    public class BirthdayReportActivity : BaseActivity
    {
        const string BIRTHDAY_WISH = "BirthdayWish";
        private BirthdayReportViewModel _viewModel;
        private MvxSubscriptionToken _showDetail;
        public new BirthdayReportViewModel ViewModel => _viewModel ?? (_viewModel = (BirthdayReportViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.birthday_report);
            FindViewById<Button>(Resource.Id.btnRefresh).Click += (s, e) => ViewModel.Refresh();
            // A tapped birthday shows its wish, as the premium-due list shows its summary.
            _showDetail = Messenger.Subscribe<ShowDetailMessage>(message =>
            {
                if (message.Sender != ViewModel)
                    return;
                ViewModel.GenerateSummary();
                var dlg = (BirthdayWishFragment)SupportFragmentManager.FindFragmentByTag(BIRTHDAY_WISH) ?? new BirthdayWishFragment();
                dlg.ViewModel = ViewModel;
                dlg.Show(SupportFragmentManager, BIRTHDAY_WISH);
            });
        }
    }

    /// <summary>
    /// The birthday wish; its share button shares it and closes the dialog.
    /// </summary>
    public class BirthdayWishFragment : MvxDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.birthday_wish, null);
            view.FindViewById<Button>(Resource.Id.share_button).Click += (s, e) =>
            {
                ((BirthdayReportViewModel)ViewModel).ShareMessage();
                Dismiss();
            };
            return view;
        }
    }
}
