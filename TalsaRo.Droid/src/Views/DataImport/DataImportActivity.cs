using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.DataImport
{
    [Activity(Label = "Data Import")]
    public class DataImportActivity : BaseActivity
    {
        private DataImportViewModel _viewModel;
        public new DataImportViewModel ViewModel => _viewModel ?? (_viewModel = (DataImportViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.data_import);
        }
    }
}
