/*
 * Drives importing policy data into the local policy store for one selected agency, either by
 * downloading from the portal with a saved session token or by parsing a tab-separated text file.
 * The download command checks the agency's stored token and then runs one of two staged flows,
 * each reporting progress through bound properties. A new-policy flow fetches details for policies
 * not yet stored. A Fup flow compares downloaded records with stored ones and saves only the
 * records that changed. Which panel is visible depends on the private ViewType, and every
 * visibility property is recomputed from it. A shared CancellationTokenSource links the running
 * import to the cancel command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using AngleSharp;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalsaRo.Core.ViewModels
{
	public class DataImportNewViewModel : BaseEntryFormViewModel<PortalDataImportOption>
	{
		public DataImportNewViewModel(IPlanFactory planFactory, IMiniPolicyService miniPolicyService, IAgencyService agencyService,
			IPortalPolicyService portalPolicyService, bool isMultiAgency = false)
		{
			_multiAgency = isMultiAgency;
			_planFactory = planFactory;
			_miniPolicyService = miniPolicyService;
			_portalPolicyService = portalPolicyService;
			_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
			_agencyService = agencyService;
			_agencyViewModel = new AgencyViewModel(_agencyService, _navigationService);
			_mvxMessageTokenPortalUserPasswordSaved = Messenger.Subscribe<TransactionSavedMessage>((msg) => PortalUserPasswordSavedMessageReceived(msg));
			_jsonSerializerSettings = new JsonSerializerSettings
			{
				ContractResolver = new CamelCasePropertyNamesContractResolver()
			};
			Initialize();
		}

		private readonly IPlanFactory _planFactory;
		private readonly IMiniPolicyService _miniPolicyService;
		private readonly IAgencyService _agencyService;
		private readonly IMvxNavigationService _navigationService;
		private readonly IPortalPolicyService _portalPolicyService;
		private const string NEW_FUP = "New Policy & FUP";
		private const string FUP_ONLY = "FUP Only";
		private const string BIRTHDAY = "Birth Date";
		private const string OTHER_AGENCY_NAME = "OTHERS";
		private const int POLICY_REGISTER_DOWNLOAD_LIMIT = 10;
		bool _multiAgency;
		PortalDataImportOption _dataImportOption;
		MvxSubscriptionToken _mvxMessageTokenPortalUserPasswordSaved;
		JsonSerializerSettings _jsonSerializerSettings;
		AgencyViewModel _agencyViewModel;

		/// <summary>
		/// Called by navigation with the import mode. It fills the default date strings for that
		/// mode and then recomputes the panels, because in AgencyView the mode decides between the
		/// file panel and the policy panel.
		/// </summary>
		public override void Prepare(PortalDataImportOption option)
		{
			_dataImportOption = option;
			DownloadTypeSelected();
			EnableDisableViews();
		}

		public AgencyViewModel AgencyViewModel
		{
			get
			{
				return _agencyViewModel;
			}
		}

		/// <summary>
		/// The view state that EnableDisableViews turns into the five visibility flags. AgencyView
		/// falls to that method's default branch.
		/// </summary>
		private enum ShowView
		{
			AgencyView = 1,
			ProgressView = 2,
			ChangesRegisterView = 3,
			BrowserView = 4
		}

		bool _isBusy;

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				_isBusy = value;
				RaisePropertyChanged(() => IsBusy);
			}
		}

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		string _stringStartDate = string.Empty;
		public string StringStartDate
		{
			get
			{
				return _stringStartDate;
			}
			set
			{
				if (_stringStartDate != value)
				{
					_stringStartDate = value;
					RaisePropertyChanged(() => StringStartDate);
				}
			}
		}

		string _stringEndDate = string.Empty;
		public string StringEndDate
		{
			get
			{
				return _stringEndDate;
			}
			set
			{
				if (_stringEndDate != value)
				{
					_stringEndDate = value;
					RaisePropertyChanged(() => StringEndDate);
				}
			}
		}

		Agency _selectedAgency;

		/// <summary>
		/// Assigning a different agency, by reference, empties the collected policy list so
		/// policies from one agency are not saved under another. A non-null agency also loads its
		/// id, as a string, into the embedded AgencyViewModel.
		/// </summary>
		public Agency SelectedAgency
		{
			get { return _selectedAgency; }
			set
			{
				if (_selectedAgency != value)
				{
					_policies.Clear();
				}
				_selectedAgency = value;
				if (_selectedAgency != null)
				{
					_agencyViewModel.Prepare(_selectedAgency.Id.ToString());
				}
				RaisePropertyChanged(() => SelectedAgency);
			}
		}

		ObservableCollection<Agency> _agencies;
		public ObservableCollection<Agency> Agencies
		{
			get
			{
				return _agencies;
			}
			set
			{
				_agencies = value;
				RaisePropertyChanged(() => Agencies);
			}
		}

		bool _enableUserPasswordEntry;
		public bool EnableUserPasswordEntry
		{
			get
			{
				return _enableUserPasswordEntry;
			}
			set
			{
				_enableUserPasswordEntry = value;
				RaisePropertyChanged(() => EnableUserPasswordEntry);
			}
		}

		bool _progressVisible;

		/// <summary>
		/// Like the other visibility setters, this stores the value and then calls
		/// EnableDisableViews, which overwrites it from ViewType. For example, setting it to false
		/// while ViewType is ProgressView leaves it true.
		/// </summary>
		public bool ProgressVisible
		{
			get { return _progressVisible; }
			set
			{
				_progressVisible = value;
				EnableDisableViews();
				RaisePropertyChanged(() => ProgressVisible);
			}
		}

		bool _policyDownloadVisible;
		public bool PolicyDownloadVisible
		{
			get { return _policyDownloadVisible; }
			set
			{
				_policyDownloadVisible = value;
				EnableDisableViews();
				RaisePropertyChanged(() => PolicyDownloadVisible);
			}
		}

		bool _fileDownloadVisible;

		public bool FileDownloadVisible
		{
			get { return _fileDownloadVisible; }
			set
			{
				_fileDownloadVisible = value;
				EnableDisableViews();
				RaisePropertyChanged(() => FileDownloadVisible);
			}
		}

		bool _browserVisible;

		public bool BrowserVisible
		{
			get { return _browserVisible; }
			set
			{
				_browserVisible = value;
				EnableDisableViews();
				RaisePropertyChanged(() => BrowserVisible);
			}
		}

		bool _changesRegiseterVisible;
		public bool ChangesRegiseterVisible
		{
			get { return _changesRegiseterVisible; }
			set
			{
				_changesRegiseterVisible = value;
				EnableDisableViews();
				RaisePropertyChanged(() => ChangesRegiseterVisible);
			}
		}

		bool _resetPasswordButtonVisible;
		public bool ResetPasswordButtonVisible
		{
			get
			{
				return _resetPasswordButtonVisible;
			}
			set
			{
				_resetPasswordButtonVisible = value;
				RaisePropertyChanged(() => ResetPasswordButtonVisible);
			}
		}

		int _totalPolicies = 0;
		public int TotalPolicies
		{
			get
			{
				return _totalPolicies;
			}
			set
			{
				_totalPolicies = value;
				RaisePropertyChanged(() => TotalPolicies);
			}
		}

		int _percentageCompleted = 0;
		public int PercentageCompleted
		{
			get
			{
				return _percentageCompleted;
			}
			set
			{
				_percentageCompleted = value;
				RaisePropertyChanged(() => PercentageCompleted);
			}
		}

		public bool MultiAgency
		{
			get
			{
				return _multiAgency;
			}
			set
			{
				_multiAgency = value;
				RaisePropertyChanged(() => MultiAgency);
			}
		}

		string _stageStatus = string.Empty;
		public string StageStatus
		{
			get
			{
				return _stageStatus;
			}
			set
			{
				_stageStatus = value;
				RaisePropertyChanged(() => StageStatus);
			}
		}

		string _progressStatus = string.Empty;
		public string ProgressStatus
		{
			get
			{
				return _progressStatus;
			}
			set
			{
				_progressStatus = value;
				RaisePropertyChanged(() => ProgressStatus);
			}
		}

		string _captchImage = string.Empty;
		public string CaptchaImage
		{
			get { return _captchImage; }
			set
			{
				_captchImage = value;
				RaisePropertyChanged(() => CaptchaImage);
			}
		}

		string _sourceFileName = string.Empty;
		public string SourceFileName
		{
			get
			{
				return _sourceFileName;
			}
			set
			{
				_sourceFileName = value;
				RaisePropertyChanged(() => SourceFileName);
			}
		}

		ShowView _viewType = ShowView.AgencyView;

		/// <summary>
		/// The single source for panel visibility. Each assignment recomputes all visibility flags
		/// and raises change notifications for them.
		/// </summary>
		ShowView ViewType
		{
			get { return _viewType; }
			set
			{
				_viewType = value;
				EnableDisableViews();
			}
		}

		/// <summary>
		/// Replaced for each download or file import. DoCancel cancels whichever instance is
		/// current.
		/// </summary>
		CancellationTokenSource _cts = new CancellationTokenSource();
		ProgressRecord _progressRecord = new ProgressRecord();

		/// <summary>
		/// Policies collected in stage 1 of a new-policy download, kept unique by policy number
		/// through AddToPolicyList.
		/// </summary>
		IList<PortalDataImportPolicyRecord> _policies = new List<PortalDataImportPolicyRecord>();

		string _otp = string.Empty;
		public string Otp
		{
			get
			{
				return _otp;
			}
			set
			{
				_otp = value;
				RaisePropertyChanged(() => Otp);
			}
		}

		/// <summary>
		/// The latest moment a portal call succeeded with the saved token. It starts at
		/// construction time, and the finally blocks of both download flows write it back as the
		/// agency's token date.
		/// </summary>
		DateTime _successfulTokenUsedAt = DateTime.Now;
		ObservableCollection<MiniPolicyChangeRegisterRecord> _changedPolicies = new ObservableCollection<MiniPolicyChangeRegisterRecord>();
		public ObservableCollection<MiniPolicyChangeRegisterRecord> ChangedPolicies
		{
			get
			{
				return _changedPolicies;
			}
			set
			{
				_changedPolicies = value;
				RaisePropertyChanged(() => ChangedPolicies);
			}
		}

		public ICommand ResetPasswordCommand
		{
			get
			{
				return new MvxCommand(() => DoResetPasswordCommand());
			}
		}

		public ICommand ChangePasswordCommand
		{
			get
			{
				return new MvxCommand(() => DoChangePasswordCommandAsync());
			}
		}

		public IMvxCommand DeleteCahceCommand
		{
			get
			{
				return new MvxCommand(() => DoDeleteCacheCommandAsync());
			}
		}

		/// <summary>
		/// Removes every cached portal policy record through the portal policy service, then
		/// publishes a confirmation text.
		/// </summary>
		public async Task DoDeleteCacheCommandAsync()
		{
			_portalPolicyService.DeleteAll();
			Messenger.Publish(new TextMessage(this, "Cache Deleted Successfully"));
		}

		public IMvxCommand DeleteAccessToken
		{
			get
			{
				// Clears only the stored token of the agency found by code, not its token date.
				// Because the token is then empty, the next download takes the login path.
				return new MvxCommand(() =>
				{
					if (_selectedAgency == null)
					{
						return;
					}
					var agency = _agencyService.FindByAgencyCode(_selectedAgency.AgencyCode);
					if (agency != null)
					{
						agency.PortalToken = string.Empty;
						_agencyService.Save(agency);
						Messenger.Publish(new TextMessage(this, "Prev Session Deleted Successfully"));
					}
				});
			}
		}

		async Task DoChangePasswordCommandAsync()
		{
		}

		async Task DoResetPasswordCommand()
		{

		}

		public IMvxCommand AddUpdateAgencyCommand
		{
			get
			{
				return new MvxCommand(() => NavigateToAgency());
			}
		}

		/// <summary>
		/// Opens the agency editor for the selected agency, or with an empty id when none is
		/// selected. Validate also calls this when agency details are missing.
		/// </summary>
		void NavigateToAgency()
		{
			if (_selectedAgency != null && !string.IsNullOrEmpty(_selectedAgency.Id.ToString()))
			{
				_navigationService.Navigate<AgencyViewModel, string>(_selectedAgency.Id.ToString());
			}
			else
			{
				_navigationService.Navigate<AgencyViewModel, string>(string.Empty);
			}
		}

		public IMvxCommand DownloadCommand
		{
			get
			{
				return new MvxCommand(() => DownloadCommandExecute());
			}
		}

		/// <summary>
		/// Validation errors stop the command. Otherwise it runs a download only when the agency's
		/// token is non-empty and not expired: a token dated 10:00 is usable while the current time
		/// is at most 10:00 plus PORTAL_TOKEN_VALIDITY minutes. Without a usable token, the command
		/// publishes a login request that carries the stored portal credentials.
		/// </summary>
		private async Task DownloadCommandExecute()
		{
			Validate();
			if (ErrorCount > 0)
			{
				return;
			}
			if (_selectedAgency == null || string.IsNullOrEmpty(_selectedAgency.Name))
			{
				Errors.Clear();
				Errors.Add(new ValidationError("Username not saved in Agency. Please Enter Login Details Again", "StartDate"));
			}
			// The using block disposes this source after the finally block has run DoCancel. The
			// field is then set to null.
			using (_cts = new CancellationTokenSource())
			{
				var progressChanges = new Progress<ProgressRecord>(ReportProgress);
				ViewType = ShowView.ProgressView;
				var htmlString = string.Empty;
				try
				{
					var agency = _agencyService.FindById(_selectedAgency.Id);
					if (agency != null && !string.IsNullOrEmpty(agency.PortalToken) &&
						agency.PortalTokenDate != null && agency.PortalTokenDate.Value.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now)
					{
						if (_dataImportOption == PortalDataImportOption.Newpolicy)
						{
							await NewPolicyDownloadAsync(agency, _cts.Token);
						}
						else if (_dataImportOption == PortalDataImportOption.Fup)
						{
							await FupDownloadAsync(agency, _cts.Token);
						}
					}
					else
					{
						Messenger.Publish(new PerformLoginMessage(this, agency.NewPortalUserName, agency.NewPortalPassword));
					}
					// Reached only when no exception was thrown, so a successful run or a login
					// request hides the reset-password button.
					ResetPasswordButtonVisible = false;
				}
				catch (OperationCanceledException ex)
				{
					Errors.Add(new ValidationError("Operation Cancelled", "FromDate"));
				}
				catch (InvalidUsernamePasswordException ex)
				{
					// A rejected username or password is the only case that shows the
					// reset-password button.
					ResetPasswordButtonVisible = true;
					Errors.Add(new ValidationError(ex.Message, "FromDate"));
				}
				catch (InvalidOTPException ex)
				{
					Errors.Add(new ValidationError(ex.Message, "FromDate"));
					DoCancel.Execute(null);
				}
				catch (Exception ex)
				{
					Errors.Add(new ValidationError(ex.Message, "FromDate"));
				}
				finally
				{
					// Runs after every outcome. If the view is still on the progress panel,
					// DoCancel cancels the source and returns to the agency panel. If a flow
					// switched to the changes register, the progress flag is already false, so the
					// register stays visible.
					DoCancel.Execute(null);
				}
			}
			_cts = null;

		}

		/// <summary>
		/// Runs in two stages. Stage 1 downloads policies from StartDate to today and merges them
		/// into _policies. Stage 2 downloads full details for each collected policy with no stored
		/// record and saves it, listing each saved policy in ChangedPolicies. A failure on one
		/// policy skips only that policy.
		/// </summary>
		private async Task NewPolicyDownloadAsync(Agency agency, CancellationToken cancellationToken)
		{
			if (agency == null)
			{
				throw new ArgumentNullException("Agency must not be null");
			}
			IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
			ViewType = ShowView.ProgressView;
			var savedPoliciesCount = 0;
			ChangedPolicies = new ObservableCollection<MiniPolicyChangeRegisterRecord>();

			var birthday = DateTime.MinValue;
			if (agency.Dob != null)
			{
				birthday = (DateTime)agency.Dob;
			}
			FupDownloadNewPortal fupDownload = new FupDownloadNewPortal(_portalPolicyService, _agencyService, _miniPolicyService);
			NewPolicyDownloadNewPortal newPolicyDownload = new NewPolicyDownloadNewPortal();

			try
			{
				//retrieve saved token
				var portalToken = string.Empty;
				// The token is checked again here. An invalid token throws InvalidTokenException,
				// and its handler below clears the stored token.
				if (agency.PortalTokenDate != null && agency.PortalTokenDate.Value.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now &&
					 !string.IsNullOrEmpty(agency.PortalToken))
				{
					portalToken = agency.PortalToken;
				}
				else
				{
					throw new InvalidTokenException("Unable to Login to Portal");
				}
				StageStatus = "Stage 1 of 2";
				var fld = StartDate;
				//fup download
				_policies.Clear();
				ChangedPolicies.Clear();
				var policies = await fupDownload.Download(fld, DateTime.Today, agency.AgencyCode, portalToken, cancellationToken, progress);

				AddToPolicyList(policies);

				StageStatus = "Stage 2 of 2";
				var count = 0;
				// The count is taken before saving, so the closing message and the screen can tell
				// a first import into an empty store from later ones.
				var oldPolicyCount = _miniPolicyService.TotalPolicies(string.Empty);
				foreach (var policy in _policies)
				{
					try
					{
						if (cancellationToken.IsCancellationRequested)
						{
							cancellationToken.ThrowIfCancellationRequested();
						}
						count++;
						// Integer percentage. For example, the 3rd of 7 policies gives 3*100/7 =
						// 42.
						PercentageCompleted = (count) * 100 / _policies.Count();
						ProgressStatus = string.Format("Saving {0} of {1}", count, _policies.Count());
						Console.WriteLine(string.Format("{0}. - {1}", count, policy.PolicyNo));
						//save policy record
						var miniPolicy = _miniPolicyService.FindByPolicyNo(policy.PolicyNo);
						if (miniPolicy == null)
						{
							//download policy details
							var policyRecord = await newPolicyDownload.Download(policy.PolicyNo, portalToken, cancellationToken, progress);
							// Recording this time after each successful detail call lets the
							// finally block extend the token's date.
							_successfulTokenUsedAt = DateTime.Now;
							if (policyRecord != null)
							{
								policyRecord.Agency = agency.AgencyCode;
								await SavePolicyAsync(policyRecord, cancellationToken);
								savedPoliciesCount++;
								var savedPolicy = _miniPolicyService.FindByPolicyNo(policyRecord.PolicyNo);
								if (savedPolicy != null)
								{
									ChangedPolicies.Add(new MiniPolicyChangeRegisterRecord
									{
										PolicyNo = policyRecord.PolicyNo,
										NewPolicyRecord = savedPolicy
									});
								}
							}
						}
					}
					catch (Exception)
					{
						continue;
					}
				}
				//Reset Download status of Agency
				agency = _agencyService.FindById(agency.Id);
				agency.SuccessfulDownloadDate = null;
				_agencyService.Save(agency);
				// With existing policies, the changes register is shown. With none saved, only a
				// message is shown. On a first import (old count 0), the view closes and opens the
				// policy register instead.
				if (savedPoliciesCount > 0 && oldPolicyCount > 0)
				{
					Messenger.Publish(new TextMessage(this, string.Format("Successfully Saved {0} Policies", savedPoliciesCount)));
					ViewType = ShowView.ChangesRegisterView;
				}
				else if (savedPoliciesCount == 0)
				{
					Messenger.Publish(new TextMessage(this, "No New Policies Found..."));
				}
				else if (savedPoliciesCount > 0 && oldPolicyCount == 0)
				{
					Messenger.Publish(new TextMessage(this, string.Format("Successfully Saved {0} Policies", savedPoliciesCount)));
					await _navigationService.Close(this);
					await _navigationService.Navigate<MiniPolicyRegisterViewModel, string>(string.Empty);
				}
			}
			catch (InvalidOTPException ex)
			{
				// Clearing both token fields makes the next download command request a new login.
				agency.PortalToken = string.Empty;
				agency.PortalTokenDate = null;
				_agencyService.Save(agency);
				Errors.Add(new ValidationError(ex.Message, "FromDate"));
				throw;
			}
			catch (InvalidTokenException ex)
			{
				agency.PortalToken = string.Empty;
				agency.PortalTokenDate = null;
				_agencyService.Save(agency);
				Errors.Add(new ValidationError(ex.Message, "FromDate"));
				throw;
			}
			catch (Exception ex)
			{
				// Policies gathered before the failure are merged into _policies before the error
				// is recorded and rethrown.
				if (fupDownload.Policies != null && fupDownload.Policies.Count > 0)
				{
					//save temporarily retrieved policies
					AddToPolicyList(fupDownload.Policies);
				}
				Errors.Add(new ValidationError(ex.Message, "FromDate"));
				throw;
			}
			finally
			{
				// Keeps the later of this view model's and the downloader's last successful token
				// use. The agency is re-read so this save does not overwrite fields saved earlier
				// in the method. The date is written even after a token error cleared the token,
				// but an empty token still forces login.
				if (_successfulTokenUsedAt < fupDownload.SuccessfulTokenUsedAt)
				{
					_successfulTokenUsedAt = fupDownload.SuccessfulTokenUsedAt;
				}
				agency = _agencyService.FindById(agency.Id);
				agency.PortalTokenDate = _successfulTokenUsedAt;
				_agencyService.Save(agency);
				fupDownload.Dispose();
				newPolicyDownload.Dispose();
			}
		}



		/// <summary>
		/// Runs in three stages. Stage 1 downloads the policies changed since StartDate. Stage 2
		/// fetches details for the agency's stored policies that fall in the current Fup window but
		/// were not in that download, and caches them as portal records. Stage 3 saves the
		/// downloaded policies whose stored record differs, listing the differences in
		/// ChangedPolicies.
		/// </summary>
		private async Task FupDownloadAsync(Agency agency, CancellationToken cancellationToken)
		{
			if (agency == null)
			{
				throw new ArgumentNullException("Agency must not be null");
			}

			IMvxLog _log = Mvx.IoCProvider.Resolve<IMvxLog>();
			IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
			ViewType = ShowView.ProgressView;
			var savedPoliciesCount = 0;
			ChangedPolicies = new ObservableCollection<MiniPolicyChangeRegisterRecord>();

			var birthday = DateTime.MinValue;
			if (agency.Dob != null)
			{
				birthday = (DateTime)agency.Dob;
			}
			FupDownloadNewPortal fupDownload = new FupDownloadNewPortal(_portalPolicyService, _agencyService, _miniPolicyService);
			try
			{
				//retrieve saved token
				var portalToken = string.Empty;
				if (agency.PortalTokenDate != null && agency.PortalTokenDate.Value.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now &&
					 !string.IsNullOrEmpty(agency.PortalToken))
				{
					portalToken = agency.PortalToken;
				}
				else
				{
					throw new InvalidTokenException("Unable to Login to Portal");
				}
				//fup download
				_policies.Clear();
				ChangedPolicies.Clear();
				StageStatus = "Stage 1 of 3";
				var fld = StartDate;
				var policies = await fupDownload.Download(fld, DateTime.Today, agency.AgencyCode, portalToken, cancellationToken, progress);
				// Stage 2 runs only when the agency already has stored policies.
				var existingPolicies = _miniPolicyService.AllPoliciesOfAgency(agency.AgencyCode);
				if (existingPolicies != null && existingPolicies.Count > 0)
				{
					//Get the policies where FUP not modified and not the already retrieved ones
					NewPolicyDownloadNewPortal npdnp = new NewPolicyDownloadNewPortal();
					StageStatus = "Stage 2 of 3";
					var index = 0;

					foreach (var ep in existingPolicies)
					{
						// A stored policy qualifies when its Fup is on or after StartDate and
						// before the next Fup that Helper.NextFup computes from its Doc, today and
						// its Mode.
						if (ep.Fup >= StartDate && ep.Fup < Helper.NextFup(ep.Doc, DateTime.Today,ep.Mode))
						{
							index++;
							if (policies.Where(x => x.PolicyNo == ep.PolicyNo).FirstOrDefault() == null)
							{
								// The index counts only qualifying policies but divides by all
								// stored policies. For example, the 5th qualifying policy out of
								// 40 stored gives 12.
								PercentageCompleted = index * 100 / existingPolicies.Count;
								ProgressStatus = string.Format("Downloading Policy {0}", ep.PolicyNo);
								try
								{
									var policyRecordNew = await npdnp.Download(ep.PolicyNo, portalToken, cancellationToken, progress);
									if (policyRecordNew != null)
									{
										var pp = PortalDownloadHelper.PortalDataImportPolicyRecord2PolicyPortal(policyRecordNew);
										if (pp != null)
										{
											// Marks the cached portal record as having completed
											// download stage 2 before saving it through the portal
											// policy service.
											pp.DownloadStageCompleted = 2;
											_portalPolicyService.Save(pp);
										}
									}
								}
								catch (Exception ex)
								{
									// A failed detail download is traced with the policy and
									// skipped, so stage 2 goes on with the rest.
									_log.Trace(ex.Message + "(" + ep.ToString() + ")");
									continue;
								}
							}
						}
					}
				}


				StageStatus = "Stage 3 of 3";
				var count = 0;
				var oldPolicyCount = _miniPolicyService.TotalPolicies(string.Empty);
				// Stage 3 walks the stage 1 download, not _policies. Downloaded policies with no
				// stored record are not saved here.
				foreach (var policy in policies)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						cancellationToken.ThrowIfCancellationRequested();
					}
					count++;
					PercentageCompleted = (count) * 100 / policies.Count();
					ProgressStatus = string.Format("Saving {0} of {1}", count, policies.Count());
					//save policy record
					var miniPolicy = _miniPolicyService.FindByPolicyNo(policy.PolicyNo);
					if (miniPolicy != null)
					{	
						// Only a non-empty change list causes a save. The listed changes, one per
						// line, become the register remark.
						var changes = PortalDownloadHelper.ChangeInPolicy(miniPolicy, policy);
						if (changes != null && changes.Count > 0)
						{
							await SavePolicyAsync(policy, cancellationToken);
							savedPoliciesCount++;
							var savedPolicy = _miniPolicyService.FindByPolicyNo(policy.PolicyNo);
							if (savedPolicy != null)
							{
								ChangedPolicies.Add(new MiniPolicyChangeRegisterRecord
								{
									PolicyNo = policy.PolicyNo,
									NewPolicyRecord = savedPolicy,
									Remark = string.Join("\n",changes)
								});
							}
						}
					}				
				}

				if (savedPoliciesCount > 0)
				{
					Messenger.Publish(new TextMessage(this, string.Format("Successfully Updated {0} Policies", savedPoliciesCount)));
					ViewType = ShowView.ChangesRegisterView;
				}
				else
				{
					Messenger.Publish(new TextMessage(this, string.Format("All Policies are up to date.", savedPoliciesCount)));
				}
			}
			catch (InvalidOTPException ex)
			{
				agency.PortalToken = string.Empty;
				agency.PortalTokenDate = null;
				_agencyService.Save(agency);
				Errors.Add(new ValidationError(ex.Message, "FromDate"));
				throw;
			}
			catch (InvalidTokenException ex)
			{
				agency.PortalToken = string.Empty;
				agency.PortalTokenDate = null;
				_agencyService.Save(agency);
				Errors.Add(new ValidationError(ex.Message, "FromDate"));
				throw;
			}
			catch (Exception ex)
			{
				if (fupDownload.Policies != null && fupDownload.Policies.Count > 0)
				{
					//save temporarily retrieved policies
					AddToPolicyList(fupDownload.Policies);
				}
				Errors.Add(new ValidationError(ex.Message, "FromDate"));
				throw;
			}
			finally
			{
				if (_successfulTokenUsedAt < fupDownload.SuccessfulTokenUsedAt)
				{
					_successfulTokenUsedAt = fupDownload.SuccessfulTokenUsedAt;
				}
				agency = _agencyService.FindById(agency.Id);
				agency.PortalTokenDate = _successfulTokenUsedAt;
				_agencyService.Save(agency);
				fupDownload.Dispose();
			}
		}

		/// <summary>
		/// Clears errors and the date text and reloads the agency list, which selects the first
		/// agency again.
		/// </summary>
		public override void Refresh()
		{
			Errors.Clear();
			StringStartDate = string.Empty;
			StringEndDate = string.Empty;
			Initialize();
		}

		/// <summary>
		/// Agency problems are checked first. If any are found, the agency editor opens and the
		/// date checks are skipped. For the two download modes, the start and end text must parse.
		/// A failed parse leaves the previous date in place and adds an error. The start date must
		/// not be later than the end date, and neither may be DateTime.MinValue.
		/// </summary>
		public void Validate()
		{
			Errors.Clear();
			if (_selectedAgency == null)
			{
				Errors.Add(new ValidationError("No Agency Selected", "Username"));
			}
			if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.NewPortalUserName))
			{
				Errors.Add(new ValidationError("New Portal User Id not entered", "UserName"));
			}
			if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.NewPortalPassword))
			{
				Errors.Add(new ValidationError("New Portal User Password not entered", "Password"));
			}
			if (_selectedAgency != null && _selectedAgency.Dob == DateTime.MinValue)
			{
				Errors.Add(new ValidationError("Dob not entered for Agency", "Password"));
			}
			if (Errors.Count() > 0)
			{
				NavigateToAgency();
				return;
			}
			if (_dataImportOption == PortalDataImportOption.Fup || _dataImportOption == PortalDataImportOption.Newpolicy)
			{
				if (Helper.DateParse(StringStartDate, out DateTime date))
				{
					StartDate = date;
				}
				else
				{
					Errors.Add(new ValidationError("Invalid Start Date", "StartDate"));
				}
				if (Helper.DateParse(StringEndDate, out date))
				{
					EndDate = date;
				}
				else
				{
					Errors.Add(new ValidationError("Invalid End Date", "StartDate"));
				}
				if (StartDate > EndDate)
				{
					Errors.Add(new ValidationError("From Date must be >= EndDate", "StartDate"));
				}
				if (StartDate == DateTime.MinValue || EndDate == DateTime.MinValue)
				{
					Errors.Add(new ValidationError("Start Date & End Date Must be entered", "StartDate"));
				}
			}
		}

		public void Initialize()
		{
			UpdateAgencyList();
		}

		/// <summary>
		/// Passes 0 and int.MaxValue to FindInUse and selects the first result. When the result is
		/// empty, the list is replaced with an empty one and the selection is left as it was.
		/// </summary>
		private void UpdateAgencyList()
		{
			var agncy = _agencyService.FindInUse(0, int.MaxValue);
			if (agncy.Count > 0)
			{
				Agencies = new ObservableCollection<Agency>(agncy);
				SelectedAgency = agncy[0];
			}
			else
			{
				Agencies = new ObservableCollection<Agency>();
			}
		}

		private void AddPortalUserNameToAgency()
		{
		}

		/// <summary>
		/// The callback for the Progress&lt;ProgressRecord&gt; instances passed to the downloaders.
		/// It copies each report into the bound percentage and status text.
		/// </summary>
		private void ReportProgress(ProgressRecord pr)
		{
			PercentageCompleted = pr.Percentage;
			ProgressStatus = pr.DisplayText;
		}

		/// <summary>
		/// Runs SavePolicy on a task from Task.Factory.StartNew and awaits it.
		/// </summary>
		public async Task SavePolicyAsync(PortalDataImportPolicyRecord policy, CancellationToken token)
		{
			await Task.Factory.StartNew(() => SavePolicy(policy));
		}

		/// <summary>
		/// Updates the stored policy with the same number, or creates an in-use policy.
		/// PortalDownloadHelper.UpdateMiniPolicy copies the portal fields onto it before it is
		/// saved.
		/// </summary>
		public void SavePolicy(PortalDataImportPolicyRecord p)
		{
			var mp= _miniPolicyService.FindByPolicyNo(p.PolicyNo);
			if (mp == null)
			{
				mp = new MiniPolicy
				{
					PolicyNo = p.PolicyNo,
					InUse = true
				};
			}
			PortalDownloadHelper.UpdateMiniPolicy(mp,p);
			_miniPolicyService.Save(mp);
		}

		/// <summary>
		/// The alert reports the item count minus one.
		/// </summary>
		public async Task SavePoliciesAsync(IList<PortalDataImportPolicyRecord> items, bool showMessage, CancellationToken token)
		{
			await Task.Factory.StartNew(() => SavePolicies(items));
			if(showMessage)
				await UserDialogs.Instance.AlertAsync(string.Format("Successfully Saved {0} Records", items.Count - 1));
		}

		/// <summary>
		/// Sets IsBusy for the whole batch and updates the percentage after each item, for example
		/// 2 of 4 items gives 50.
		/// </summary>
		public void SavePolicies(IList<PortalDataImportPolicyRecord> items)
		{
			IsBusy = true;
			var index = 0;
			ProgressStatus = "Saving Policy...";
			foreach (var policy in items)
			{
				index++;
				PercentageCompleted = (index) * 100 / items.Count;
				SavePolicy(policy);
			}
			IsBusy = false;
		}

		/// <summary>
		/// Sets the default date range for each mode. Fup uses five years before today through two
		/// years after today. New policy uses 1 April 1956 through today. Other modes leave the
		/// text unchanged.
		/// </summary>
		private void DownloadTypeSelected()
		{
			if (_dataImportOption == PortalDataImportOption.Fup)
			{
				StringStartDate = DateTime.Today.AddYears(-5).ToString(Constants.DATEFORMAT);
				StringEndDate = DateTime.Today.AddYears(2).ToString(Constants.DATEFORMAT);
			}
			else if (_dataImportOption == PortalDataImportOption.Newpolicy)
			{
				StringStartDate = new DateTime(1956, 4, 1).ToString(Constants.DATEFORMAT);
				StringEndDate = DateTime.Today.ToString(Constants.DATEFORMAT);
			}
		}
		public IMvxCommand DoCancel
		{
			get
			{
				// While busy or on the progress panel, this cancels the current source, returns to
				// the agency panel and clears the stored OTP. Otherwise it returns to the agency
				// panel unless the changes register is showing.
				return new MvxCommand(() =>
				{
					if (IsBusy || ProgressVisible)
					{
						_cts.Cancel(true);
						IsBusy = false;
						ViewType = ShowView.AgencyView;
						_otp = string.Empty;
						return;
					}
					if (_viewType != ShowView.ChangesRegisterView)
					{
						ViewType = ShowView.AgencyView;
					}
				});
			}
		}

		/// <summary>
		/// Reports whether a portal record lacks any required field: policy number, holder name,
		/// Doc, plan number, a non-zero Ppt, Mode or premium. A Fup is also required unless Mode is
		/// Single.
		/// </summary>
		bool InComplete(PortalDataImportPolicyRecord miniPolicy)
		{
			return string.IsNullOrEmpty(miniPolicy.PolicyNo) || string.IsNullOrEmpty(miniPolicy.HolderName) ||
					miniPolicy.Doc == DateTime.MinValue || string.IsNullOrEmpty(miniPolicy.PlanNo) || miniPolicy.Ppt == 0 || miniPolicy.Mode == 0 || miniPolicy.Premium == 0 ||
					(miniPolicy.Mode != Mode.Single && miniPolicy.Fup == DateTime.MinValue);
		}





		/// <summary>
		/// Parses the file lines on a background task with a new cancellation source. The count in
		/// the success message excludes the first line, which the parser skips, and the view then
		/// closes.
		/// </summary>
		public async Task TalsaRo2MiniPolicyAsync(IList<string> items)
		{
			_cts = new CancellationTokenSource();
			await Task.Factory.StartNew(() => TalsaRo2MiniPolicy(items, _cts.Token));
			Messenger.Publish(new TextMessage(this, string.Format("Successfully Imported {0} Policies", items.Count - 1)));
			_navigationService.Close(this);
		}

		/// <summary>
		/// Each line after the first is split on tabs. Lines with fewer than 15 fields are ignored.
		/// Columns 0 to 14 hold policy number, name, Dob, family name, Doc, plan number, Term, Ppt,
		/// mode code, Sa, premium, agency, branch, Fup and status code. An empty or unparsable
		/// field, and a zero or non-positive number, leaves the stored value unchanged.
		/// </summary>
		private void TalsaRo2MiniPolicy(IList<string> lst, CancellationToken token)
		{
			ViewType = ShowView.ProgressView;
			var index = 0;
			ProgressStatus = "Saving Policy...";
			foreach (var line in lst)
			{
				// Cancellation returns at once and skips the final switch back to the agency
				// panel.
				if (token.IsCancellationRequested)
				{
					return;
				}
				index++;
				PercentageCompleted = (index) * 100 / lst.Count;
				if (index > 1)
				{
					var wordList = line.Split('\t').ToList();
					if (wordList.Count >= 15)
					{
						var mp = _miniPolicyService.FindByPolicyNo(wordList[0]);
						if (mp == null)
						{
							mp = new MiniPolicy();
							mp.PolicyNo = wordList[0];
						}
						if (!string.IsNullOrEmpty(wordList[1]))
						{
							mp.Name = wordList[1];
						}
						if (!string.IsNullOrEmpty(wordList[2]))
						{
							if (Helper.DateParse(wordList[2], out DateTime bday))
							{
								mp.Dob = bday;
							}
						}
						if (!string.IsNullOrEmpty(wordList[3]))
						{
							mp.FamilyName = wordList[3];
						}
						if (!string.IsNullOrEmpty(wordList[4]))
						{
							if (Helper.DateParse(wordList[4], out DateTime doc))
							{
								if (doc > DateTime.MinValue)
									mp.Doc = doc;
							}
						}
						if (!string.IsNullOrEmpty(wordList[5]))
						{
							mp.PlanNo = wordList[5].Trim();
						}
						if (!string.IsNullOrEmpty(wordList[6]))
						{
							if (int.TryParse(wordList[6],out int term))
							{
								if(term!=0)
									mp.Term = term;
							}
						}
						if (!string.IsNullOrEmpty(wordList[7]))
						{
							if (int.TryParse(wordList[7], out int ppt))
							{
								if (ppt != 0)
									mp.Ppt = ppt;
							}
						}
						if (!string.IsNullOrEmpty(wordList[8]))
						{
							var modeCode = wordList[8].Trim();
							if (modeCode == "Y")
							{
								mp.Mode = Mode.Yly;
							}
							else if (modeCode == "H")
							{
								mp.Mode = Mode.Hly;
							}
							else if (modeCode == "Q")
							{
								mp.Mode = Mode.Qly;
							}
							else if (modeCode == "E")
							{
								mp.Mode = Mode.MlyECS;
							}
							else if (modeCode == "M")
							{
								mp.Mode = Mode.Mly;
							}
							else if (modeCode == "S")
							{
								// Mode S also sets Fup with Helper.NextFup from Doc, which column
								// 4 has already set on this line. A Fup in column 13 later
								// overrides it.
								mp.Mode = Mode.SSS;
								mp.Fup = Helper.NextFup(mp.Doc, mp.Doc,mp.Mode);
							}
							else if (modeCode == "P")
							{
								mp.Mode = Mode.Single;
							}
						}
						if (!string.IsNullOrEmpty(wordList[9]))
						{
							if (long.TryParse(wordList[9], out long sa))
							{
								if (sa > 0)
									mp.Sa = sa;
							}
						}
						if (!string.IsNullOrEmpty(wordList[10]))
						{
							if (decimal.TryParse(wordList[10], out decimal premium))
							{
								if (premium > 0)
									mp.Premium = premium;
							}
						}
						if (!string.IsNullOrEmpty(wordList[11]))
						{
							mp.Agency = wordList[11].Trim();
							// An agency value matching OTHERS, ignoring case and surrounding
							// spaces, marks the policy as a service policy.
							if (wordList[11].Trim().ToUpper() == OTHER_AGENCY_NAME)
							{
								mp.IsService = true;
							}
						}
						if (!string.IsNullOrEmpty(wordList[12]))
						{
							mp.Branch = wordList[12].Trim();
						}
						if (!string.IsNullOrEmpty(wordList[13]))
						{
							if (Helper.DateParse(wordList[13], out DateTime forward))
							{
								if (forward > DateTime.MinValue)
								{
									mp.Fup = forward;									
								}
							}
						}
						// InUse is set true before the status is read, so status codes M, S and C
						// can turn it off again.
						mp.InUse = true;
						if (!String.IsNullOrEmpty(wordList[14]))
						{
							var PolicyStatus = wordList[14].Trim();
							if (PolicyStatus == "I")
							{
								mp.PolicyStatus = Core.PolicyStatus.Inforce;
							}
							else if (PolicyStatus == "L")
							{
								mp.PolicyStatus = Core.PolicyStatus.Lapsed;
							}
							else if (PolicyStatus == "E")
							{
								mp.PolicyStatus = Core.PolicyStatus.ExtendedClaimConcession;
							}
							else if (PolicyStatus == "R")
							{
								mp.PolicyStatus = Core.PolicyStatus.Paidup;
							}
							else if (PolicyStatus == "F")
							{
								mp.PolicyStatus = Core.PolicyStatus.FullyPaidup;
							}
							else if (PolicyStatus == "M")
							{
								mp.PolicyStatus = Core.PolicyStatus.Matured;
								mp.InUse = false;
							}
							else if (PolicyStatus == "S")
							{
								mp.PolicyStatus = Core.PolicyStatus.Surrendered;
								mp.InUse = false;
							}
							else if (PolicyStatus == "C")
							{
								mp.PolicyStatus = Core.PolicyStatus.Claimed;
								mp.InUse = false;
							}
						}
						// With no Fup, a FullyPaidup or Matured policy gets Doc plus Ppt years.
						// For example, a Doc of 15 March 2000 with Ppt 20 gives 15 March 2020.
						if (mp.Fup == DateTime.MinValue && mp.Ppt > 0)
						{
							if (mp.PolicyStatus == Core.PolicyStatus.FullyPaidup || mp.PolicyStatus == Core.PolicyStatus.Matured)
							{
								mp.Fup = mp.Doc.AddYears(mp.Ppt);
							}
						}
						_miniPolicyService.Save(mp);
					}
				}
			}
			ViewType = ShowView.AgencyView;
		}

		public PortalDataImportOption DownloadType
		{
			get
			{
				return _dataImportOption;
			}
		}

		/// <summary>
		/// Only saves published by AgencyViewModel reload the agency list, and the reload selects
		/// the first agency again.
		/// </summary>
		void PortalUserPasswordSavedMessageReceived(TransactionSavedMessage msg)
		{
			if (msg.Sender is AgencyViewModel)
			{
				UpdateAgencyList();
			}
		}

		/// <summary>
		/// Writes the backing fields instead of the properties, because the property setters call
		/// this method and would recurse. ProgressView, BrowserView and ChangesRegisterView each
		/// set their own panel. In AgencyView, the TalsaRoFile mode shows the file panel and every
		/// other mode shows the policy panel. All five notifications are raised afterwards.
		/// </summary>
		private void EnableDisableViews()
		{
			//if any other view is active, make other views false, so that Active view appears to be visible
			if (_viewType == ShowView.ProgressView)
			{
				_progressVisible = true;
				_policyDownloadVisible = false;
				_fileDownloadVisible = false;
				_browserVisible = false;
				_changesRegiseterVisible = false;
			}
			else if (_viewType == ShowView.BrowserView)
			{
				_progressVisible = false;
				_fileDownloadVisible = false;
				_policyDownloadVisible = false;
				_browserVisible = true;
			} else if(_viewType == ShowView.ChangesRegisterView)
			{
				_progressVisible = false;
				_fileDownloadVisible = false;
				_policyDownloadVisible = false;
				_browserVisible = false;
				_changesRegiseterVisible = true;
			}
			else
			{
				if (_dataImportOption == PortalDataImportOption.TalsaRoFile)
				{
					_progressVisible = false;
					_fileDownloadVisible = true;
					_policyDownloadVisible = false;
					_browserVisible = false;
					_changesRegiseterVisible = false;
				}
				else
				{
					_progressVisible = false;
					_fileDownloadVisible = false;
					_policyDownloadVisible = true;
					_browserVisible = false;
					_changesRegiseterVisible = false;
				}
				
			}
			RaisePropertyChanged(() => FileDownloadVisible);
			RaisePropertyChanged(() => PolicyDownloadVisible);
			RaisePropertyChanged(() => BrowserVisible);
			RaisePropertyChanged(() => ProgressVisible);
			RaisePropertyChanged(() => ChangesRegiseterVisible);
		}

		void ShowRegisterView(string html)
		{
			ViewType = ShowView.ChangesRegisterView;
		}

		/// <summary>
		/// Appends only policies whose trimmed number is not already in _policies. Existing entries
		/// are compared untrimmed, so "123" blocks " 123", but " 123" does not block "123".
		/// </summary>
		void AddToPolicyList(IList<PortalDataImportPolicyRecord> policies)
		{
			foreach (var p in policies)
			{
				if (_policies.Where(x => x.PolicyNo == p.PolicyNo.Trim()).FirstOrDefault() == null)
					_policies.Add(p);
			}
		}

		/// <summary>
		/// The subscription token is disposed only when the view is finishing, so a view that is
		/// only being recreated keeps receiving agency-saved messages.
		/// </summary>
		public override void ViewDestroy(bool viewFinishing = true)
		{
			if (viewFinishing)
			{
				_mvxMessageTokenPortalUserPasswordSaved.Dispose();
			}
			base.ViewDestroy(viewFinishing);
		}

		/// <summary>
		/// Applies the same token test as the download command to the selected agency. It returns
		/// true when the agency record is missing, the token is empty or the token has passed its
		/// validity window.
		/// </summary>
		public bool IsLoginRequired(string loginId)
		{
			var agency = _agencyService.FindById(_selectedAgency.Id);
			if (agency != null && !string.IsNullOrEmpty(agency.PortalToken) &&
					(agency.PortalTokenDate != null && agency.PortalTokenDate.Value.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now))
				return false;
			return true;
		}
	}
}
