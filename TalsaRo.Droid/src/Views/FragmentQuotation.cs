/*
 * Edits a quotation: its calculation date, an input focus that follows the view model, and the
 * list of policy detail rows. The add buttons validate the quotation, create a policy detail
 * through the view model and open it in a dialog. A ShowPolicyDetailMessage from this fragment's
 * own view model opens the same dialog. The copy button opens a copy dialog, but only when a row
 * is selected. The dialogs are found again by their tags, which QuotationActivity.Save also looks
 * up, so the tag strings in both classes must match.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Helpers;
using TalsaRo.Droid.Helpers;

namespace TalsaRo.Droid.Views
{
    public class FragmentQuotation : MvxFragment, DatePickerDialog.IOnDateSetListener
    {

        private DateTime _date;
        private const int DATE_DIALOG_CALCULATIONON = 1;
        /// <summary>
        /// Must equal the tag QuotationActivity.Save searches for, or saving will not find and
        /// close the open dialog.
        /// </summary>
        private const string POLICY_DETAIL_DIALOG = "PolicyDetail";
        private const string COPY_DIALOG = "CopyDialog";

        /// <summary>
        /// Keeps the messenger subscription alive. MvvmCross subscribes weakly by default, so
        /// dropping this token would end delivery of the messages.
        /// </summary>
        private MvxSubscriptionToken _showPolicyDetail;
        private QuotationViewModel _viewModel => (QuotationViewModel)ViewModel;

        private string _focussedName;
        public string FocussedName
        {
            get => _focussedName;
            set
            {
                // A null value is ignored, so the last focus stays as it was.
                if (value == null) return;
                _focussedName = value;
                var id = MapFocussedNameToControlName(_focussedName);
                var viewId = Activity.Resources.GetIdentifier(id, "id", Activity.PackageName);
                var control = Activity.FindViewById(viewId);
                if (control != null)
                    control.RequestFocus();
            }
        }

        //NOTE:
        /* Why is this needed, 
            because when only the entity is rebound to the new entity e.g. editing and existing item, 
            the focus request is triggered and this leads to focus being set to the first view (Number) 
            instead of maintaining the focus that the user had prior to tapping on another item in the list */
        private string MapFocussedNameToControlName(string value)
        {
            // Translates property names from the view model into the view resource names used by
            // the FocussedName setter; any other name yields an empty string, and no focus is
            // requested.
            if (value == "No")
                return "edtNo";
            if (value == nameof(QuotationViewModel.CalculationDate))
                return "edtDate";
            if (value == nameof(Quotation.IncomeTaxRate))
                return "edtIncomeTaxRate";
            if (value == nameof(QuotationViewModel.Fields.PlanDetailList))
                return "lstPlanDetail";

            return "";
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.f_input_quotation, null);

            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // Subscribed on each view creation; OnShowPolicyDetailMessage filters by sender.
            _showPolicyDetail = messenger.Subscribe<ShowPolicyDetailMessage>((message) => OnShowPolicyDetailMessage(message));

            // Create an instance of the DatePicker dialog fragment and show it
            var datePickerButton = view.FindViewById<ImageButton>(Resource.Id.imgDate);
            if (datePickerButton != null)
            {
                datePickerButton.Click += (b, e) =>
                {
                    var dt = DateTime.MinValue;
                    // An unparsable calculation date makes the picker start on today's date.
                    if (!Helper.DateParse(_viewModel.CalculationDate, out dt))
                        dt = DateTime.Today;

                    var frag = new DatePickerDialogFragment(Activity, dt, this);
                    // OnDateSet recognizes the picker by this "CalcDt" tag.
                    frag.Show(FragmentManager, "CalcDt");
                };
            }
            
            //Add
            var addButton = view.FindViewById<ImageButton>(Resource.Id.imgAdd);
            // The icon and the button share one handler, so either one adds a policy.
            if (addButton != null)
                addButton.Click += AddNewPolicyOnClick;

            var btnAdd = view.FindViewById<Button>(Resource.Id.btnAdd);
            if (btnAdd != null)
                btnAdd.Click += AddNewPolicyOnClick;

            //Copy
            var copyButton = view.FindViewById<ImageButton>(Resource.Id.imgCopy);
            if (copyButton != null)
                copyButton.Click += CopyPolicyOnClick;

            var set = this.CreateBinding<FragmentQuotation>();
            set.For("FocussedName").To((QuotationViewModel vm) => vm.FocussedName).OneWay().Apply();

            HasOptionsMenu = true;
            return view;
        }
      
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Writes the date only while the "CalcDt" picker is present; the zero-based month from
            // the picker is shifted by one before formatting.
            if (FragmentManager.FindFragmentByTag("CalcDt") != null)
                _viewModel.CalculationDate = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            
        }

        //Launches PolicyDetailFragment
        private void AddNewPolicyOnClick(object sender, EventArgs eventArgs)
        {
            //Validate
            _viewModel.ValidateForNewPolicyDetail();
            // A new policy is created and shown only if validation left no errors; otherwise
            // nothing opens.
            if (_viewModel.ErrorCount == 0)
            {
                //Create a policyDetail 
                _viewModel.AddNewPolicyCommand.Execute(sender);

                //Display policy detail with newly created
                ShowPolicyDetailDialog();
            }
        }

        private void ShowPolicyDetailDialog()
        {
            // Reuses a dialog already registered under the tag, so repeated requests do not stack
            // dialogs.
            var detailFrag = (PolicyDetailFragment)FragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG);
            if (detailFrag == null)
                detailFrag = new PolicyDetailFragment();

            // Sets the view model on every call, so a reused dialog shows the current policy
            // detail.
            detailFrag.ViewModel = _viewModel.PolicyDetailViewModel;
            if (!detailFrag.IsAdded)
                detailFrag.Show(FragmentManager, POLICY_DETAIL_DIALOG);
        }

        private void OnShowPolicyDetailMessage(ShowPolicyDetailMessage policyDetailMessage)
        {
            // Several screens may share the messenger, so only messages sent by this fragment's
            // own view model open the dialog here.
            if (policyDetailMessage.Sender == ViewModel)
                ShowPolicyDetailDialog();
        }

        private void CopyPolicyOnClick(object sender, EventArgs eventArgs)
        {
            // The copy needs at least one selected row; with none, only a short toast is shown.
            if (_viewModel.PolicyDetailRecords.Where(x => x.Selected == true).FirstOrDefault() != null)
            {
                var copyFrag = (QuotationCopyPolicyFragment)FragmentManager.FindFragmentByTag(COPY_DIALOG);
                if (copyFrag == null)
                    copyFrag = new QuotationCopyPolicyFragment();

                // The copy dialog binds straight to the whole quotation view model, not a separate
                // one.
                copyFrag.ViewModel = _viewModel;
                copyFrag.Show(FragmentManager, COPY_DIALOG);
            }
            else
            {
                Toast.MakeText(Activity, "Atlease One Row should be checked for copy to function", ToastLength.Short).Show();
            }
        }
    }
}
