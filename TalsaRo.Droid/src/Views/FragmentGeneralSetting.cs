/*
 * A settings fragment whose active control is a button that opens FileSelectorActivity to choose a
 * destination directory. The click first passes a storage-permission check that returns true only
 * when the picker may open now. Otherwise it asks for the permission, and
 * OnRequestPermissionsResult opens the picker once it is granted. The ViewModel is cast once in
 * OnCreateView, and its DestinationDirectory seeds the picker.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using MvvmCross.Plugin.File;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

using TalsaRo.Core.ViewModels;
using Android;
using Android.Content.PM;
using Google.Android.Material.Snackbar;

namespace TalsaRo.Droid.Views
{
    public class FragmentGeneralSetting : MvxFragment
    {
		/// <summary>
		/// Request codes matched in OnRequestPermissionsResult; the directory button uses only the
		/// write code.
		/// </summary>
		private const int RC_WRITE_EXTERNAL_STORAGE_PERMISSION     = 1000;
		private const int RC_READ_EXTERNAL_STORAGE_PERMISSION      = 1100;
		private static readonly string[] PERMISSIONS_TO_REQUEST = { Manifest.Permission.WriteExternalStorage };

		/// <summary>
		/// Cached cast of ViewModel. GeneralSettingActivity supplies it through an
		/// MvxViewModelInstanceRequest, so it is the same instance the activity updates.
		/// </summary>
		GeneralSettingViewModel _viewModel;

		ImageView _passwordButton;
        EditText _password;

        bool _showPassword;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

			// Must run before any click, because GetDirectory reads
			// _viewModel.DestinationDirectory.
			_viewModel = (GeneralSettingViewModel)ViewModel;

			View view = this.BindingInflate(Resource.Layout.fragment_generalsetting, null);

            // Directory

			ImageView directoryButton = view.FindViewById<ImageView>(Resource.Id.destinationImageView);

			if (directoryButton != null)
			{
				directoryButton.Click += (b, e) =>
				{
					// A false result means either storage isn't mounted or a permission request is
					// pending; in the pending case the picker opens from the permission callback.
					if (RequestExternalStoragePermissionIfNecessary(RC_WRITE_EXTERNAL_STORAGE_PERMISSION))
					{
						GetDirectory();
					}
				};
			}

			return view;
        }

		bool RequestExternalStoragePermissionIfNecessary(int requestCode)
		{
			// Below API 23, permissions are granted at install time, so no runtime request is
			// needed.
			if ((int)global::Android.OS.Build.VERSION.SdkInt < 23)
				return true;

			// If storage isn't mounted, it returns false without asking, so the tap does nothing.
			if (!global::Android.OS.Environment.ExternalStorageState.Equals(global::Android.OS.Environment.MediaMounted))
				return false;

			if (global::Android.App.Application.Context.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == global::Android.Content.PM.Permission.Granted)
				return true;

			// After an earlier denial, a Snackbar waits indefinitely for Ok before asking again.
			if (ShouldShowRequestPermissionRationale(Manifest.Permission.WriteExternalStorage))
			{
				Snackbar.Make(this.Activity.FindViewById(global::Android.Resource.Id.Content), "Permission Required to display Storage Content", Snackbar.LengthIndefinite)
					  .SetAction("Ok", delegate
				  {
					  RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
				  }
			  ).Show();
			}
			else
			{
				RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
			}

			// Reached only when a request was issued or is waiting on the Snackbar.
			return false;
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			switch (requestCode)
			{
				case RC_WRITE_EXTERNAL_STORAGE_PERMISSION:
					// A single grant is expected because only write permission is requested; an
					// empty or denied result leaves the picker closed.
					if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
					{
						GetDirectory();
					}
					break;

				case RC_READ_EXTERNAL_STORAGE_PERMISSION:
					if (grantResults.Length == 1)
					{
						var result = grantResults[0];
					}
					break;

				default:
					base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
					break;
			}
		}

		void GetDirectory()
		{
			var intent = new Intent(this.Activity, typeof(FileSelectorActivity));

			intent.PutExtra("Directory", _viewModel.DestinationDirectory);

			// The chosen directory comes back to GeneralSettingActivity.OnActivityResult, which
			// writes it to DestinationDirectory.
			StartActivityForResult(intent, 0);
		}

		void ShowPasswordClicked(object sender, EventArgs e)
        {
            if (!_showPassword)
            {
                _password.InputType = InputTypes.TextVariationPassword;
            }
            else
            {
                _password.InputType = (InputTypes.ClassText | InputTypes.TextVariationPassword);
            }

            _showPassword = !_showPassword;
        }
    }
}
