/*
 * Hosts the quotation editor and acts as the save target for its dialogs. OnCreate binds a
 * progress indicator to the view model's busy flag, and OnViewModelSet puts a FragmentQuotation
 * with the same view model into the content frame. Save finds whichever dialog is open by its tag
 * and commits it.
 */
using System;
using Android.App;
using Android.Widget;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using TalsaRo.Core.Entities;
using TalsaRo.Core.ViewModels;
using Android.Content.PM;
using Android.OS;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// Rotation and screen-size changes do not recreate the activity, so the fragment and any open
    /// dialog stay in place.
    /// </summary>
    [Activity(Label = "Quotation", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class QuotationActivity : BaseActivity, IBaseDataEntry
    {
        private BindableProgress _bindableProgress;
        /// <summary>
        /// These tags match those used by FragmentQuotation when it shows the dialogs.
        /// </summary>
        private const string POLICY_DETAIL_DIALOG = "PolicyDetail";
        private const string COPY_DIALOG = "CopyDialog";

        private QuotationViewModel _viewModel;
        public new QuotationViewModel ViewModel => _viewModel ?? (_viewModel = (QuotationViewModel)base.ViewModel);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.a_input_quotation2);

            _bindableProgress = new BindableProgress(this);

            var activityToken = this.CreateBindingSet<QuotationActivity, QuotationViewModel>();
            // The progress indicator is visible exactly while IsBusy is true.
            activityToken.Bind(_bindableProgress).For(p => p.Visible).To(vm => vm.IsBusy);
            activityToken.Apply();
        }

        protected override void OnViewModelSet()
        {
            var frag = new FragmentQuotation();
            frag.ViewModel = ViewModel;
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }
        
        public void Save()
        {
            AndroidX.Fragment.App.Fragment frag = null;

            // An open policy detail dialog takes priority: its row is added to the list, the
            // dialog closes, and the copy dialog is not checked.
            frag = SupportFragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG);
            if (frag != null)
            {
                ViewModel.AddToList();
                ((PolicyDetailFragment)frag).Dismiss();
                return;
            }

            // Otherwise an open copy dialog copies the rows and then closes; with no dialog open,
            // Save does nothing.
            frag = SupportFragmentManager.FindFragmentByTag(COPY_DIALOG);
            if (frag != null)
            {
                ViewModel.CopyRowsCommand.Execute(null);
                ((QuotationCopyPolicyFragment)frag).Dismiss();
            }
        }
    }
}
