/*
 * A dialog lets the user pick a backup destination directory or a restore file, and hands the Save
 * button to the hosting activity. Both picker buttons first go through a storage-permission check.
 * When that check can't say yes at once, the permission request runs asynchronously and
 * OnRequestPermissionsResult reopens the right picker later. _stateShowDirectory remembers which
 * button started the request. Each picker launches FileSelectorActivity with a start directory
 * from the ViewModel and a ShowFile flag derived from IsBackup.
 */
using System;
using System.IO;

using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;

using Android.Widget;
using Google.Android.Material.Snackbar;

using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;


using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
	public class BackupFragmentNew : MvxDialogFragment
    {
		/// <summary>
		/// Request codes passed to RequestPermissions and matched again in
		/// OnRequestPermissionsResult; distinct values let the callback tell which request it is
		/// answering.
		/// </summary>
		private const int RC_WRITE_EXTERNAL_STORAGE_PERMISSION = 1000;
		private const int RC_READ_EXTERNAL_STORAGE_PERMISSION  = 1100;
		private const int RC_DELETE_STORAGE_FILE               = 1200;

		private static readonly string[] PERMISSIONS_TO_REQUEST = { Manifest.Permission.WriteExternalStorage };

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			base.OnCreateView(inflater, container, savedInstanceState);

			// BindingInflate inflates the layout with this fragment's binding context, so bindings
			// in fragment_backup attach to the BackupViewModel.
			View view = this.BindingInflate(Resource.Layout.fragment_backup, null);

            // Directory
			ImageView directoryButton = view.FindViewById<ImageView>(Resource.Id.destinationImageView);

			if (directoryButton != null)
			{
				directoryButton.Click += (s, e) => 
                {
					// Set before the permission check so that, if the check defers to the system
					// dialog, the callback reopens the directory picker rather than the file
					// picker.
					_stateShowDirectory = true;

					if (RequestExternalStoragePermissionIfNecessary(RC_WRITE_EXTERNAL_STORAGE_PERMISSION))
					{
						GetDirectory();
					}
				};
			}

            // File
            ImageView fileButton = view.FindViewById<ImageView>(Resource.Id.destinationFileLocator);

			if (fileButton != null)
			{
				fileButton.Click += (s, e) =>
				{
					// False makes a deferred permission grant open GetFile instead of
					// GetDirectory; for example, a file tap without permission followed by a grant
					// ends in GetFile.
					_stateShowDirectory = false;

					if (RequestExternalStoragePermissionIfNecessary(RC_WRITE_EXTERNAL_STORAGE_PERMISSION))
					{
						GetFile();
					}
				};
			}

            Button saveButton = view.FindViewById<Button>(Resource.Id.saveButton);

			if (saveButton != null)
			{
				saveButton.Click += SaveClick;
			}

			return view;
        }

		public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
			Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
			// A window feature has to be requested before the dialog gets its content view, which
			// happens after OnCreateView, so NoTitle is requested here.
			dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

			return dialog;
		}

		void SaveClick(object sender, EventArgs eventArgs)
		{
			// If the host activity doesn't implement IBaseDataEntry, the click does nothing.
			if (this.Activity is IBaseDataEntry)
			{
				((IBaseDataEntry)this.Activity).Save();
			}
		}

		/// <summary>
		/// Returns true only when the picker may open right away. Otherwise it returns false, and
		/// the picker opens later from OnRequestPermissionsResult if the user grants permission.
		/// </summary>
		bool RequestExternalStoragePermissionIfNecessary(int requestCode)
		{
			// Below API 23, permissions are granted at install time, so there is nothing to ask
			// for at runtime.
			if ((int)global::Android.OS.Build.VERSION.SdkInt < 23)
				return true;

			// If external storage isn't mounted, it returns false without asking, so the tap has
			// no visible effect.
			if (!global::Android.OS.Environment.ExternalStorageState.Equals(global::Android.OS.Environment.MediaMounted))
				return false;

			if (global::Android.App.Application.Context.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == global::Android.Content.PM.Permission.Granted)
				return true;

			// True after an earlier denial. The Snackbar stays up until the user taps Ok, and only
			// then is the permission requested.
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

			return false;
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			switch (requestCode)
			{
				case RC_READ_EXTERNAL_STORAGE_PERMISSION:
					if (grantResults.Length == 1)
					{
						var result = grantResults[0];
					}
					break;

				case RC_WRITE_EXTERNAL_STORAGE_PERMISSION:
					// One result is expected because PERMISSIONS_TO_REQUEST holds a single
					// permission. An empty array (a cancelled request) or a denial leaves the
					// picker closed.
					if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
					{
                        if (_stateShowDirectory)
						{
							GetDirectory();
						}
                        else
                        {
							GetFile();
                        }
					}
					break;

                case RC_DELETE_STORAGE_FILE:
					break;

				default:
					base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
					break;
			}
		}

		void GetDirectory()
		{
			var intent = new Intent(this.Activity, typeof(FileSelectorActivity));

            // ShowFile is true when IsBackup is false, so a restore asks the selector for files
            // while a backup asks for a directory.
            intent.PutExtra("Directory", ((BackupViewModel)this.ViewModel).DestinationDirectory);
            intent.PutExtra("ShowFile", !((BackupViewModel)this.ViewModel).IsBackup);

			// Both pickers use request code 0, so a result handler can't tell from the code which
			// button started it.
			StartActivityForResult(intent, 0);
		}

		void GetFile()
		{
			var intent = new Intent(this.Activity, typeof(FileSelectorActivity));

			string restoreFilename = String.Empty;

			if (!String.IsNullOrEmpty(((BackupViewModel)this.ViewModel).RestoreFilename))
			{
				// Only the folder part of the previous restore file is passed; for example,
				// "/sdcard/Backups/data.bak" gives "/sdcard/Backups", and no filename gives an
				// empty string.
				restoreFilename = Path.GetDirectoryName(((BackupViewModel)this.ViewModel).RestoreFilename);
			}

			intent.PutExtra("Directory", restoreFilename);
			intent.PutExtra("ShowFile", !((BackupViewModel)this.ViewModel).IsBackup);

			StartActivityForResult(intent, 0);
		}

        /// <summary>
        /// Defaults to the directory picker; each button click overwrites it before any permission
        /// request.
        /// </summary>
        bool _stateShowDirectory = true;
    }
}
