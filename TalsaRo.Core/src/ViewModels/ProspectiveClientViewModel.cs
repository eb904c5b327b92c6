/*
 * Drives a data-entry screen for a prospective client by mirroring a ProspectiveClient entity into
 * bindable text, choice and list properties. Prepare either starts a new entity or loads one by
 * id, and UpdateViewModel copies the entity into the view-model. Each main field setter goes
 * through UpdateValues to a per-field check that clears that field's errors, parses the text and
 * writes the result into the entity; Dob and Age keep each other in step. Address and contact
 * editors use their own scratch properties, which are added to the entity only by their save
 * commands, after which the shown lists are rebuilt from the entity. SaveCommand validates the
 * whole entity, saves it through the service, publishes a saved message and closes the view.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Helpers;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using TalsaRo.Core.Services;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Entities.Rules;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.ViewModels
{
    public class ProspectiveClientViewModel : BasePersistableDataEntryViewModel
	{
		/// <summary>
		/// Names are used as the Property key of ValidationError entries, so RemoveErrors can drop
		/// one field's errors; All means clear every error.
		/// </summary>
		private enum Fields
		{
			Name,
			Title,
			PrintName,
			Dob,
			Age,
			Gender,
			WeddingDate,
			Addresses,
			Contacts,
			All
		}

		/// <summary>
		/// Entity being edited; replaced by Prepare and again when an entered Name matches an
		/// existing client.
		/// </summary>
		private ProspectiveClient _prospectiveClient;
		private readonly IProspectiveClientService _prospectiveClientService;
		private readonly IMvxNavigationService _navigationService;

		private int _pageIndex;
		private int _pageSize = 10;

		/// <summary>
		/// Holds a Fields name or an error's Property, set by Validate to name the input that
		/// should take focus.
		/// </summary>
		private string _focussedName;
		private string _name;
		private string _title;
		private string _printName;
		private ObservableCollection<GenderRecord> _genderItems;
		private GenderRecord _genderValue;
		private string _dob;
		private string _age;
		private string _weddingDate;

		private string _address;
		private bool _defaultAddress;
		private string _area;
		private ObservableCollection<AddressDetail> _addressItems;

		private string _contactNo;
		private ContactTypeRecord _contactTypeRecord;
		private ObservableCollection<ContactTypeRecord> _contactTypeItems;
		private bool _defaultForContactType;
		private ObservableCollection<ContactDetail> _contactItems;

		public ProspectiveClientViewModel(
			IProspectiveClientService prospectiveClientService,
			IMvxNavigationService navigationService)
		{
			this._prospectiveClientService = prospectiveClientService;
			this._navigationService = navigationService;
		}

		public override void Prepare(string parameter)
		{
			base.Prepare(parameter);

			// Empty or whitespace means a new client; UpdateViewModel is skipped, so the bound
			// fields keep their defaults.
			if (string.IsNullOrWhiteSpace(parameter))
			{
				_prospectiveClient = new ProspectiveClient();
				return;
			}

			// Any other parameter must be Guid text, since the Guid constructor throws a
			// FormatException otherwise.
			_prospectiveClient = _prospectiveClientService.FindById(new Guid(parameter));
			UpdateViewModel();
		}

		public string FocussedName
		{
			get
			{
				return _focussedName;
			}

			set
			{
				_focussedName = value;
				RaisePropertyChanged(() => FocussedName);
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				// The equality check stops a repeated write of the same text from running the
				// field check again, which for Name would mean another FindByName lookup.
				if (value != _name)
				{
					_name = value;
					// UpdateValues runs before the notification so the entity and any derived
					// PrintName are already updated when the view rereads Name.
					UpdateValues(Fields.Name);
					RaisePropertyChanged(() => Name);
				}
			}
		}

		public string Title
		{
			get
			{
				return this._title;
			}

			set
			{
				if (value != _title)
				{
					this._title = value;
					UpdateValues(Fields.Title);
					RaisePropertyChanged(() => Title);
				}
			}
		}

		public string PrintName
		{
			get
			{
				return this._printName;
			}

			set
			{
				if (value != _printName)
				{
					this._printName = value;
					UpdateValues(Fields.PrintName);
					RaisePropertyChanged(() => PrintName);
				}
			}
		}

		public ObservableCollection<GenderRecord> GenderItems
		{
			get
			{
				// Built lazily once with two entries whose Name is the enum member's text.
				return _genderItems ??
					(_genderItems = new ObservableCollection<GenderRecord>
					{
						new GenderRecord{Id = Gender.Male,Name = Gender.Male.ToString()},
						new GenderRecord{Id = Gender.Female,Name = Gender.Female.ToString()}
					});
			}

			set
			{
				_genderItems = value;
				RaisePropertyChanged(() => GenderItems);
			}
		}

		public GenderRecord GenderValue
		{
			get
			{
				return _genderValue;
			}

			// No equality check here, so every assignment, including the one in UpdateViewModel,
			// writes the gender into the entity.
			set
			{
				_genderValue = value;
				UpdateValues(Fields.Gender);
				RaisePropertyChanged(() => GenderValue);
			}
		}

		public string Dob
		{
			get
			{
				return _dob;
			}

			set
			{
				if (value != _dob)
				{
					_dob = value;
					UpdateValues(Fields.Dob);
					RaisePropertyChanged(() => Dob);
				}
			}
		}

		public string Age
		{
			get
			{
				return _age;
			}

			set
			{
				if (value != _age)
				{
					_age = value;
					UpdateValues(Fields.Age);
					RaisePropertyChanged(() => Age);
				}
			}
		}

		public string WeddingDate
		{
			get
			{
				return this._weddingDate;
			}

			set
			{
				if (value != _weddingDate)
				{
					this._weddingDate = value;
					UpdateValues(Fields.WeddingDate);
					RaisePropertyChanged(() => WeddingDate);
				}
			}


		}

		/// <summary>
		/// Id of the address in the editor; passed to the AddressDetail constructor on save and
		/// reset to null after a save.
		/// </summary>
		private object AddressId { get; set; }

		public string Address
		{
			get
			{
				return _address;
			}

			set
			{
				_address = value;
				RaisePropertyChanged(() => Address);
			}
		}

		public bool DefaultAddress
		{
			get
			{
				return _defaultAddress;
			}

			set
			{
				_defaultAddress = value;
				RaisePropertyChanged(() => DefaultAddress);
			}
		}

		public string Area
		{
			get
			{
				return _area;
			}

			set
			{
				_area = value;
				RaisePropertyChanged(() => Area);
			}
		}

		public ObservableCollection<AddressDetail> AddressItems
		{
			get
			{
				return _addressItems ??
					(_addressItems = new ObservableCollection<AddressDetail>());
			}

			set
			{
				_addressItems = value;
				RaisePropertyChanged(() => AddressItems);
			}
		}

		public ICommand AddressItemSelectCommand
		{
			get
			{
				// Each read of the getter creates a new command instance.
				return new MvxCommand<AddressDetail>((AddressDetail addressDetail) =>
				{
					ShowAddress(addressDetail);
				});
			}
		}

		/// <summary>
		/// Copies the chosen record into the editor fields, then publishes a
		/// ShowAddressDetailMessage carrying the same record.
		/// </summary>
		private void ShowAddress(AddressDetail addressRecord)
		{
			AddressId = addressRecord.Id;
			Address = addressRecord.Address;
			Area = addressRecord.Area;
			DefaultAddress = addressRecord.DefaultAddress;

			Messenger.Publish(
				new ShowAddressDetailMessage(
					this,
					addressRecord));
		}

		public ICommand AddressSaveCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					SaveAddressDetail();
				});
			}
		}

		private void SaveAddressDetail()
		{
			// Clears every error, including per-field errors such as an invalid birth date, before
			// the address checks run.
			Errors.Clear();

			AddressDetail addressDetail = new AddressDetail(AddressId)
			{
				Address = Address,
				Area = Area,
				DefaultAddress = DefaultAddress
			};

			ValidateAddress(addressDetail);

			// Only an address that passes its own Validator is handed to the entity.
			if (Errors.Count == 0)
			{
				AddAddressDetailToList(addressDetail);
			}
		}

		private void ValidateAddress(AddressDetail addressDetail)
		{
			foreach (ValidationError error in addressDetail.Validator.Validate(addressDetail).Errors)
			{
				Errors.Add(error);
			}
		}

		/// <summary>
		/// After the entity takes the address, the editor is reset and the list is rebuilt from
		/// copies of the entity's addresses rather than from the entity's own objects.
		/// </summary>
		private void AddAddressDetailToList(AddressDetail addressDetail)
		{
			_prospectiveClient.AddAddress(addressDetail);
			AddressItems.Clear();

			AddressId = null;
			Address = string.Empty;
			Area = string.Empty;
			DefaultAddress = false;

			foreach (AddressDetail detail in _prospectiveClient.Addresses)
			{
				AddressItems.Add(
					new AddressDetail(detail.Id)
					{
						Address = detail.Address,
						DefaultAddress = detail.DefaultAddress,
						Area = detail.Area
					});
			}
		}

		public ICommand AddressAddCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					AddAddress();
				});
			}
		}

		/// <summary>
		/// Opens the editor on a blank record built with the parameterless constructor, so its Id
		/// is whatever that constructor sets.
		/// </summary>
		private void AddAddress()
		{
			ShowAddress(
				new AddressDetail
				{
					Address = string.Empty,
					DefaultAddress = false
				});
		}

		public ICommand AddressDeleteCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					DeleteAddress();
				});
			}
		}

		private void DeleteAddress()
		{
			// Every row marked Selection is looked up in the entity's addresses with == and
			// removed from the entity; a failed removal adds an error and the loop goes on with
			// the other rows.
			for (int i = AddressItems.Count - 1; i >= 0; i--)
			{
				if (AddressItems[i].Selection)
				{
					// FirstOrDefault gives null when no entity address matches the row, and that
					// value is passed on to RemoveAddress.
					AddressDetail address = _prospectiveClient.Addresses.Where(x => x == AddressItems[i]).FirstOrDefault();

					try
					{
						_prospectiveClient.RemoveAddress(address);
					}
					catch (Exception ex)
					{
						// The exception message is shown as an error keyed to Addresses.
						Errors.Add(new ValidationError(ex.Message, Fields.Addresses.ToString()));
					}
				}
			}

			// A new collection is assigned instead of clearing the old one, so the setter raises
			// AddressItems and the view rebinds to the entity's current addresses.
			AddressItems = new ObservableCollection<AddressDetail>(_prospectiveClient.Addresses);
		}

		/// <summary>
		/// Id of the contact in the editor; null after a save, empty string after
		/// RefreshContactDetail.
		/// </summary>
		private object ContactId { get; set; }

		public string ContactNo
		{
			get
			{
				return _contactNo;
			}

			set
			{
				_contactNo = value;
				RaisePropertyChanged(() => ContactNo);
			}
		}


		public ContactTypeRecord ContactTypeRecord
		{
			get
			{
				return _contactTypeRecord;
			}

			set
			{
				_contactTypeRecord = value;
				RaisePropertyChanged(() => ContactTypeRecord);
			}
		}

		public ObservableCollection<ContactTypeRecord> ContactTypeItems
		{
			get
			{
				return _contactTypeItems ??
					(_contactTypeItems = new ObservableCollection<ContactTypeRecord>
					{
						new ContactTypeRecord{Id = ContactType.Mobile, Name = ContactType.Mobile.ToString()},
						new ContactTypeRecord{Id = ContactType.ResidencePhone, Name = ContactType.ResidencePhone.ToString()},
						new ContactTypeRecord{Id = ContactType.OfficePhone, Name = ContactType.OfficePhone.ToString()},
						new ContactTypeRecord{Id = ContactType.Email, Name = ContactType.Email.ToString()},
						new ContactTypeRecord{Id = ContactType.Fax, Name = ContactType.Fax.ToString()},
						new ContactTypeRecord{Id = ContactType.Facebook, Name = ContactType.Facebook.ToString()},
						new ContactTypeRecord{Id = ContactType.Twitter, Name = ContactType.Twitter.ToString()}
					});
			}

			set
			{
				_contactTypeItems = value;
				RaisePropertyChanged(() => ContactTypeItems);
			}
		}

		public bool DefaultForContactType
		{
			get
			{
				return _defaultForContactType;
			}

			set
			{
				_defaultForContactType = value;
				RaisePropertyChanged(() => DefaultForContactType);
			}
		}

		public ObservableCollection<ContactDetail> ContactItems
		{
			get
			{
				return _contactItems ??
					(_contactItems = new ObservableCollection<ContactDetail>());
			}

			set
			{
				_contactItems = value;
				RaisePropertyChanged(() => ContactItems);
			}
		}

		public ICommand ContactItemSelectCommand
		{
			get
			{
				return new MvxCommand<ContactDetail>((ContactDetail contactDetail) =>
				{
					ShowContact(contactDetail);
				});
			}
		}

		private void ShowContact(ContactDetail contactRecord)
		{
			ContactId = contactRecord.Id;
			ContactNo = contactRecord.No;
			// A new ContactTypeRecord is built from the contact's type, so it is a different
			// instance from the entries in ContactTypeItems.
			ContactTypeRecord = new ContactTypeRecord
			{
				Id = contactRecord.ContactType,
				Name = contactRecord.ContactType.ToString()
			};
			DefaultForContactType = contactRecord.DefaultForContactType;

			Messenger.Publish(
				new ShowContactDetailMessage(
					this,
					contactRecord));
		}

		public ICommand ContactSaveCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					SaveContactDetail();
				});
			}
		}

		private void SaveContactDetail()
		{
			Errors.Clear();

			// ContactTypeRecord must already be set, by ShowContact or RefreshContactDetail, or
			// reading its Id throws.
			ContactDetail contactDetail = new ContactDetail(ContactId)
			{
				No = ContactNo,
				ContactType = ContactTypeRecord.Id,
				DefaultForContactType = DefaultForContactType
			};

			ValidateContact(contactDetail);

			if (Errors.Count == 0)
			{
				AddContactDetailToList(contactDetail);
			}
		}

		private void ValidateContact(ContactDetail contactDetail)
		{
			foreach (ValidationError error in contactDetail.Validator.Validate(contactDetail).Errors)
			{
				Errors.Add(error);
			}
		}

		private void AddContactDetailToList(ContactDetail contactDetail)
		{
			_prospectiveClient.AddContact(contactDetail);
			ContactItems.Clear();

			// ContactTypeRecord is left as it was after a save, while the other editor fields are
			// reset.
			ContactId = null;
			ContactNo = string.Empty;
			DefaultForContactType = false;

			foreach (ContactDetail detail in _prospectiveClient.Contacts)
			{
				ContactItems.Add(
					new ContactDetail(detail.Id)
					{
						No = detail.No,
						ContactType = detail.ContactType,
						DefaultForContactType = detail.DefaultForContactType
					});
			}
		}

		public ICommand AddContactCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					AddContact();
				});
			}
		}

		/// <summary>
		/// New contacts start as Mobile with an empty number.
		/// </summary>
		private void AddContact()
		{
			ShowContact(
				new ContactDetail
				{
					No = string.Empty,
					ContactType = ContactType.Mobile,
					DefaultForContactType = false
				});
		}

		public ICommand DeleteContactCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					DeleteContact();
				});
			}
		}

		private void DeleteContact()
		{
			// Same flow as DeleteAddress: selected rows are removed from the entity, failures
			// become Contacts errors and the list is rebuilt from the entity.
			for (int i = ContactItems.Count - 1; i >= 0; i--)
			{
				if (ContactItems[i].Selection)
				{
					ContactDetail contact = _prospectiveClient.Contacts.Where(x => x == ContactItems[i]).FirstOrDefault();

					try
					{
						_prospectiveClient.RemoveContact(contact);
					}
					catch (Exception ex)
					{
						Errors.Add(new ValidationError(ex.Message, Fields.Contacts.ToString()));
					}
				}
			}

			ContactItems = new ObservableCollection<ContactDetail>(_prospectiveClient.Contacts);
		}

		/// <summary>
		/// Single entry point used by the field setters.
		/// </summary>
		private void UpdateValues(Fields valueChanged)
		{
			ValidateEnteredValues(valueChanged);
		}

		/// <summary>
		/// Earlier errors for the field are removed first, then its check runs; the checks' results
		/// are ignored and this always returns true. Addresses, Contacts and All have no case, so
		/// only their errors are removed.
		/// </summary>
		private bool ValidateEnteredValues(Fields field)
		{
			RemoveErrors(field);

			switch (field)
			{
				case Fields.Name:
					ValidateEnteredName();
					break;
				case Fields.Title:
					ValidateEnteredTitle();
					break;
				case Fields.PrintName:
					ValidateEnteredPrintName();
					break;
				case Fields.Dob:
					ValidateEnteredDob();
					break;
				case Fields.Age:
					ValidateEnteredAge();
					break;
				case Fields.WeddingDate:
					ValidateEnteredWeddingDate();
					break;
				case Fields.Gender:
					ValidateEnteredGender();
					break;
			}

			return true;
		}

		private bool ValidateEnteredName()
		{
			// The entered name is a lookup key: a match switches the screen to editing that
			// existing client.
			ProspectiveClient prospectiveClient = _prospectiveClientService.FindByName(_name);

			if (prospectiveClient != null)
			{
				// Base Prepare is rerun with the found client's id string before the entity is
				// swapped.
				base.Prepare(prospectiveClient.Id.ToString());

				_prospectiveClient = prospectiveClient;
				UpdateViewModel();

				// UpdateViewModel writes title, print name and wedding date straight to their
				// fields without notifying, so these raises make the view reread them; Name is
				// raised by its setter after this returns.
				RaisePropertyChanged(() => TransactionStatus);
				RaisePropertyChanged(() => Title);
				RaisePropertyChanged(() => PrintName);
				RaisePropertyChanged(() => WeddingDate);
			}
			else
			{
				// With no match, the name goes into the entity and the entity's PrintName is
				// copied back through the setter, which writes it into the entity again.
				_prospectiveClient.Name = this._name;
				PrintName = _prospectiveClient.PrintName;
			}

			return true;
		}

		private bool ValidateEnteredTitle()
		{
			// Title changes can change the entity's PrintName, so it is copied back the same way
			// as for Name.
			_prospectiveClient.Title = this._title;
			PrintName = _prospectiveClient.PrintName;

			return true;
		}

		private bool ValidateEnteredPrintName()
		{
			_prospectiveClient.PrintName = this._printName;
			return true;
		}

		private bool ValidateEnteredDob()
		{
			bool success = true;

			// Empty text leaves the entity's Dob unchanged.
			if (!string.IsNullOrEmpty(this._dob))
			{
				DateTime newDate;

				if (!Helper.DateParse(this._dob, out newDate))
				{
					// Unparsable text sets the entity's Dob to DateTime.MinValue and records an
					// error keyed to Dob.
					_prospectiveClient.Dob = DateTime.MinValue;

					Errors.Add(new ValidationError("Invalid Birth Date", Fields.Dob.ToString()));
					success = false;
				}
				else
				{
					_prospectiveClient.Dob = newDate;
					// Age is written to its field rather than through the setter, because the
					// setter would run ValidateEnteredAge, which can replace Dob with a date
					// worked out from the age alone.
					this._age = Helper.Age(true, _prospectiveClient.Dob, DateTime.Today).ToString();

					RaisePropertyChanged(() => Age);
				}
			}

			return success;
		}

		private bool ValidateEnteredAge()
		{
			bool success = true;

			if (!string.IsNullOrEmpty(this._age))
			{
				int newAge;

				if (int.TryParse(this._age, out newAge))
				{
					// Make sure age change of at least 1 year
					if (_prospectiveClient.Age(DateTime.Today) != newAge || newAge == 0)
					{
						DateTime calculatedDob = Helper.AddYears(DateTime.Today, -newAge);
						// Written to the field to avoid starting ValidateEnteredDob; the raise
						// below still updates the view.
						this._dob = calculatedDob.ToString(Constants.DATEFORMAT);
						_prospectiveClient.Dob = calculatedDob;
					}

					success = true;
				}
				else
				{
					// Non-numeric age text sets Dob to DateTime.MinValue and returns false,
					// without adding an entry to Errors.
					_prospectiveClient.Dob = DateTime.MinValue;
					success = false;
				}

				RaisePropertyChanged(() => Dob);
			}

			return success;
		}

		private bool ValidateEnteredWeddingDate()
		{
			bool success = true;

			if (!string.IsNullOrEmpty(this._weddingDate))
			{
				DateTime newDate;

				if (!Helper.DateParse(this._weddingDate, out newDate))
				{
					_prospectiveClient.WeddingDate = DateTime.MinValue;

					Errors.Add(new ValidationError("Invalid Wedding Date", Fields.WeddingDate.ToString()));
					success = false;
				}
				else
				{
					_prospectiveClient.WeddingDate = newDate;
				}
			}
			else
			{
				// Unlike Dob, empty wedding date text clears the entity's value to null.
				_prospectiveClient.WeddingDate = null;
			}

			return success;
		}

		private void ValidateEnteredGender()
		{
			// GenderValue must not be null when this runs.
			_prospectiveClient.Gender = this.GenderValue.Id;
		}

		public override void Refresh()
		{
		}

		private void RemoveErrors(Fields field)
		{
			if (Fields.All == field)
			{
				Errors.Clear();

				return;
			}

			// Runs backward so RemoveAt does not shift entries that are still to be checked.
			for (int i = Errors.Count - 1; i >= 0; i--)
			{
				if (Errors[i].Property == field.ToString())
				{
					Errors.RemoveAt(i);
				}
			}
		}

		public ICommand SaveCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
					DoSave();
				});
			}
		}

		/// <summary>
		/// The save happens only when entity validation leaves no errors; on success a
		/// ProspectiveClientSavedMessage is published and the view closed, and on failure the
		/// exception message becomes an error on Name and the view stays open.
		/// </summary>
		private void DoSave()
		{
			Validate();

			if (Errors.Count == 0)
			{
				try
				{
					_prospectiveClientService.Save(_prospectiveClient);

					Messenger.Publish(
						new ProspectiveClientSavedMessage(
							this,
							_prospectiveClient));

					_navigationService.Close(this);
				}
				catch (Exception ex)
				{
					Errors.Add(new ValidationError("Error While Saving. " + ex.Message, Fields.Name.ToString()));
				}
			}
		}

		private void Validate()
		{
			// Focus defaults to Name and moves to the first error's Property when there are
			// errors.
			FocussedName = Fields.Name.ToString();

			// Every per-field error is dropped, so only the entity Validator's results remain
			// after this.
			RemoveErrors(Fields.All);

			foreach (ValidationError error in _prospectiveClient.Validator.Validate(_prospectiveClient).Errors)
			{
				Errors.Add(error);
			}

			if (Errors.Count() > 0)
			{
				FocussedName = Errors[0].Property;
			}
		}

		private void UpdateViewModel()
		{
			// Name is written to its field, not its setter, because the setter would run
			// FindByName and call back into this method.
			_name = _prospectiveClient.Name;

			// Goes through the setter, so the entity's gender is written back and the view
			// notified.
			GenderValue = new GenderRecord
			{
				Id = _prospectiveClient.Gender,
				Name = _prospectiveClient.Gender.ToString()
			};

			_title = _prospectiveClient.Title;
			_printName = _prospectiveClient.PrintName;

			// Goes through the setter, which parses the text again and recomputes Age.
			Dob = _prospectiveClient.Dob.ToString(Constants.DATEFORMAT);
			_weddingDate = _prospectiveClient.WeddingDate.HasValue ? _prospectiveClient.WeddingDate.Value.ToString(Constants.DATEFORMAT) : null;

			// Both lists are replaced through their setters so the view rebinds to the entity's
			// current items.
			AddressItems = new ObservableCollection<AddressDetail>(_prospectiveClient.Addresses);
			ContactItems = new ObservableCollection<ContactDetail>(_prospectiveClient.Contacts);
		}

		public void RefreshAddressDetail()
		{
			// Resets the address editor; AddressId becomes an empty string here, whereas a save
			// sets it to null.
			AddressId = string.Empty;
			Address = string.Empty;
			Area = string.Empty;
			DefaultAddress = false;
		}

		public void RefreshContactDetail()
		{
			// Resets the contact editor and puts the type back to Mobile, matching AddContact.
			ContactId = string.Empty;
			ContactNo = string.Empty;
			DefaultForContactType = false;
			ContactTypeRecord = new ContactTypeRecord
			{
				Id = ContactType.Mobile,
				Name = ContactType.Mobile.ToString()
			};
		}
	}
}
