/*
 * Dialog for customizing the policy register, bound to the register's own view model. Calendar
 * icons open date pickers whose result is written back as formatted date strings. Save validates
 * the view model and, only when it has no errors, hands control to the host activity's Save, which
 * reapplies the filter and closes this dialog. A one-way binding from the view model's
 * FocussedName moves focus to the matching date field.
 */
using Android.App;
using Android.OS;
using Android.Text;
using System.Linq.Expressions;
using System;
using Android.Views;
using Android.Widget;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core;
using TalsaRo.Core.Helpers;
using AndroidX.Fragment.App;

namespace TalsaRo.Droid.Views
{
    public class MiniPolicyRegisterCustomizeFragment : MvxDialogFragment, DatePickerDialog.IOnDateSetListener
    {
        private string _focussedName;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The binding-inflated view is both searched for controls and returned as the dialog
            // content.
            var ignored = this.BindingInflate(Resource.Layout.dialog_mini_policy_register_customize, null);

            var saveButton = ignored.FindViewById<Button>(Resource.Id.buttonSave);
            ImageView imgFromDate = ignored.FindViewById<ImageView>(Resource.Id.imgFromDate);
            if (imgFromDate != null) imgFromDate.Click +=
                 (b, e) =>
                 {
                     DateTime fromDate = DateTime.MinValue;
                     // If the current text does not parse, the picker opens on today.
                     if (!Helper.DateParse(((MiniPolicyRegisterViewModel)ViewModel).FromDateString, out fromDate)) fromDate = DateTime.Today;
                     DatePickerDialogFragment frag =
                         new DatePickerDialogFragment(Activity, fromDate, this);
                     // The tag records which field the picker is for; OnDateSet checks these tags
                     // to choose the property to set.
                     frag.Show(FragmentManager, "FromDate");
                 };
            ImageView imgToDate = ignored.FindViewById<ImageView>(Resource.Id.imgToDate);
            if (imgToDate != null) imgToDate.Click +=
                 (b, e) =>
                 {
                     DateTime toDate = DateTime.MinValue;
                     if (!Helper.DateParse(((MiniPolicyRegisterViewModel)ViewModel).ToDateString, out toDate)) toDate = DateTime.Today;
                     DatePickerDialogFragment frag =
                         new DatePickerDialogFragment(Activity, toDate, this);
                     frag.Show(FragmentManager, "ToDate");
                 };
            // When the view model sets FocussedName, the setter below moves focus; OneWay means
            // focus changes here never write back.
            var set = this.CreateBinding(this)
                .For(v => v.FocussedName)
                .To((MiniPolicyRegisterViewModel vm) => vm.FocussedName)
                .OneWay();
            set.Apply();

            if (saveButton != null) saveButton.Click += SaveClick;

            return ignored;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // Removes the dialog's title bar, leaving only the inflated layout.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }

        private void SaveClick(object sender, EventArgs eventArgs)
        {
            EditText edtDOBFrom = View.FindViewById<EditText>(Resource.Id.edtDOBFrom);
            if (edtDOBFrom != null)
            {
                edtDOBFrom.RequestFocus();
            }
            ((MiniPolicyRegisterViewModel)ViewModel).Validate(true);
            // Save is only passed to hosts that implement IBaseDataEntry; otherwise validation
            // runs and the dialog stays open.
            if (((MiniPolicyRegisterViewModel)ViewModel).Errors.Count == 0 && Activity is IBaseDataEntry)
            {
                ((IBaseDataEntry)Activity).Save();
            }
        }

        public string FocussedName {
            get { return _focussedName; }
            set
            {
                // Null values are ignored and keep the previous name.
                if (value != null)
                {
                    _focussedName = value;
                    string ctlName = MapFocussedNameToControlName(_focussedName);
                    // Control ids are looked up by resource name at run time, so the names
                    // returned by the mapping must match ids in the layout.
                    int ctlId = Activity.Resources.GetIdentifier(ctlName, "id", Activity.PackageName);
                    View?.FindViewById(ctlId).RequestFocus();
                }
            }
        }

        private string MapFocussedNameToControlName(string value)
        {
            // Only FromDate and ToDate have controls; any other name maps to an empty string.
            if (value == "FromDate") return "edtFromDate";
            else if (value == "ToDate") return "edtToDate";
            else return "";
        }

        /// <summary>
        /// DatePicker months are zero-based, hence monthOfYear + 1: a picked January arrives as 0
        /// and is stored as month 1. If both picker tags are present, FromDate wins.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Update the text entry field with the date
            if (FragmentManager.FindFragmentByTag("FromDate") != null)
            {
                ((MiniPolicyRegisterViewModel)ViewModel).FromDateString =
                    new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            }
            else if (FragmentManager.FindFragmentByTag("ToDate") != null)
            {
                ((MiniPolicyRegisterViewModel)ViewModel).ToDateString =
                    new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            }
        }

    }

}
