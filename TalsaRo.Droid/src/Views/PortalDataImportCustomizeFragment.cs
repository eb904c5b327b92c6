/*
 * Shows a title-less dialog bound to a DataImportNewViewModel for choosing an import start date
 * and end date and then saving. Each date button opens a date picker seeded from the matching
 * view-model string, or from today when that string does not parse. The picker is shown with the
 * tag StartDate or EndDate. This fragment is the pickers' listener, so OnDateSet uses the tag to
 * decide which view-model string to write. Saving validates the view model and asks the host
 * activity to save only when no errors remain.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaRo.Core;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace TalsaRo.Droid.Views
{
    public class PortalDataImportCustomizeFragment : MvxDialogFragment, DatePickerDialog.IOnDateSetListener
    {
        Button _btnSave;

        public View View { get; private set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View = this.BindingInflate(Resource.Layout.portaldataimportcustomize_fragment, null);

            View.FindViewById<ImageButton>(Resource.Id.btn_datepicker_start).Click += (b, e) =>
            {
                DateTime value = DateTime.MinValue;
                // When the stored start text does not parse, the picker opens on today's date.
                if (!Helper.DateParse(((DataImportNewViewModel)ViewModel).StringStartDate, out value))
                {
                    value = DateTime.Today;
                }

                DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, value, this);
                // The tag is how OnDateSet later tells a start pick from an end pick.
                frag.Show(FragmentManager, "StartDate");
            };
            View.FindViewById<ImageButton>(Resource.Id.btn_datepicker_end).Click += (b, e) =>
            {
                DateTime value = DateTime.MinValue;
                // Same fallback for the end date: unparseable text opens the picker on today.
                if (!Helper.DateParse(((DataImportNewViewModel)ViewModel).StringEndDate, out value))
                {
                    value = DateTime.Today;
                }

                DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, value, this);
                frag.Show(FragmentManager, "EndDate");
            };

            _btnSave = View.FindViewById<Button>(Resource.Id.btn_save);
            if (_btnSave != null)
            {
                _btnSave.Click += SaveButtonClicked;
            }

            return View;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // request a window without the title
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }

        private void Calculate()
        {
            var vm = (DataImportNewViewModel)ViewModel;
            vm.Validate();
            // Nothing is saved while the view model reports errors, or when the host activity does
            // not implement IBaseDataEntry.
            if (vm.ErrorCount == 0 && Activity is IBaseDataEntry)
            {
                ((IBaseDataEntry)Activity).Save();
            }
        }

        void SaveButtonClicked(object sender, EventArgs e)
        {
            Calculate();
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // StartDate is looked up first, so it takes precedence whenever a fragment with that
            // tag is still found.
            var frag = FragmentManager.FindFragmentByTag("StartDate");
            // The picker's months are zero-based, so monthOfYear 0 becomes month 1, January,
            // before formatting with Constants.DATEFORMAT.
            if (frag != null)
            {
                ((DataImportNewViewModel)ViewModel).StringStartDate = new System.DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
                return;
            }

            frag = FragmentManager.FindFragmentByTag("EndDate");
            if (frag != null)
            {
                ((DataImportNewViewModel)ViewModel).StringEndDate = new System.DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            }
        }
    }
}
