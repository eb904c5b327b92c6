using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Birthday Report")]
    public class BirthdayReportActivity : BaseActivity
    {
        private BirthdayReportViewModel _viewModel;
        public new BirthdayReportViewModel ViewModel => _viewModel ?? (_viewModel = (BirthdayReportViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.birthday_report);
        }
    }
}
