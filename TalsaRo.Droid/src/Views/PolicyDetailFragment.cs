/*
 * A dialog form for policy details. A one-way binding copies the view model's FocussedName into
 * this fragment's FocussedName. Its setter maps the field name to a layout id name and moves focus
 * to that control. Four calendar icons each open a DatePickerDialogFragment tagged with a field
 * name, with this fragment as the listener. OnDateSet checks which tag is registered in the
 * FragmentManager and writes the formatted date back to the matching property. The save button
 * runs Validate and calls the host activity's Save only when there are no errors.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Provider;
using Android.Views;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Helpers;
using TalsaRo.Core;

namespace TalsaRo.Droid.Views
{
    public class PolicyDetailFragment : MvxDialogFragment, DatePickerDialog.IOnDateSetListener
    {
		/// <summary>
		/// One field reused for all four calendar icons. The click lambdas read ViewModel, not img,
		/// so reassigning it does not change which handler does what.
		/// </summary>
		ImageView img;

        /// <summary>
        /// Set in OnCreateView from the MvvmCross IoC container, so it is null before the view is
        /// created.
        /// </summary>
        public IMvxMessenger Messenger { get; private set; }

        PolicyDetailViewModel _viewModel;

        /// <summary>
        /// The getter casts base.ViewModel once and caches it in _viewModel; the setter writes only
        /// base.ViewModel.
        /// </summary>
        public new PolicyDetailViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = (PolicyDetailViewModel)base.ViewModel); }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Hides Fragment.View. It holds the root inflated in OnCreateView, and the FocussedName
        /// setter and Calculate look up controls in it.
        /// </summary>
        public View View { get; private set; }

        string _focussedName;
        /// <summary>
        /// A null value is ignored, so the previous name and focus stay. For example, "HolderName"
        /// maps to "edtHolder", and that resource id is then looked up by name.
        /// </summary>
        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                if (value != null)
                {
                    _focussedName = value;
                    var controlName = MapFocussedNameToControlName(_focussedName);
                    // The id is resolved by its resource name at runtime, so the names returned by
                    // MapFocussedNameToControlName must match ids in the SingleSubView layout.
                    var viewId = Activity.Resources.GetIdentifier(controlName, "id", Activity.PackageName);

                    // The lookup searches this dialog's View, where the controls live.
                    View.FindViewById(viewId).RequestFocus();
                }
            }
        }

        //This is optional, but here I decided to remove the dialog's default header (or "title bar")
        public override Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

            return dialog;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, 
            Bundle savedInstanceState)
        {
            //It's important to always call the base's OnCreateView before we inflate our layout. 
            base.OnCreateView(inflater, container, savedInstanceState);

            Messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            View = this.BindingInflate(Resource.Layout.SingleSubView, null);

            //A typical View-ViewModel data binding (with a small twist)
            var set = this.CreateBinding()
                .For(v => v.FocussedName)
                .To<PolicyDetailViewModel>(vm => vm.FocussedName)
                .OneWay();
            // Until Apply runs, changes to the view model's FocussedName do not reach the
            // FocussedName setter.
            set.Apply()
                ;


			img = View.FindViewById<ImageView>(Resource.Id.imgBn);

			if (img != null)
			{
				img.Click += (b, e) =>
				{
					// If the stored Doc text does not parse, the picker opens on today. The "Doc"
					// tag given to Show is what OnDateSet later uses to send the picked date to
					// Doc.
					var d = Helper.DateParse(ViewModel.Doc, out DateTime dt) ? dt : DateTime.Today;

					DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, d, this);
					frag.Show(FragmentManager, "Doc");
				};
			}

			img = View.FindViewById<ImageView>(Resource.Id.imgDobBn);

			if (img != null)
			{
				img.Click += (b, e) =>
				{
					// The same pattern as Doc, for the holder's date of birth under the
					// "HolderDob" tag.
					var d = Helper.DateParse(ViewModel.HolderDob, out DateTime dt) ? dt : DateTime.Today;

					DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, d, this);
					frag.Show(FragmentManager, "HolderDob");
				};
			}

			img = View.FindViewById<ImageView>(Resource.Id.imgFupBn);

			if (img != null)
			{
				img.Click += (b, e) =>
				{
					var d = Helper.DateParse(ViewModel.Fup, out DateTime dt) ? dt : DateTime.Today;

					DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, d, this);
					frag.Show(FragmentManager, "Fup");
				};
			}

			img = View.FindViewById<ImageView>(Resource.Id.imgCalcDtBn);

			if (img != null)
			{
				img.Click += (b, e) =>
				{
					// This picker opens on the Fup date (or today). Through the "CalcDt" tag, its
					// result is written to CalculationDate.
					var d = Helper.DateParse(ViewModel.Fup, out DateTime dt) ? dt : DateTime.Today;

					DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, d, this);
					frag.Show(FragmentManager, "CalcDt");
				};
			}


            var btnSave = View.FindViewById<Button>(Resource.Id.btnSave);

            if (btnSave != null)
            {
                btnSave.Click += (b, e) =>
                {
                    Calculate();

                };
            }

            // Lets this fragment take part in the host's options menu.
            HasOptionsMenu = true;

            // Focus is set directly here only for Doc. Other names rely on the FocussedName
            // binding.
            if (ViewModel.FocussedName == "Doc")
            {
                var dateView = View.FindViewById<EditText>(Resource.Id.edtDoc);
                dateView?.RequestFocus();
            }

            return View;
        }

        /// <summary>
        /// Tags are checked in the order Doc, HolderDob, Fup, CalcDt, and the first one found wins;
        /// if none is registered, nothing is written. DatePicker months are zero-based, so
        /// monthOfYear 0 becomes month 1 before formatting with Constants.DATEFORMAT.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (FragmentManager.FindFragmentByTag("Doc") != null)
                ViewModel.Doc = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            else if (FragmentManager.FindFragmentByTag("HolderDob") != null)
                ViewModel.HolderDob = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            else if (FragmentManager.FindFragmentByTag("Fup") != null)
                ViewModel.Fup = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            else if (FragmentManager.FindFragmentByTag("CalcDt") != null)
                ViewModel.CalculationDate = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);

        }

        /// <summary>
        /// Several names share one control: "Holder" and "HolderDob" both map to edtHolderDob, and
        /// "PlanNo" and "Plan" both map to edtPlan. Any name not listed returns an empty string.
        /// </summary>
        string MapFocussedNameToControlName(string value)
        {
            if (value == "Doc")
                return "edtDoc";
            if (value == "PlanNo" || value == "Plan")
                return "edtPlan";
            if (value == "Holder")
                return "edtHolderDob";
            if (value == "HolderName")
                return "edtHolder";
            if (value == "HolderDob")
                return "edtHolderDob";
            if (value == "HolderAge")
                return "edtHolderAge";
            if (value == "JointHolder")
                return "edtJointHolderDob";
            if (value == "JointHolderName")
                return "edtJointHolder";
            if (value == "JointHolderDob")
                return "edtJointHolderDob";
            if (value == "JointHolderAge")
                return "edtJointHolderAge";
            if (value == "Term")
                return "edtTerm";
            if (value == "Ppt")
                return "edtPpt";
            if (value == "Mode")
                return "spinner";
            if (value == "Sa")
                return "edtSa";
            if (value == "Fup")
                return "edtFup";
            if (value == "CalculationOn")
				return "edtCalcDt";
			if (value == "BonusRate")
                return "edtBonusRate";
            if (value == "BonusStepRate")
                return "edtBonusStepRate";
            if (value == "BonusRateAfterPpt")
                return "edtBonusRateAfterPpt";
            if (value == "LoyaltyRate")
                return "edtLoyaltyRate";
            if (value == "Option")
                return "spnOption";
            if (value == "AnnuityOption")
                return "spnAnnuityOption";
            if (value == "AnnuityMode")
                return "spnAnnuityMode";
            if (value == "Premium")
                return "edtPremium";
            if (value == "Annuity")
                return "txtAnnuity";
            if (value == "ChildAge")
                return "edtChildAge";

            return "";
        }

        void Calculate()
        {
            var dateView = View.FindViewById<EditText>(Resource.Id.edtDoc);
            dateView?.RequestFocus();
			
            // Validate sets ErrorCount. When it is non-zero, nothing more happens here and the
            // dialog stays open.
            ViewModel.Validate();

            if (ViewModel.ErrorCount == 0)
                if (Activity is IBaseDataEntry)
                {
                    var baseActivity = Activity as IBaseDataEntry;
                    baseActivity.Save();
                }
        }
    }
}
