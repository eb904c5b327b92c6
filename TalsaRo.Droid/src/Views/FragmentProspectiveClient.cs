/*
 * Shows the main data-entry page for a prospective client and moves input focus to match the view
 * model. A one-way binding pushes the view model's FocussedName into the FocussedName property,
 * which maps the name to a view id and requests focus on that view. The date-of-birth and
 * wedding-date icons open a date picker that starts on the field's current date. Each picker is
 * shown under its own tag, and OnDateSet checks those tags to find out which field to write.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    public class FragmentProspectiveClient : MvxFragment, DatePickerDialog.IOnDateSetListener
    {
        private const string CONTACT_DIALOG = "ContactDialog";
        private string _focussedName;
        private ProspectiveClientViewModel _viewModel => (ProspectiveClientViewModel)ViewModel;
        public string FocussedName
        {
            get => _focussedName;
            // A null value is ignored and leaves the last name and the current focus unchanged.
            set
            {
                if (value == null) return;
                _focussedName = value;
                var id = MapFocussedNameToControlName(_focussedName);
                // Looks the id up by its resource name in the activity's package. If the name is
                // unknown or no matching view is found, nothing is focused.
                var viewId = Activity.Resources.GetIdentifier(id, "id", Activity.PackageName);
                var control = Activity.FindViewById(viewId);
                if (control != null)
                    control.RequestFocus();
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.f_prospective_client, null);

            //Set up for binding 
            var set = this.CreateBinding<FragmentProspectiveClient>();
            // One-way, so focus follows the view model; focusing a view here does not write back
            // to the view model.
            set.For("FocussedName").To((ProspectiveClientViewModel vm) => vm.FocussedName).OneWay().Apply();

            var dobButton = view.FindViewById<ImageView>(Resource.Id.imgDob);
            if (dobButton != null)
            {
                dobButton.Click += (b, e) =>
                {
                    // An empty or unparsable Dob opens the picker on today's date rather than on
                    // DateTime.MinValue.
                    var dt = DateTime.MinValue;
                    if (!Helper.DateParse(_viewModel.Dob, out dt))
                        dt = DateTime.Today;

                    var frag = new DatePickerDialogFragment(Activity, dt, this);
                    // The "Dob" tag is what OnDateSet searches for, so this tag and that check
                    // must stay the same.
                    frag.Show(FragmentManager, "Dob");
                };
            }

            var weddingDateButton = view.FindViewById<ImageView>(Resource.Id.imgWeddingDate);
            if (weddingDateButton != null)
            {
                weddingDateButton.Click += (b, e) =>
                {
                    var dt = DateTime.MinValue;
                    if (!Helper.DateParse(_viewModel.WeddingDate, out dt))
                        dt = DateTime.Today;

                    var frag = new DatePickerDialogFragment(Activity, dt, this);
                    frag.Show(FragmentManager, "WeddingDate");
                };
            }

            HasOptionsMenu = true;
            return view;
        }

        /// <summary>
        /// The picker's month is zero-based, so a month index of 0 is stored as month 1. The Dob
        /// tag is checked first, so if both tagged dialogs are present the date goes to Dob.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (FragmentManager.FindFragmentByTag("Dob") != null)
                _viewModel.Dob = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            else if (FragmentManager.FindFragmentByTag("WeddingDate") != null)
                    _viewModel.WeddingDate = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
        }

        //NOTE:
        /* Why is this needed, 
            because when only the entity is rebound to the new entity e.g. editing and existing item, the focus request is triggered 
            and this leads to focus being set to the first view (name) instead of maintaining the focus that the user had prior to tapping on another item in the list */
        private string MapFocussedNameToControlName(string value)
        {
            // Maps view-model property names to the resource names of the edit views; any other
            // name, including WeddingDate, returns an empty string and so focuses nothing.
            if (value == "Name")
                return "edtName";
            if (value == "Title")
                return "edtTitle";
            if (value == "PrintName")
                return "edtPrintName";
            if (value == "Dob")
                return "edtDob";
            else if (value == "Age")
                return "edtAge";

            return "";
        }
    }
}
