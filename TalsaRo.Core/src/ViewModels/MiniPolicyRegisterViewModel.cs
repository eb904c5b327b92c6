/*
 * Drives a paged, filtered register of stored policies. WhereSql and OrderBySql turn the filter
 * inputs into a SQL where clause and an order-by. ExecuteLoadMoreCommand fetches pages from
 * IMiniPolicyService, then drops rows by status and incomplete flag in memory until a page's worth
 * is shown. SearchValue, ShowIncomplete, saves and incoming messages call FilterList, which resets
 * paging and reloads Items. Commands act on rows marked Selected: delete them, assign them to a
 * family through a message round trip, or download their details from a portal with progress and
 * cancellation. Export lines and OCR merges work on stored policies directly, and ViewDestroy
 * releases the constructor's Messenger subscriptions.
 */
using Acr.UserDialogs;
using AngleSharp;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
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
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Holds the register list state together with a child MiniPolicyViewModel used as the detail
    /// screen. Publishing ShowDetailMessage asks the view to switch to that detail.
    /// </summary>
    public class MiniPolicyRegisterViewModel : BasePersistableDataEntryViewModel
    {
        #region Private members
        /// <summary>
        /// Keys for tagging validation errors, compared by their ToString name. All is used only by
        /// RemoveErrors, to clear every error at once.
        /// </summary>
        private enum Fields
        {
            FromDate,
            ToDate,
            All
        }
        /// <summary>
        /// Next page number passed to FindAllStartingWith. It advances only when a full page comes
        /// back, and FilterList and LoadAll reset it to zero.
        /// </summary>
        private int _pageIndex;
        private DateTime _fromDate;
        private DateTime _toDate;
        /// <summary>
        /// Tokens kept from the three Messenger subscriptions so that ViewDestroy can release them.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenSaved, _mvxMessageTokenSelected, _mvxMessageTokenItemOptionMenu;
        /// <summary>
        /// Serves both as the row count requested per query and as the number of matching rows one
        /// load tries to collect. UpdateSelectedPolicyStatus sets it to 10 or int.MaxValue, and a
        /// larger size passed to ExecuteLoadMoreCommand replaces it.
        /// </summary>
        private int _pageSize = 10;
        private PolicyDetail _policyDetail;
        private ISettingService _settingService;
        /// <summary>
        /// Set when FamilySearchCommand opens the family register and cleared once
        /// SelectedMessageReceived applies the chosen family. While it is false, SelectedMessages
        /// are ignored.
        /// </summary>
        bool _FamilySearch;
        bool _compulsoryUseMerchantId = false;

        private IAgencyService _agencyService;

        //Progress bar variables
        CancellationTokenSource _cts;
        /// <summary>
        /// Because _progress is a Progress&lt;T&gt;, reports from the download run UpdateProgress
        /// on the synchronization context captured when it was created in the constructor. _cts is
        /// replaced in PolicyDownloadNormalAsync once it has been cancelled, because a cancelled
        /// source cannot be reset.
        /// </summary>
        IProgress<ProgressRecord> _progress;
        /// <summary>
        /// One ProgressRecord instance is reused and mutated for every per-policy report in the
        /// download loop.
        /// </summary>
        ProgressRecord _progressRecord = new ProgressRecord();
        private string _downloadStatus = string.Empty;

        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// The statuses a row must have to be shown or bulk-deleted. It is rebuilt from the seven
        /// toggle fields by UpdateSelectedPolicyStatus.
        /// </summary>
        private List<PolicyStatus> _selectedPolicyStatus;

        private readonly IMiniPolicyService _service;
        private PolicyDetailViewModel _policyDetailViewModel;
        private MiniPolicyViewModel _miniPolicyViewModel;
        private bool _showIncomplete;
        /// <summary>
        /// Count from the last load, shown in the delete-all dialog. It is either the SQL total for
        /// the current filter or, when loading everything, the number of rows actually shown.
        /// </summary>
        private int _totalPolicies;
        private int _progressPercentage;

        private GeneralSetting _generalSetting;

        private string _focussedName;
        private PortalUserPasswordViewModel _portalUserPasswordViewModel;
        private MvxCommand<int> _loadMoreCommand;
        /// <summary>
        /// Becomes false once a query returns fewer rows than requested. LoadMoreCommand does
        /// nothing while it is false, and FilterList sets it back to true.
        /// </summary>
        private bool _canLoadMore = true;
        private bool _isBusy;
        private FieldRecord _sortColumn;
        private string _searchValue;
        private string _fromDateString;
        private string _toDateString;
        private IMvxCommand _addCommand;
        private IMvxCommand _downloadPolicyCommand;
        /// <summary>
        /// Each entry pairs an ORDER BY fragment, passed to the service as it stands, with a
        /// display caption. SortType depends on the position of each entry in this list, so
        /// reordering it changes the SortOrder reported.
        /// </summary>
        private ObservableCollection<FieldRecord> _sortColumns = new ObservableCollection<FieldRecord>
        {
            new FieldRecord("MiniPolicy.Doc Desc, MiniPolicy.PolicyNo Desc",  "DOC (Descending)"),
            new FieldRecord("MiniPolicy.Doc, MiniPolicy.PolicyNo",  "DOC (Ascending)"),
            new FieldRecord("MiniPolicy.ModifiedOn Desc, MiniPolicy.PolicyNo Desc", "Modified Date"),
            new FieldRecord("MiniPolicy.Name, MiniPolicy.PolicyNo Desc","Name"),
            new FieldRecord("MiniPolicy.PolicyNo", "Policy No")
        };
        /// <summary>
        /// Coarse sort groupings reported by SortType for the selected sort entry.
        /// </summary>
        public enum SortOrder
        {
            DOC,
            PolicyNo,
            Name
        }
        #region Commands

        /// <summary>
        /// Rebuilt by InitializeAgency with an "All" entry first. WhereSql treats the caption "All"
        /// as no agency condition.
        /// </summary>
        private ObservableCollection<StringRecord> _agencies = new ObservableCollection<StringRecord>();
        private StringRecord _selectedAgency = new StringRecord("All");
        /// <summary>
        /// Mode choices for the filter. Choosing Mode.All makes WhereSql add no mode condition.
        /// </summary>
        private ObservableCollection<ModeRecord> _modes = new ObservableCollection<ModeRecord>
        {
            new ModeRecord{Id = Mode.All, ModeString = Mode.All.ToString()},
            new ModeRecord{Id = Mode.Yly, ModeString = Mode.Yly.ToString()},
            new ModeRecord{Id = Mode.Hly, ModeString = Mode.Hly.ToString()},
            new ModeRecord{Id = Mode.Qly, ModeString = Mode.Qly.ToString()},
            new ModeRecord{Id = Mode.SSS, ModeString = Mode.SSS.ToString()},
            new ModeRecord{Id = Mode.MlyECS, ModeString = Mode.MlyECS.ToString()},
            new ModeRecord{Id = Mode.Mly, ModeString = Mode.Mly.ToString()},
           new ModeRecord{Id = Mode.Single, ModeString = Mode.Single.ToString()},

        };
        /// <summary>
        /// Starts as its own Mode.All record rather than one of the _modes instances, so a bound
        /// picker may not show it as selected by reference.
        /// </summary>
        private ModeRecord _selectedMode = new ModeRecord { Id = Mode.All, ModeString = Mode.All.ToString() };

        /// <summary>
        /// Every status toggle starts on, so the first UpdateSelectedPolicyStatus call builds the
        /// full list and leaves paged loading at 10 rows.
        /// </summary>
        private bool _inforce = true;
        private bool _lapsed = true;
        private bool _paidup = true;
        private bool _fullyPaid = true;
        private bool _matured = true;
        private bool _deathClaim = true;
        private bool _surrendered = true;

        /// <summary>
        /// Initialised from the general settings' PDF directory in the constructor.
        /// </summary>
        private string _destinationDirectory = string.Empty;

        #endregion Commands

        #endregion

        #region Constructor
        /// <summary>
        /// Builds the child view models on the shared navigation service and reads the unfiltered
        /// total. It then subscribes to three message types and loads general settings, and
        /// Initialize fills the agency list and status list, which also fixes _pageSize. Items
        /// stays empty until something calls FilterList, LoadAll or LoadMoreCommand.
        /// </summary>
        public MiniPolicyRegisterViewModel(IMiniPolicyService service, IPlanFactory planFactory, IRiderService riderService, IProspectiveClientService prospectiveClientService, ISettingService settingService, IAgencyService agencyService, IMvxNavigationService navigationService, IGeneralSettingService generalSettingService)
        {
            _navigationService = navigationService;
            _policyDetailViewModel = new PolicyDetailViewModel(planFactory, DataEntryType.MedicalCalculator, riderService, prospectiveClientService,  _navigationService, generalSettingService);
            _service = service;
            MiniPolicyViewModel = new MiniPolicyViewModel(service, agencyService,_navigationService);
            _settingService = settingService;
            // An empty where string asks the service for the total with no filter applied.
            _totalPolicies = _service.TotalPolicies(string.Empty);
            _portalUserPasswordViewModel = new PortalUserPasswordViewModel(agencyService);

            _agencyService = agencyService;

            // An option-menu message opens the bottom sheet for the record it carries, and a saved
            // transaction reloads the list.
            _mvxMessageTokenSaved = Messenger.Subscribe<TransactionSavedMessage>(msg => SavedMessageReceived(msg));
           _mvxMessageTokenSelected = Messenger.Subscribe<SelectedMessage>(msg => SelectedMessageReceived(msg));
           _mvxMessageTokenItemOptionMenu = Messenger.Subscribe<MiniPolicyRegisterOptionMessage>(msg => DoShowBottomSheetCommand.Execute(msg.MiniPolicyRecord));
            _cts = new CancellationTokenSource();
            _progress = new Progress<ProgressRecord>(UpdateProgress);
            _selectedPolicyStatus = new List<PolicyStatus>();
            // DestinationDirectory below reads PdfDirectory from this settings object straight
            // away.
            _generalSetting = generalSettingService.FindById();
            DestinationDirectory = _generalSetting.PdfDirectory;

            Initialize();
        }

        #endregion

        #region Properties

        public string FocussedName { get => _focussedName; set { _focussedName = value; RaisePropertyChanged(() => FocussedName); } }
        /// <summary>
        /// Every change reloads the list from page zero through FilterList, because WhereSql reads
        /// SearchValue. The field is set first so that the reload sees the new text.
        /// </summary>
        public string SearchValue
        {
            get => _searchValue;
            set
            {
                _searchValue = value;
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }

        private ObservableCollection<MiniPolicyRecord> _items;

        public ObservableCollection<MiniPolicyRecord> Items
        {
            // Created on first read so bindings never see null. Members that read _items directly
            // do not get this fallback.
            get => _items ??= new ObservableCollection<MiniPolicyRecord>();

            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public PolicyDetailViewModel PolicyDetailViewModel
        {
            get
            {
                return _policyDetailViewModel;
            }
            set
            {
                _policyDetailViewModel = value;
                RaisePropertyChanged(() => PolicyDetailViewModel);
            }
        }

        public MiniPolicyViewModel MiniPolicyViewModel
        {
            get => _miniPolicyViewModel;
            set
            {
                _miniPolicyViewModel = value;
                RaisePropertyChanged(() => MiniPolicyViewModel);
            }
        }

        /// <summary>
        /// Switches the total between incomplete and all policies, and keeps only Incomplete rows
        /// when set. The field is assigned before FilterList so the reload uses the new value.
        /// </summary>
        public bool ShowIncomplete
        {
            get => _showIncomplete;
            set
            {
                _showIncomplete = value;
                FilterList();
                RaisePropertyChanged(() => ShowIncomplete);
            }

        }

        public int TotalPolicies { get => _totalPolicies; set { _totalPolicies = value; RaisePropertyChanged(() => TotalPolicies); } }

        public string DownloadStatus
        {
            get { return _downloadStatus; }
            set { _downloadStatus = value; RaisePropertyChanged(() => DownloadStatus); }
        }

        /// <summary>
        /// Bound to the download progress bar and fed by UpdateProgress. Values come from integer
        /// percentages from 0 to 100.
        /// </summary>
        public int ProgressPercentage
        {
            get { return _progressPercentage; }
            set { _progressPercentage = value; RaisePropertyChanged(() => ProgressPercentage); }
        }
        public PortalUserPasswordViewModel PortalUserPasswordViewModel
        {
            get => _portalUserPasswordViewModel;
        }
        #endregion
        #region Commands

        /// <summary>
        /// A new command is created on each read. Exceptions raised while starting navigation to
        /// the bottom sheet are published as a TextMessage instead of being thrown.
        /// </summary>
        public ICommand DoShowBottomSheetCommand
        {
            get
            {
                return new MvxCommand<MiniPolicyRecord>((item) => {
                    try
                    {
                        _navigationService.Navigate<MiniPolicyBottomSheetViewModel, MiniPolicy>(item.MiniPolicy);
                    }
                    catch (Exception ex)
                    {
                        Messenger.Publish(new TextMessage(this, ex.Message));
                    }
                });

            }
        }

        /// <summary>
        /// Loads the tapped record's policy into the shared MiniPolicyViewModel before the message
        /// asks the view to show the detail screen, so the detail opens already filled.
        /// </summary>
        public ICommand DoItemSelectCommand
        {
            get
            {
                return new MvxCommand<MiniPolicyRecord>((item) => {

                    _miniPolicyViewModel.UpdateViewModel(item.MiniPolicy);
                   
                    Messenger.Publish(new ShowDetailMessage(this));
                });

            }
        }

        /// <summary>
        /// Has an effect only while a download is running. IsBusy is cleared here at once, and the
        /// download's finally block clears it again when the run unwinds.
        /// </summary>
        public ICommand DoCancel
        {
            get
            {
                return new MvxCommand(() => {
                    if (IsBusy)
                    {
                        IsBusy = false;
                        _cts.Cancel();
                    }
                });
            }
        }

        /// <summary>
        /// The int parameter is the page size asked for by the view. Calls are ignored once the
        /// last page has been reached.
        /// </summary>
        public IMvxCommand LoadMoreCommand
        {
            get => _loadMoreCommand ??= new MvxCommand<int>((param) => { if (_canLoadMore) ExecuteLoadMoreCommand(param); });
        }

        /// <summary>
        /// Recounts the total for the current filter, then fetches pages in order and appends rows
        /// whose status is selected and, with ShowIncomplete, that are incomplete. It loops until
        /// at least _pageSize matching rows were added in this call or a short page ends the data.
        /// Because status filtering happens after the query, one call may fetch several pages.
        /// Example: with size 10 and 4 matches per fetched page, pages 0, 1 and 2 are fetched, 12
        /// rows are added and _pageIndex ends at 3.
        /// </summary>
        private void ExecuteLoadMoreCommand(int pageSize)
        {
            if (ShowIncomplete)
            {
                // Both totals count by the SQL filter only, so they can include rows that the
                // status toggles later hide.
                TotalPolicies = _service.TotalIncompletePolicies(WhereSql());
            }
            else
            {
                TotalPolicies = _service.TotalPolicies(WhereSql());
            }
            // A larger requested size replaces _pageSize and restarts from page zero with an empty
            // list. A smaller or equal request keeps _pageSize and continues from the current
            // _pageIndex.
            if (_pageSize < pageSize)
            {
                _pageSize = pageSize;
                Items.Clear();
                _pageIndex = 0;
            }
            bool isLoop = true;
            int itemCounter = 0;
            while (isLoop)
            {
                var policies = _service.FindAllStartingWith(WhereSql(), OrderBySql(), _pageIndex, _pageSize).ToList();

                // A page shorter than _pageSize marks the end of the data. Only a full page
                // advances _pageIndex, so the next pass or call asks for the following page.
                if (policies.Count < _pageSize)
                {
                    _canLoadMore = false;
                }
                else
                {
                    _pageIndex++;
                }

                foreach (var item in policies)
                {
                    var invoiceItemViewModel = new MiniPolicyRecord { MiniPolicy = item };
                    // MiniPolicyRecord derives PolicyStatus from the wrapped policy. An IndexOf
                    // result above -1 means that status is among the toggled-on ones.
                    if (_selectedPolicyStatus.IndexOf(invoiceItemViewModel.PolicyStatus) > -1)
                    {
                        if (ShowIncomplete)
                        {
                            if (item.Incomplete)
                            {
                                Items.Add(invoiceItemViewModel);
                                itemCounter++;
                            }
                        }
                        else
                        {
                            Items.Add(invoiceItemViewModel);
                            itemCounter++;
                        }
                    }
                }

                // itemCounter counts only rows added in this call, not rows already in Items from
                // earlier calls.
                if (itemCounter >= _pageSize || !_canLoadMore)
                {
                    isLoop = false;
                }
            }
            // int.MaxValue is the load-everything case, either LoadAll or fewer than nine selected
            // statuses. Here the count of rows actually shown replaces the SQL total, which
            // ignored the status and incomplete filtering.
            if (_pageSize == int.MaxValue)
            {
                TotalPolicies = itemCounter;
            }
        }

        /// <summary>
        /// ExecuteLoadMoreCommand, FilterList and LoadAll write _canLoadMore directly, so their
        /// updates raise no change notification for this property.
        /// </summary>
        public bool CanLoadMore
        {
            get => _canLoadMore;
            set
            {
                _canLoadMore = value;
                RaisePropertyChanged(() => CanLoadMore);
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public ObservableCollection<FieldRecord> SortColumns
        {
            get => _sortColumns;
            set
            {
                value = _sortColumns;
                RaisePropertyChanged(() => SortColumns);
            }
        }

        /// <summary>
        /// Changing the sort does not reload the list. The next FilterList or page load picks it up
        /// through OrderBySql.
        /// </summary>
        public FieldRecord SortColumn
        {
            get => _sortColumn;
            set
            {
                _sortColumn = value;
                RaisePropertyChanged(() => SortColumn);
            }
        }

        /// <summary>
        /// Maps the selected sort to a SortOrder by its position in _sortColumns. Positions 0 and 1
        /// give DOC, 2 gives PolicyNo, 3 gives Name, and 4 or an entry not in the list (index -1)
        /// gives PolicyNo. With no selection the result is DOC.
        /// </summary>
        public SortOrder SortType
        {
            get
            {
                if (_sortColumn == null)
                {
                    return SortOrder.DOC;
                }
                int index = _sortColumns.IndexOf(_sortColumn);
                if (index == 0 || index == 1)
                {
                    return SortOrder.DOC;
                }
                else if (index == 2)
                {
                    return SortOrder.PolicyNo;
                }
                else if (index == 3)
                {
                    return SortOrder.Name;
                }

                return SortOrder.PolicyNo;
            }
        }

        /// <summary>
        /// Setting SelectedAgency or SelectedMode does not reload the list. The new value takes
        /// effect in WhereSql on the next load.
        /// </summary>
        public ObservableCollection<StringRecord> Agencies { get => _agencies; set { _agencies = value; RaisePropertyChanged(() => Agencies); } }
        public StringRecord SelectedAgency { get => _selectedAgency; set { _selectedAgency = value; RaisePropertyChanged(() => SelectedAgency); } }

        public ObservableCollection<ModeRecord> Modes { get => _modes; set { _modes = value; RaisePropertyChanged(() => Modes); } }
        public ModeRecord SelectedMode { get => _selectedMode; set { _selectedMode = value; RaisePropertyChanged(() => SelectedMode); } }

        /// <summary>
        /// Each date text is parsed as it is set. A valid text replaces the date used by WhereSql,
        /// while empty or invalid text leaves the last parsed date in place. Neither setter reloads
        /// the list.
        /// </summary>
        public string FromDateString { get => _fromDateString; set { _fromDateString = value; ValidateEnteredValues(Fields.FromDate); RaisePropertyChanged(() => FromDateString); } }
        public string ToDateString { get => _toDateString; set { _toDateString = value; ValidateEnteredValues(Fields.ToDate); RaisePropertyChanged(() => ToDateString); } }

        /// <summary>
        /// Each toggle rebuilds the status list, which can also switch _pageSize between 10 and
        /// int.MaxValue. The list itself is not reloaded here.
        /// </summary>
        public bool Inforce { get => _inforce; set { _inforce = value; UpdateSelectedPolicyStatus(); RaisePropertyChanged(() => Inforce); } }

        public bool Lapsed { get => _lapsed; set { _lapsed = value; UpdateSelectedPolicyStatus(); RaisePropertyChanged(() => Lapsed); } }

        public bool Paidup { get => _paidup; set { _paidup = value; UpdateSelectedPolicyStatus(); RaisePropertyChanged(() => Paidup); } }

        public bool FullyPaid { get => _fullyPaid; set { _fullyPaid = value; UpdateSelectedPolicyStatus(); RaisePropertyChanged(() => FullyPaid); } }

        public bool Matured { get => _matured; set { _matured = value; UpdateSelectedPolicyStatus(); RaisePropertyChanged(() => Matured); } }

        public bool DeathClaim { get => _deathClaim; set { _deathClaim = value; UpdateSelectedPolicyStatus(); RaisePropertyChanged(() => DeathClaim); } }

        public bool Surrendered { get => _surrendered; set { _surrendered = value; UpdateSelectedPolicyStatus(); RaisePropertyChanged(() => Surrendered); } }

        public string DestinationDirectory
        {
            get => _destinationDirectory;
            set
            {
                _destinationDirectory = value;
                RaisePropertyChanged(() => DestinationDirectory);
            }
        }

        /// <summary>
        /// Clears the shared MiniPolicyViewModel for a new entry, then asks the view to show the
        /// detail screen.
        /// </summary>
        public IMvxCommand AddCommand
        {
            get => _addCommand ??= new MvxCommand(() => ExecuteAddCommand());
        }

        private void ExecuteAddCommand()
        {
            _miniPolicyViewModel.Refresh();

            Messenger.Publish(new ShowDetailMessage(this));
        }

        /// <summary>
        /// The lambda discards the Task from ExecuteDownloadPolicy, so executing the command
        /// returns as soon as that method reaches its first await.
        /// </summary>
        public IMvxCommand DownloadPolicyCommand
        {
            get
            {
                return _downloadPolicyCommand ??= new MvxCommand(() => ExecuteDownloadPolicy());

            }
        }

        /// <summary>
        /// Collects selected policy numbers for a portal download. The first selected row's agency
        /// decides the credentials: if a stored agency matches, its user name and password are
        /// taken, and from then on only selected rows whose Agency equals that user name are kept.
        /// The download runs only when a stored agency was found and both credentials are
        /// non-empty, and the list is reloaded afterwards. Example: selected agencies A, A, B with
        /// stored user name A keeps the first two.
        /// </summary>
        private async Task ExecuteDownloadPolicy()
        {
            IList<string> policies = new List<string>();
            bool pluginStatus = false;
            bool apiStatus = false;
            string agencyCode = string.Empty;
            string password = string.Empty;

            int selectedItemCounter = 0;
            foreach (var item in Items)
            {
                if (item.Selected == true)
                {
                    selectedItemCounter += 1;
                    if (selectedItemCounter == 1)
                    {
                        // Only the first selected row looks up the agency. Later rows never change
                        // the credentials or the two status flags.
                        var agency = _agencyService.FindByAgencyCode(item.MiniPolicy.Agency);
                        if (agency == null)
                        {
                            pluginStatus = true;
                        }
                        else
                        {
                            if (string.IsNullOrWhiteSpace(agencyCode))
                            {
                                agencyCode = agency.UserName;
                                password = agency.Password;
                            }
                            apiStatus = true;
                        }
                    }
                    // With no credentials found, every selected row is collected, but because
                    // apiStatus stays false no download is started for them.
                    if (!string.IsNullOrEmpty(agencyCode))
                    {
                        if (item.MiniPolicy.Agency == agencyCode)
                        {
                            policies.Add(item.MiniPolicy.PolicyNo);
                        }
                    }
                    else
                    {
                        policies.Add(item.MiniPolicy.PolicyNo);
                    }

                }
            }

            if (apiStatus)
            {
                // Returns before any download, with an alert, when the stored agency lacks a user
                // name or a password.
                if (string.IsNullOrEmpty(agencyCode) || string.IsNullOrEmpty(password))
                {

                    UserDialogs.Instance.AlertAsync("Portal User Name password required to download Policy");
                    return;
                }
            }

            if (policies.Count <= 0)
            {
                UserDialogs.Instance.Alert("Please Select atleast one policy to update");
            }
            else
            {
                if (apiStatus)
                {
                    await PolicyDownloadNormalAsync(policies, agencyCode, password);
                    FilterList();
                }
            }
        }

        /// <summary>
        /// Resets paging, re-enables loading and reloads from page zero with the current _pageSize.
        /// It is used to reapply filters after saves, deletes, downloads and family changes.
        /// </summary>
        public void FilterList()
        {
            Items.Clear();
            _pageIndex = 0;
            _canLoadMore = true;
            ExecuteLoadMoreCommand(_pageSize);
        }

        /// <summary>
        /// Loads every matching row in one call. Because _canLoadMore is set false first, the loop
        /// stops after one query and later LoadMoreCommand calls do nothing. int.MaxValue also
        /// replaces _pageSize, so later FilterList calls keep loading everything until
        /// UpdateSelectedPolicyStatus sets it again.
        /// </summary>
        public void LoadAll()
        {
            Items.Clear();
            _pageIndex = 0;
            _canLoadMore = false;
            ExecuteLoadMoreCommand(int.MaxValue);
        }

        /// <summary>
        /// Shows an alert when more than one row is selected.
        /// </summary>
        public IMvxCommand ReportCommand
        {
            get
            {
                return new MvxCommand(() => {
                    if (_items.Where(x => x.Selected == true).Select(x => x.MiniPolicy.Id).ToList().Count > 1)
                    {
                        UserDialogs.Instance.Alert("Please select only one Presentation");
                    }
                });
            }
        }

        public IMvxCommand DeleteCommand
        {
            get
            {
                return new MvxCommand(() => {
                    Delete();
                });
            }
        }

        /// <summary>
        /// Asks for confirmation showing the count of selected rows. On Yes it deletes those
        /// policies through the service, reports the count and reloads. The policies are captured
        /// before the dialog opens, so later selection changes do not alter what is deleted.
        /// </summary>
        private void Delete()
        {
            var policies = _items.Where(x => x.Selected == true).Select(x => x.MiniPolicy).ToList();
            if (policies != null)
            {
                ConfirmConfig confirmConfig = new ConfirmConfig
                {
                    Message = string.Format("Delete {0} Records(s)", policies.Count),
                    OkText = "Yes",
                    CancelText = "No",
                    Title = "Confirm",
                    OnAction = x => {
                        if (x == true)
                        {
                            _service.Delete(policies);
                            Messenger.Publish(new TextMessage(this, string.Format("{0} Records(s) deleted successfully", policies.Count)));
                            FilterList();
                        }
                    }
                };
                UserDialogs.Instance.Confirm(confirmConfig);
            }
        }

        public IMvxCommand DeleteAllCommand
        {
            get
            {
                return new MvxCommand(() => {
                    DeleteAll();
                });
            }
        }

        /// <summary>
        /// Shows the dialog only when at least one row is currently in the list.
        /// </summary>
        private void DeleteAll()
        {
            // The dialog shows _totalPolicies, the last count, and the delete takes the same rows:
            // the current filter, the status toggles and the incomplete flag.
            if (_items != null && _items.Count > 0)
            {
                ConfirmConfig confirmConfig = new ConfirmConfig
                {
                    Message = string.Format("Delete {0} Records(s)", _totalPolicies),
                    OkText = "Yes",
                    CancelText = "No",
                    Title = "Confirm",
                    OnAction = x => {
                        if (x == true)
                        {
                            // Re-queries every matching row in one call instead of using Items, so
                            // rows not yet paged in are deleted too. The in-memory filter repeats
                            // the status and incomplete checks of ExecuteLoadMoreCommand.
                            _service.Delete(_service.FindAllStartingWith(WhereSql(), OrderBySql(), 0, int.MaxValue)
                                .Where(p => _selectedPolicyStatus.IndexOf(new MiniPolicyRecord { MiniPolicy = p }.PolicyStatus) > -1 && (!_showIncomplete || p.Incomplete)).ToList());
                            Messenger.Publish(new TextMessage(this, string.Format("{0} Records(s) deleted successfully", _totalPolicies)));
                            FilterList();
                        }
                    }
                };
                UserDialogs.Instance.Confirm(confirmConfig);
            }
        }

        /// <summary>
        /// Builds one fixed-width text line per stored policy, ignoring filters and selection.
        /// Values are zero-padded to fixed widths: branch 4, policy number 9, plan 3, Term 2, Ppt
        /// 2, Sa 9, premium 10. Dates are written as ddMMyyyy, and blank filler of set sizes sits
        /// between them. A policy that throws while being formatted, for example one whose number
        /// is shorter than nine characters, is logged and left out.
        /// </summary>
        public IList<string> ExportPolicy()
        {
            List<string> exportline = new();
            var logger = Mvx.IoCProvider.Resolve<IMvxLog>();

            var policies = _service.FindAll(0, int.MaxValue);
            string line = "";
            foreach (var policy in policies)
            {
                try
                {
                    if (policy.PolicyNo.Substring(0, 9) == "90993021")
                    { logger.Debug(policy.PolicyNo); }

                    // Every line starts with the letter O, followed by the branch or four spaces
                    // when none is stored.
                    line = "O";
                    if (policy.Branch != null)
                        line += policy.Branch.Trim().PadLeft(4, '0');
                    else
                        line += new string(' ', 4);
                    line += policy.PolicyNo.Substring(0, 9);
                    line += new string(' ', 18);

                    line += new string(' ', 2);
                    line += policy.Doc.ToString("ddMMyyyy");
                    line += policy.PlanNo.PadLeft(3, '0');
                    line += policy.Term.ToString().PadLeft(2, '0');
                    line += policy.Ppt.ToString().PadLeft(2, '0');
                    line += policy.Sa.ToString().PadLeft(9, '0');
                    // Mode is written as the single character from LicMode, and the premium is
                    // multiplied by 100 before being zero-padded to 10 characters.
                    line += LicMode(policy.Mode).ToString();
                    line += (policy.Premium * 100).ToString().PadLeft(10, '0');

                    line += policy.Dob.ToString("ddMMyyyy");
                    // When Fup is unset (DateTime.MinValue), Helper.NextFup computes a date from
                    // Doc, the date one month after Doc, and the mode. Only month and year are
                    // written.
                    if (policy.Fup > DateTime.MinValue)
                        line += policy.Fup.ToString("MMyyyy");
                    else
                        line += Helper.NextFup(policy.Doc, policy.Doc.AddMonths(1), policy.Mode).ToString("MMyyyy");
                    line += policy.Age.ToString().PadLeft(2, '0');
                    line += new string(' ', 4);
                    line += policy.Name.PadRight(40, ' ');
                    line += new string(' ', 35);
                    line += new string(' ', 35);
                    line += new string(' ', 35);
                    line += new string(' ', 6);
                    line += new string(' ', 2);
                    // Agency is zero-padded to nine characters, or written as nine spaces when
                    // absent.
                    if (policy.Agency != null)
                        line += policy.Agency.PadLeft(9, '0');
                    else
                        line += new string(' ', 9);
                    line += new string(' ', 6);

                    line += " ";

                    exportline.Add(line);
                }
                catch (Exception ex)
                {
                    logger.Debug("Unable to export policy " + policy.PolicyNo + ". (" + ex.Message + ")");
                }
            }

            return exportline;
        }

        /// <summary>
        /// Maps Mode to one letter. MlyECS and SSS both give E, and any mode not listed, including
        /// All, gives Y.
        /// </summary>
        private char LicMode(Mode mode)
        {
            if (mode == Mode.Yly)
                return 'Y';
            else if (mode == Mode.Hly)
                return 'H';
            else if (mode == Mode.Qly)
                return 'Q';
            else if (mode == Mode.Single)
                return 'S';
            else if (mode == Mode.MlyECS)
                return 'E';
            else if (mode == Mode.Mly)
                return 'M';
            else if (mode == Mode.SSS)
                return 'E';
            else
                return 'Y';
        }

        /// <summary>
        /// Any saved transaction reloads the list so the register shows the change.
        /// </summary>
        private void SavedMessageReceived(TransactionSavedMessage msg)
        {
            FilterList();
        }
        /// <summary>
        /// Completes the family assignment started by FamilySearchCommand. Only a message from
        /// FamilyRegisterViewModel with a non-empty value, while _FamilySearch is set, is acted on.
        /// The rows selected at that moment each get the trimmed family name and are saved, then
        /// the list reloads.
        /// </summary>
        private void SelectedMessageReceived(SelectedMessage msg)
        {
            if (msg.Sender is FamilyRegisterViewModel && _FamilySearch && !string.IsNullOrEmpty(msg.StringValue))
            {
                _FamilySearch = false;
                var policies = _items.Where(x => x.Selected == true).Select(x => x.MiniPolicy).ToList();
                foreach (var policy in policies)
                {
                    policy.FamilyName = msg.StringValue.Trim();
                    _service.Save(policy);
                }
                UserDialogs.Instance.Alert(string.Format("{0} Policies added to {1} Family", policies.Count, msg.StringValue));

                FilterList();
            }
        }

        /// <summary>
        /// Saves through the detail view model, then reloads so the register reflects the saved
        /// policy.
        /// </summary>
        public void Save()
        {
            _miniPolicyViewModel.Save();
            FilterList();
        }

        /// <summary>
        /// Alerts and stops when nothing is selected. Otherwise it sets _FamilySearch before
        /// navigating, so that the reply SelectedMessage from the family register is recognised.
        /// </summary>
        public ICommand FamilySearchCommand
        {
            get
            {
                return new MvxCommand(() => {
                    var policies = _items.Where(x => x.Selected == true).Select(x => x.MiniPolicy).ToList();
                    if (policies.Count == 0)
                    {
                        UserDialogs.Instance.Alert("Please select atleast one policy");
                        return;
                    }
                    _FamilySearch = true;
                    _navigationService.Navigate<FamilyRegisterViewModel>();
                });
            }
        }

        #endregion

        /// <summary>
        /// Clearing the date texts goes through their setters, which also clear those fields'
        /// validation errors.
        /// </summary>
        public override void Refresh()
        {
            FromDateString = string.Empty;
            ToDateString = string.Empty;
        }

        /// <summary>
        /// Removes earlier errors for this field and re-validates it. If any error remains for any
        /// field, the first one is published as an ApplicationExceptionMessage and false is
        /// returned.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            RemoveErrors(field);
            if (field == Fields.FromDate)
            {
                ValidateEnteredFromDate();
            }

            if (field == Fields.ToDate)
            {
                ValidateEnteredToDate();
            }

            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return false;
            }

            return (Errors.Count == 0);
        }

        /// <summary>
        /// Empty text counts as valid and leaves _fromDate unchanged. Unparseable text records an
        /// Invalid Date error keyed by the field name.
        /// </summary>
        private bool ValidateEnteredFromDate()
        {
            if (!string.IsNullOrEmpty(_fromDateString))
            {
                DateTime dateResult;
                if (!Helper.DateParse(_fromDateString, out dateResult))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.FromDate.ToString()));
                    return false;
                }

                _fromDate = dateResult;
            }

            return true;
        }

        /// <summary>
        /// Mirrors ValidateEnteredFromDate for the to-date text and _toDate.
        /// </summary>
        private bool ValidateEnteredToDate()
        {
            if (!string.IsNullOrEmpty(_toDateString))
            {
                DateTime dateResult;
                if (!Helper.DateParse(_toDateString, out dateResult))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.ToDate.ToString()));
                    return false;
                }

                _toDate = dateResult;
            }

            return true;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries that have not yet been checked.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }

            for (int i = Errors.Count - 1; i >= 0; --i)
            {
                if (Errors[i].Property == field.ToString())
                {

                    Errors.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Clears all earlier errors, then checks only the order of the two parsed dates.
        /// FocussedName defaults to the from-date field and moves to the first error's property,
        /// which is ToDate when the from date is later.
        /// </summary>
        public void Validate(bool limitedValidation)
        {
            RemoveErrors(Fields.All);
            FocussedName = Fields.FromDate.ToString();
            if (_fromDate > _toDate)
            {
                Errors.Add(new ValidationError("From Date must be <= To Date", Fields.ToDate.ToString()));
            }
            if (Errors.Count() > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        /// <summary>
        /// Joins active conditions with and; an empty result means no filter. Dates are compared as
        /// DateTime.Ticks against the doc column. Quotes in the agency caption and the search text
        /// are doubled for SQL string literals. Example: mode Yly with search O'Neil gives mode = n
        /// (the integer value of Yly) and SearchContent like '%O''Neil%'.
        /// </summary>
        private String WhereSql()
        {
            string where = string.Empty;
            if (_fromDate > DateTime.MinValue)
            {
                where = where + " doc >= " + _fromDate.Ticks.ToString();
            }

            if (_toDate > DateTime.MinValue)
            {
                if (!string.IsNullOrWhiteSpace(where))
                {
                    where += " and ";
                }
                where = where + " doc <= " + _toDate.Ticks.ToString();
            }

            if (_selectedMode.Id != Mode.All)
            {
                if (!string.IsNullOrWhiteSpace(where))
                {
                    where += " and ";
                }
                where = where + " mode = " + ((int)_selectedMode.Id).ToString();
            }

            if (_selectedAgency.Caption != "All")
            {
                if (!string.IsNullOrWhiteSpace(where))
                {
                    where += " and ";
                }
                where = where + " Agency = '" + _selectedAgency.Caption.Trim().Replace("'", "''") + "'";
            }
            if (!string.IsNullOrWhiteSpace(SearchValue))
            {
                if (!string.IsNullOrWhiteSpace(where))
                {
                    where += " and ";
                }
                where = where + " SearchContent like '%" + SearchValue.Replace("'", "''") + "%'";
            }

            return where;
        }

        /// <summary>
        /// With no sort chosen, uses the same order as the first sort entry: Doc descending, then
        /// PolicyNo descending.
        /// </summary>
        private String OrderBySql()
        {
            if (SortColumn == null)
            {
                return "MiniPolicy.Doc Desc, MiniPolicy.PolicyNo Desc";
            }
            return SortColumn.ColumnName;
        }

        #region Portal Get Policy Details

        /// <summary>
        /// Logs into the portal with the given user name, then downloads each policy in turn. Each
        /// result is merged into the stored policy with the same number and saved. A failure on one
        /// policy is swallowed so the rest continue, while cancellation or an error during login
        /// ends the run with an alert. IsBusy is cleared in every case.
        /// </summary>
        private async Task PolicyDownloadNormalAsync(IList<string> policies, string username, string password)
        {
            IsBusy = true;
            // A cancelled source cannot be reused, so a fresh one is created before any token is
            // handed to the login or downloads.
            if (_cts.IsCancellationRequested)
            {
                _cts = new CancellationTokenSource();
            }
            var policyDownloadCookies = new ImprovedMemoryCookieProvider();
            // The AngleSharp context keeps cookies, so the session set up by the login call
            // carries over to the certificate downloads that use the same context.
            var portalDownloadConfig = Configuration.Default.WithDefaultLoader().WithDefaultCookies();

            var portalDownloadContext = BrowsingContext.New(portalDownloadConfig);
            var premiumCertificateDownload = new PremiumCertificateDownload(portalDownloadContext);
            try
            {
                var login = new Login();
                await login.LoginToPortalAsync(portalDownloadContext, username, _cts.Token, _progress);
                IList<PortalDataImportPolicyRecord> ocrPolicies = new List<PortalDataImportPolicyRecord>();
                int count = 0;
                foreach (var p in policies)
                {
                    count += 1;
                    // Percent done uses integer division. With 3 policies the reports are 33, 66
                    // and 100.
                    _progressRecord.Percentage = (count * 100) / policies.Count;
                    _progressRecord.DisplayText = string.Format("Downloading Policy No : {0}", p);
                    _progress.Report(_progressRecord);

                    // Any exception for one policy is caught here and the loop moves on to the
                    // next number, including a cancellation raised inside DownloadAsync.
                    try
                    {
                        var ocrPolicy = await premiumCertificateDownload.DownloadAsync(p, null, _cts.Token, _progress);
                        // A downloaded record without an agency is stamped with the portal user
                        // name.
                        if (string.IsNullOrEmpty(ocrPolicy.Agency))
                        {
                            ocrPolicy.Agency = username;
                        }

                        var policy = _service.FindByPolicyNo(p);
                        if (policy != null && ocrPolicy != null)
                        {
                            // UpdateMiniPolicy merges the downloaded fields, then name and print
                            // name are overwritten with the downloaded values as they are.
                            PortalDownloadHelper.UpdateMiniPolicy(policy, ocrPolicy);

                            policy.Name = ocrPolicy.HolderName;
                            policy.PrintName = ocrPolicy.PrintName;
                            _service.Save(policy);

                            ocrPolicies.Add(ocrPolicy);
                        }
                    }
                    catch
                    {
                    }
                }
                // Only policies found locally and merged count toward the success message.
                if (ocrPolicies.Count == 0)
                {
                    UserDialogs.Instance.AlertAsync(string.Format("Could not download policy details"));
                }
                else if (ocrPolicies.Count == 1)
                {
                    UserDialogs.Instance.AlertAsync(string.Format("Successfully downloaded 1 policy"));
                }
                else
                {
                    UserDialogs.Instance.AlertAsync(string.Format("Successfully downloaded {0} policies", ocrPolicies.Count));
                }
            }
            catch (OperationCanceledException)
            {
                UserDialogs.Instance.AlertAsync("Operation Cancelled");
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs through _progress and copies each report into the bound percentage and status text.
        /// </summary>
        private void UpdateProgress(ProgressRecord pr)
        {
            ProgressPercentage = pr.Percentage;
            DownloadStatus = pr.DisplayText;
        }

        #endregion

        /// <summary>
        /// Merges an OCR result into the stored policy with the same number, or into a new policy
        /// if none exists. Non-empty name, print name, recognised mode and a set Fup overwrite what
        /// is stored. Doc, Age, PlanNo, Term, Ppt, Sa, Premium and Branch are filled only while the
        /// stored value is still empty or zero, so values already on file are kept.
        /// </summary>
        public void SaveOcrPolicy(OcrPolicy ocrPolicy)
        {
            if (ocrPolicy != null)
            {
                var policy = _service.FindByPolicyNo(ocrPolicy.PolicyNo);
                if (policy == null)
                {
                    policy = new MiniPolicy();
                    policy.PolicyNo = ocrPolicy.PolicyNo;
                }

                if (!string.IsNullOrEmpty(ocrPolicy.HolderName))
                {
                    policy.Name = ocrPolicy.HolderName;
                }

                if (!string.IsNullOrEmpty(ocrPolicy.PrintName))
                {
                    policy.PrintName = ocrPolicy.PrintName;
                }

                if (ocrPolicy.Doc > DateTime.MinValue && policy.Doc == DateTime.MinValue)
                {
                    policy.Doc = ocrPolicy.Doc;
                }

                if (ocrPolicy.Age > 0 && policy.Age == 0)
                {
                    policy.Age = ocrPolicy.Age;
                    // Dob is set Age years before Doc, which may just have been filled from the
                    // OCR value above. Example: Age 30 puts Dob exactly 30 years before Doc, on
                    // the same day and month.
                    policy.Dob = policy.Doc.AddYears(-policy.Age);
                }

                if (!string.IsNullOrEmpty(ocrPolicy.PlanNo) && string.IsNullOrEmpty(policy.PlanNo))
                {
                    policy.PlanNo = ocrPolicy.PlanNo;
                }

                if (ocrPolicy.Term > 0 && policy.Term == 0)
                {
                    policy.Term = ocrPolicy.Term;
                }

                if (ocrPolicy.Ppt > 0 && policy.Ppt == 0)
                {
                    policy.Ppt = ocrPolicy.Ppt;
                }

                // Mode text is matched case-insensitively by upper-casing. Monthly maps to MlyECS,
                // and Single Premium also forces Ppt to 1, overriding the Ppt step above.
                // Unrecognised text leaves the mode unchanged.
                if (!string.IsNullOrEmpty(ocrPolicy.Mode))
                {
                    if (ocrPolicy.Mode.ToUpper() == "Yearly".ToUpper())
                    {
                        policy.Mode = Mode.Yly;
                    }
                    else if (ocrPolicy.Mode.ToUpper() == "Half Yearly".ToUpper())
                    {
                        policy.Mode = Mode.Hly;
                    }
                    else if (ocrPolicy.Mode.ToUpper() == "Quarterly".ToUpper())
                    {
                        policy.Mode = Mode.Qly;
                    }
                    else if (ocrPolicy.Mode.ToUpper() == "Monthly".ToUpper())
                    {
                        policy.Mode = Mode.MlyECS;
                    }
                    else if (ocrPolicy.Mode.ToUpper() == "Single Premium".ToUpper())
                    {
                        policy.Mode = Mode.Single;
                        policy.Ppt = 1;
                    }
                }

                if (ocrPolicy.Sa > 0 && policy.Sa == 0)
                {
                    policy.Sa = ocrPolicy.Sa;
                }

                if (ocrPolicy.Premium > 0 && policy.Premium == 0)
                {
                    policy.Premium = ocrPolicy.Premium;
                }

                if (ocrPolicy.Fup > DateTime.MinValue)
                {
                    policy.Fup = ocrPolicy.Fup;
                }

                if (!string.IsNullOrEmpty(ocrPolicy.Branch) && string.IsNullOrEmpty(policy.Branch))
                {
                    policy.Branch = ocrPolicy.Branch;
                }

                _service.Save(policy);
            }
        }

        #region Help methods

        /// <summary>
        /// Called once from the constructor, after every service field is set. The status step also
        /// decides the initial _pageSize.
        /// </summary>
        private void Initialize()
        {
            InitializeAgency();
            UpdateSelectedPolicyStatus();
        }

        private void InitializeAgency()
        {
            List<StringRecord> agencies = new List<StringRecord>();
            // An "All" entry is always first, matching the caption WhereSql treats as no agency
            // condition.
            agencies.Add(new StringRecord("All"));
            foreach (var solicitor in _service.AgencyList())
            {
                agencies.Add(solicitor);
            }
            Agencies = new ObservableCollection<StringRecord>(agencies);
        }

        /// <summary>
        /// Rebuilds the allowed statuses from the toggles. Inforce also admits
        /// ExtendedClaimConcession, Matured also admits MaturedPaidup, and Unknown is always
        /// admitted, so all toggles on gives 10 entries. Nine or more keeps paged loading at 10
        /// rows, and fewer switches to loading everything at once. Example: turning off only Lapsed
        /// leaves 9 and paging stays; turning off only Inforce leaves 8, and the next load takes
        /// all rows.
        /// </summary>
        private void UpdateSelectedPolicyStatus()
        {
            _selectedPolicyStatus.Clear();
            if (_inforce)
            {
                _selectedPolicyStatus.Add(PolicyStatus.Inforce);
                _selectedPolicyStatus.Add(PolicyStatus.ExtendedClaimConcession);
            }

            if (_lapsed)
            {
                _selectedPolicyStatus.Add(PolicyStatus.Lapsed);
            }

            if (_paidup)
            {
                _selectedPolicyStatus.Add(PolicyStatus.Paidup);
            }

            if (_fullyPaid)
            {
                _selectedPolicyStatus.Add(PolicyStatus.FullyPaidup);
            }

            if (_matured)
            {
                _selectedPolicyStatus.Add(PolicyStatus.Matured);
                _selectedPolicyStatus.Add(PolicyStatus.MaturedPaidup);
            }

            if (_surrendered)
            {
                _selectedPolicyStatus.Add(PolicyStatus.Surrendered);
            }

            if (_deathClaim)
            {
                _selectedPolicyStatus.Add(PolicyStatus.Claimed);
            }
            _selectedPolicyStatus.Add(PolicyStatus.Unknown);

            if (_selectedPolicyStatus.Count >= 9)
            {
                _pageSize = 10;
            }
            else
            {
                _pageSize = int.MaxValue;
            }
        }

        /// <summary>
        /// Uses the selected sort's FullName, or a fixed commencement-date heading when no sort is
        /// chosen.
        /// </summary>
        public string ReportHeading()
        {
            if (SortColumn == null)
            {
                return "Commencement Date Wise (Descending) Policy Register ";
            }
            return _sortColumn.FullName + " Wise Policy Register";
        }

        #endregion

        /// <summary>
        /// Releases the three subscriptions made in the constructor so that messages stop reaching
        /// this view model once its view is destroyed.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            Messenger.Unsubscribe<MiniPolicyRegisterOptionMessage>(_mvxMessageTokenItemOptionMenu);
            Messenger.Unsubscribe<TransactionSavedMessage>(_mvxMessageTokenSaved);
            Messenger.Unsubscribe<SelectedMessage>(_mvxMessageTokenSelected);
            base.ViewDestroy(viewFinishing);
        }
    }
}
