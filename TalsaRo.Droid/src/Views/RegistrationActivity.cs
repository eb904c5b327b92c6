/*
 * Android screen that collects registration details, fills in device information and lets the user
 * pick the next AMC due date from a date dialog. Both the button and the Save menu item hand
 * registration to the view model's DoRegister. The result comes back later as a
 * TransactionSavedMessage on the MvvmCross messenger, and the handler checks errors and
 * application status before confirming and closing. Messenger subscriptions made in OnCreate are
 * released in OnDestroy.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Plugin.Messenger;

using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Messages;
using System.Threading.Tasks;
using TalsaRo.Core.Entities;
using Acr.UserDialogs;
using TalsaRo.Core;


namespace TalsaRo.Droid.Views
{
	/// <summary>
	/// The activity handles keyboard, orientation and screen-size changes itself instead of being
	/// recreated, so entered data and subscriptions persist across rotation.
	/// </summary>
	[Activity (Label = "Registration",
		ConfigurationChanges=
		ConfigChanges.KeyboardHidden |
		ConfigChanges.Orientation |
		ConfigChanges.ScreenSize,
		LaunchMode=LaunchMode.SingleInstance)]			
	public class RegistrationActivity : BaseActivity , IBaseDataEntry
	{
		/// <summary>
		/// OnCreateDialog matches this id; any other id gives no dialog.
		/// </summary>
		const int DATE_DIALOG_ID = 0;


		private ImageView imgButton;
		private Button btnRegistration;
		private MvxSubscriptionToken _applicationExceptionToken;
		private MvxSubscriptionToken _mvxMessageTokenTransactionSaved;
		RegistrationViewModel _viewModel;

		/// <summary>
		/// Casts the base view model once and caches it; the cast throws if a different view model
		/// type is bound.
		/// </summary>
		public new RegistrationViewModel ViewModel {
			get {
				if (_viewModel == null) {
					_viewModel = (RegistrationViewModel)base.ViewModel;
				}
				return _viewModel;
			}
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.RegistrationView);
			//applicationExceptionMessage 
			_applicationExceptionToken = Messenger.Subscribe<ApplicationExceptionMessage> ((message) => OnApplicationExceptionMessage (message));
			// Both tokens are kept in fields because OnDestroy needs them to unsubscribe.
			_mvxMessageTokenTransactionSaved = Messenger.Subscribe<TransactionSavedMessage>((msg) =>
				{
					RegistrationSavedMessageReceived(msg);
				});
			imgButton = FindViewById<ImageView> (Resource.Id.imgButton);
			if (imgButton != null) {
				imgButton.Click += (object b, EventArgs e) => {
					ShowDialog (DATE_DIALOG_ID);
				};
			} 
			btnRegistration = FindViewById<Button> (Resource.Id.btnRegistration);
			if (btnRegistration!=null) {
				btnRegistration.Click += RegistrationClick;
			}
			// Device model, OS version and system id go into the view model during creation,
			// before any save can run; the system id is also stored in Setting.
			ViewModel.PhoneModel=Build.Model;
			ViewModel.OsVersion="Android "+Build.VERSION.Release;
			Setting.SystemId =Setup.UniquePsuedoID();
			ViewModel.SystemId=Setting.SystemId ;
		}

		protected override void OnViewModelSet ()
		{
			base.OnViewModelSet ();


		}

		void OnDateSet (object sender, DatePickerDialog.DateSetEventArgs e)
		{
			// Stores the date as text in DATEFORMAT, the same format OnCreateDialog parses back
			// when the dialog reopens.
			ViewModel.NextAmcDue = e.Date.ToString (TalsaRo.Core.Constants.DATEFORMAT);
		}

		protected override Dialog OnCreateDialog (int id)
		{
			switch (id) {
			case DATE_DIALOG_ID:
				DateTime dt;
				TalsaRo.Core.Helpers.Helper.DateParse (ViewModel.NextAmcDue, out dt);
				// DatePickerDialog takes a zero-based month, so a due date in March passes 2.
				return new DatePickerDialog (this, Android.Resource.Style.ThemeHoloLightDialog, OnDateSet, dt.Year, dt.Month - 1, dt.Day);
			}
			return null;
		}


		private void OnApplicationExceptionMessage(ApplicationExceptionMessage message)
		{
		}

		void RegistrationClick (object sender, EventArgs eventArgs)
		{
			Save ();
		}


		/// <param name="menu">The options menu in which you place your items.</param>
		/// <summary>
		/// OnCreateOptionsMenu the specified menu.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu) {
			this.MenuInflater.Inflate(Resource.Menu.menu, menu);
			return base.OnCreateOptionsMenu(menu);
		}
		/// <summary>
		/// Called whenever an item in your options menu is selected</summary>
		/// <param name="item">Item.</param>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{	
			// The Save menu item and the registration button both end up in Save.
			case Resource.Id.menu_save :
				Save ();
				return true;
			case Resource.Id.menu_share:
				ViewModel.DoShare ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}
		void SmsRegistrationDetails()
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder ();
			// Each field goes on its own line; the system id is prefixed with ProductInit and a
			// hyphen.
			sb.AppendLine ("SystemId : "+string.Format("{0}-{1}", ViewModel.ProductInit, ViewModel.SystemId));
			sb.AppendLine ("Reg.Name : "+ViewModel.RegName);
			sb.AppendLine ("Add. : "+ViewModel.Address);
			sb.AppendLine ("Phone : "+ViewModel.Phone);
			sb.AppendLine ("Next Amc : "+ViewModel.NextAmcDue);
			sb.AppendLine ("Reg.Key : "+ViewModel.RegistrationKey);
			sb.AppendLine ("Phone Model : "+ViewModel.PhoneModel);
			sb.AppendLine ("OS Version : "+ViewModel.OsVersion);
			string message = sb.ToString ();

			if (!string.IsNullOrEmpty (message)) {
				// An smsto: URI with no number opens the messaging app with the body filled in and
				// no recipient.
				var uri = Android.Net.Uri.Parse ("smsto:");
				var intent = new Android.Content.Intent (Android.Content.Intent.ActionSendto, uri);
				intent.PutExtra ("sms_body", message);
				StartActivity (intent);
			}
		}

		public void Save ()
		{
			// Registration is done by the view model; its outcome arrives through
			// TransactionSavedMessage.
			ViewModel.DoRegister ();
		}



		private async Task RegistrationSavedMessageReceived(TransactionSavedMessage msg)
		{
			// The messenger is shared, so saves sent by other view models are ignored.
			if (msg.Sender is RegistrationViewModel) {
				Setup.abcxyz (TalsaRo.Core.Helpers.TalsaRoConst.PRODUCT_ID);
                // When there are validation errors this handler shows nothing.
                if (this.ViewModel.Errors.Count == 0)
                {
                    if (Setting.Status == ApplicationStatus.LIVE)
                    {
                        // Other subscribers are told the registration status changed; awaiting the
                        // alert makes Finish run only after the user dismisses it.
                        Messenger.Publish(new RegistrationStatusChangeMessage(msg.Sender));
                        await UserDialogs.Instance.AlertAsync("Registered Successfully. AMC Valid upto " + Setting.NextAmcDue.ToString(TalsaRo.Core.Constants.DATEFORMAT));
                        Finish();
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync("Invalid Registration Key");
                    }
                }

            }


		}

		protected override void OnDestroy ()
		{
			// Unsubscribing before base teardown stops handlers from running on a destroyed
			// activity.
			Messenger.Unsubscribe<ApplicationExceptionMessage> (_applicationExceptionToken);
			Messenger.Unsubscribe<TransactionSavedMessage>(_mvxMessageTokenTransactionSaved);
			base.OnDestroy ();
		}

	}
}
