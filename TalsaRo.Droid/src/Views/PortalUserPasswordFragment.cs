/*
 * Shows a title-less dialog bound to a PortalUserPasswordViewModel with three password fields.
 * Each field is paired with an image button that switches that field's input type, and each button
 * flips its own boolean flag. All three flags start false each time the view is created. Saving
 * runs the view model's validation. Only with no errors does it store the settings through the
 * view model and then, when the host activity implements IBaseDataEntry, ask the activity to save.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;
using Android.App;
using Android.Text;
using MvvmCross.Commands;
using System.Windows.Input;

namespace TalsaRo.Droid.Views
{
    public class PortalUserPasswordFragment : MvxDialogFragment
    {
        EditText _password;
        EditText _alternatePassword;
        EditText _newPortalPassword;
        ImageButton _passwordButton;
        ImageButton _alternatePasswordButton;
        ImageButton _newPortalPasswordButton;
        Button _btnSave;

        bool _showPassword;
        bool _showAlternatePassword;
        bool _showNewPortalPassword;

        PortalUserPasswordViewModel _viewModel;

        public View View { get; private set; }

        /// <summary>
        /// Hides the base ViewModel with a typed version; the getter casts the base value on first
        /// use and returns that cached reference afterwards.
        /// </summary>
        public new PortalUserPasswordViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = (PortalUserPasswordViewModel)base.ViewModel); }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View = this.BindingInflate(Resource.Layout.portaluserpassword_fragment, null);

            _btnSave = View.FindViewById<Button>(Resource.Id.btn_save);
            if (_btnSave != null)
            {
                _btnSave.Click += SaveButtonClicked;
            }

            _password = View.FindViewById<EditText>(Resource.Id.pp_jalriNorPassword);
            _alternatePassword = View.FindViewById<EditText>(Resource.Id.pp_alternateJalriNorPassword);
            _newPortalPassword = View.FindViewById<EditText>(Resource.Id.pp_newJalriNorPassword);
            _passwordButton = View.FindViewById<ImageButton>(Resource.Id.btn_viewPassword);
            if (_passwordButton != null)
            {
                _passwordButton.Click += ShowPasswordClicked;
            }
            _alternatePasswordButton = View.FindViewById<ImageButton>(Resource.Id.btn_viewAlternatePassword);
            if (_alternatePasswordButton != null)
            {
                _alternatePasswordButton.Click += ShowMerchantPasswordClicked;
            }
            _newPortalPasswordButton = View.FindViewById<ImageButton>(Resource.Id.btn_viewNewPortalPassword);
            if (_newPortalPasswordButton != null)
            {
                _newPortalPasswordButton.Click += ShowNewPortalPasswordClicked;
            }

            // Resetting here ties the flags to the freshly inflated fields, so the first press on
            // each button takes the false branch.
            _showPassword = false;
            _showAlternatePassword = false;
            _showNewPortalPassword = false;

            return View;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // request a window without the title
            dialog.RequestWindowFeature((int) WindowFeatures.NoTitle);
            return dialog;
        }

        private async Task Calculate()
        {
            ViewModel.Validate();

            // With any error reported, neither the view model's settings nor the activity's save
            // is run.
            if (ViewModel.ErrorCount == 0)
            {
                ViewModel.SaveSetting();

                if (Activity is IBaseDataEntry)
                {
                    ((IBaseDataEntry)Activity).Save();
                }
            }
        }

        /// <summary>
        /// On a false flag the field gets the password variation alone; on a true flag it gets the
        /// text class combined with the password variation; the flag is then flipped, so the next
        /// press takes the other branch.
        /// </summary>
        void ShowPasswordClicked(object sender, EventArgs e)
        {
            if (_showPassword == false)
            {
                _password.InputType = InputTypes.TextVariationPassword;
            }
            else
            {
                _password.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            }

            _showPassword = !_showPassword;
        }

        /// <summary>
        /// Switches the alternate password field the same way, tracking its state in
        /// _showAlternatePassword.
        /// </summary>
        void ShowMerchantPasswordClicked(object sender, EventArgs e)
        {
            if (_showAlternatePassword == false)
            {
                _alternatePassword.InputType = InputTypes.TextVariationPassword;
            }
            else
            {
                _alternatePassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            }

            _showAlternatePassword = !_showAlternatePassword;
        }

        /// <summary>
        /// Same switch for the new portal password field, with its state in _showNewPortalPassword.
        /// </summary>
        void ShowNewPortalPasswordClicked(object sender, EventArgs e)
        {
            if (_showNewPortalPassword == false)
            {
                _newPortalPassword.InputType = InputTypes.TextVariationPassword;
            }
            else
            {
                _newPortalPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            }

            _showNewPortalPassword = !_showNewPortalPassword;
        }

        /// <summary>
        /// Calculate contains no await, so validation and saving finish before this handler returns
        /// even though its task is not awaited.
        /// </summary>
        void SaveButtonClicked(object sender, EventArgs e)
        {
            Calculate();
        }
    }
}
