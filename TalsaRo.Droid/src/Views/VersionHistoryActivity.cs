/*
 * Shows the version history screen and puts the installed package's version name, followed by the
 * ExeDate constant as dd/MM/yyyy in brackets, into the view model's AppVersionWithDate.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using TalsaRo.Core;
using TalsaRo.Core.ViewModels;
using MvvmCross.Platforms.Android;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Version History")]
    public class VersionHistoryActivity : BaseActivity
    {
        private VersionHistoryViewModel _viewModel;
        public VersionHistoryViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = (VersionHistoryViewModel) base.ViewModel); }
        }

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.versionhistoryview);

            // The version name comes from the PackageManager entry for this app's own package,
            // looked up with no extra flags.
            ViewModel.AppVersionWithDate = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName + " (" + Constants.ExeDate.ToString("dd/MM/yyyy") + ")";
        }
    }
}
