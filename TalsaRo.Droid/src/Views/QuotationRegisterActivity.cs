/*
 * Shows the quotation register and sends the toolbar's report, add, delete and report-setting
 * actions to the view model. As with the other registers, the layout and a
 * FragmentQuotationRegister that shares this view model are set up once the view model is
 * available.
 */
using Android.App;
using MvvmCross.ViewModels;
using TalsaRo.Core.ViewModels;
using Android.Views;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using Android.Content.PM;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Presentation Register", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class QuotationRegisterActivity : BaseActivity
    {
        private QuotationRegisterViewModel _viewModel;
        /// <summary>
        /// Casts the base view model once and caches it, so menu handlers always use the same
        /// instance.
        /// </summary>
        public new QuotationRegisterViewModel ViewModel => _viewModel ?? (_viewModel = (QuotationRegisterViewModel)base.ViewModel);

        private const string QUOTATION_REPORT_SETTING_DIALOG = "QuotationReportSettingDialog";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnViewModelSet()
        {
            // The layout is set here, not in OnCreate, so it appears only once the view model
            // exists.
            SetContentView(Resource.Layout.a_register);
            var frag = new FragmentQuotationRegister();
            frag.ViewModel = ViewModel;
            // Replace leaves only this register in the content frame.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_quotation_register2, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Handled items return true to consume the event; unknown ids fall through to the base
            // handler.
            switch (item.ItemId)
            {
                case Resource.Id.menu_report:
                    // The report command is run without a parameter, unlike the other commands,
                    // which are given null.
                    ViewModel.ReportCommand.Execute();
                    return true;
                case Resource.Id.menu_add:
                    ViewModel.AddCommand.Execute(null);
                    return true;
                case Resource.Id.menu_delete:
                    ViewModel.DeleteCommand.Execute(null);
                    return true;
                case Resource.Id.menu_quotationreportsetting:
                    ViewModel.DisplaySettingCommand.Execute(null);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }
}
