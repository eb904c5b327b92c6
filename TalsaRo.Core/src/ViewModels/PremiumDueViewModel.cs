/*
 * Builds a premium due report for insurance policies and exposes it to the UI as bindable lists,
 * totals and a shareable reminder text. The constructor loads default dates, saved filter settings
 * and the agency list, then starts GenerateReportAsync. GenerateReportAsync validates the date
 * range and runs GenerateList on a background task. GenerateList turns each qualifying policy into
 * at most one PremiumDueRecord, sorts the master list _allRecords and resets SearchValue. The
 * SearchValue setter calls FilterList, which rebuilds Items, the today, month and overdue buckets,
 * and every total. Selecting an item sets SelectedRecord, which GenerateSummary formats and
 * ShareMessage sends.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Share;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TalsaRo.Core.Messages;
using System.Linq.Expressions;
using Xamarin.Essentials;
using TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Core.ViewModels
{
    public class PremiumDueViewModel : BaseEntryFormViewModel
    {
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly IPlanFactory _planFactory;
        private DateTime _fromDate;
        private DateTime _toDate;
        private GeneralSetting _generalSetting;
        private IPremiumDueSettingService _premiumDueSettingService;

        public PremiumDueViewModel(IMiniPolicyService service, IPlanFactory planFactory,
            IGeneralSettingService generalSettingService, IAgencyService agencyService, IPremiumDueSettingService premiumDueSettingService)
        {
            _miniPolicyService = service;
            _planFactory = planFactory;
            // The third sort column (DueDateDescending) is the default; SetupSetting may replace
            // it with the saved column a few lines later.
            SortColumn = _sortColumns[2];
            // The default window runs from six months before today to one month after today, so
            // the report covers about seven months of due dates.
            _fromDate = DateTime.Today.AddMonths(-6);
            _toDate = DateTime.Today.AddMonths(1);
            // Assigning the strings goes through their setters, which parse them back into
            // _fromDate and _toDate and publish any parse error through the messenger.
            FromDateString = _fromDate.ToString(Constants.DATEFORMAT);
            ToDateString = _toDate.ToString(Constants.DATEFORMAT);
            _generalSetting = generalSettingService.FindById();
            DestinationDirectory = _generalSetting.PdfDirectory;
            _premiumDueSettingService = premiumDueSettingService;
            // Agencies and saved flags must be in place before the report starts, because
            // GenerateList reads _selectedAgency, the mode flags, IncludeMoreThan5Yeaers and
            // _sortColumn.
            InitializeAgency();
            SetupSetting();
            // The call is not awaited. Validation runs synchronously here, then the list is built
            // on a background task after the constructor has returned.
            this.GenerateReportAsync();
        }

        /// <summary>
        /// Copies the saved filter flags and sort column straight into the backing fields, so no
        /// property change notifications are raised. A null setting keeps the field defaults, and a
        /// null saved SortColumn keeps the constructor's default.
        /// </summary>
        private void SetupSetting()
        {
            var setting = _premiumDueSettingService.FindById();
            if (setting != null)
            {
                _yly = setting.Yly;
                _hly = setting.Hly;
                _qly = setting.Qly;
                _mly = setting.Mly;
                _mlyEcs = setting.MlyEcs;
                _sss = setting.SSS;
                _showAll = setting.ShowAll;
                _includeMoreThan5Years = setting.MoreThan5Years;
                if (setting.SortColumn != null)
                {
                    _sortColumn = setting.SortColumn;
                }
            }
        }

        /// <summary>
        /// Saves a snapshot of the mode flags, ShowAll, the more-than-five-years flag and the sort
        /// column. SetupSetting reads the same values back the next time this view model is
        /// constructed.
        /// </summary>
        public void SaveSetting()
        {
            var setting = new PremiumDueSetting
            {
                Yly = _yly,
                Hly = _hly,
                Qly = _qly,
                Mly = _mly,
                MlyEcs = _mlyEcs,
                SSS = _sss,
                ShowAll = _showAll,
                MoreThan5Years = _includeMoreThan5Years,
                SortColumn = this.SortColumn
            };
            _premiumDueSettingService.Save(setting);
        }

        /// <summary>
        /// Combines the sort column's FullName with the date strings as typed. The UI is told it
        /// changed whenever SearchValue is set, which happens at the end of every GenerateList.
        /// </summary>
        public string ReportHeading
        {
            get
            {
                return this.SortColumn.FullName + string.Format(" Wise Premium Due Report ({0} - {1})",
                    this.FromDateString, this.ToDateString);
            }
        }

        private int _totalPolicies;
        public int TotalPolicies
        {
            get { return _totalPolicies; }
            set { _totalPolicies = value; RaisePropertyChanged(() => TotalPolicies); }
        }

        private int _totalOverduePolicies;
        public int TotalOverduePolicies
        {
            get { return _totalOverduePolicies; }
            set { _totalOverduePolicies = value; RaisePropertyChanged(() => TotalOverduePolicies); }
        }

        private int _totalPreviousMonthPolicies;
        public int TotalPreviousMonthPolicies
        {
            get { return _totalPreviousMonthPolicies; }
            set { _totalPreviousMonthPolicies = value; RaisePropertyChanged(() => TotalPreviousMonthPolicies); }
        }

        private int _totalTodayPolicies;
        public int TotalTodayPolicies
        {
            get { return _totalTodayPolicies; }
            set { _totalTodayPolicies = value; RaisePropertyChanged(() => TotalTodayPolicies); }
        }

        private int _totalCurrentMonthPolicies;
        public int TotalCurrentMonthPolicies
        {
            get { return _totalCurrentMonthPolicies; }
            set { _totalCurrentMonthPolicies = value; RaisePropertyChanged(() => TotalCurrentMonthPolicies); }
        }

        private int _totalNextMonthPolicies;
        public int TotalNextMonthPolicies
        {
            get { return _totalNextMonthPolicies; }
            set { _totalNextMonthPolicies = value; RaisePropertyChanged(() => TotalNextMonthPolicies); }
        }

        /// <summary>
        /// Sum of TotalDue over all of Items, so overdue records and every month bucket count
        /// towards it.
        /// </summary>
        private decimal _totalDue;
        public decimal TotalDue
        {
            get { return _totalDue; }
            set { _totalDue = value; this.RaisePropertyChanged(() => TotalDue); }
        }

        private decimal _totalOverdue;
        public decimal TotalOverdue
        {
            get { return _totalOverdue; }
            set { _totalOverdue = value; this.RaisePropertyChanged(() => TotalOverdue); }
        }

        private decimal _totalPreviousMonthDue;
        public decimal TotalPreviousMonthDue
        {
            get { return _totalPreviousMonthDue; }
            set { _totalPreviousMonthDue = value; this.RaisePropertyChanged(() => TotalPreviousMonthDue); }
        }

        private decimal _totalTodayDue;
        public decimal TotalTodayDue
        {
            get { return _totalTodayDue; }
            set { _totalTodayDue = value; this.RaisePropertyChanged(() => TotalTodayDue); }
        }

        private decimal _totalCurrentMonthDue;
        public decimal TotalCurrentMonthDue
        {
            get { return _totalCurrentMonthDue; }
            set { _totalCurrentMonthDue = value; this.RaisePropertyChanged(() => TotalCurrentMonthDue); }
        }

        private decimal _totalNextMonthDue;
        public decimal TotalNextMonthDue
        {
            get { return _totalNextMonthDue; }
            set { _totalNextMonthDue = value; this.RaisePropertyChanged(() => TotalNextMonthDue); }
        }

        private string _destinationDirectory = string.Empty;
        public string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set { _destinationDirectory = value; RaisePropertyChanged(() => DestinationDirectory); }
        }

        /// <summary>
        /// Setting this re-filters every list and recomputes every total from _allRecords.
        /// GenerateList sets it to empty so that a freshly built list is published unfiltered.
        /// </summary>
        private string _searchValue;
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                _searchValue = value;
                FilterList();
                RaisePropertyChanged(() => SearchValue);
                RaisePropertyChanged(() => ReportHeading);
            }
        }

        private ObservableCollection<PremiumDueRecord> _items;
        public ObservableCollection<PremiumDueRecord> Items
        {
            // Each list getter recreates an empty collection if a setter stored null, so bindings
            // never receive null.
            get { return _items ?? (_items = new ObservableCollection<PremiumDueRecord>()); }
            set { _items = value; RaisePropertyChanged(() => Items); }
        }

        private ObservableCollection<PremiumDueRecord> _todayItems = new ObservableCollection<PremiumDueRecord>();
        public ObservableCollection<PremiumDueRecord> TodayItems
        {
            get { return _todayItems ?? (_todayItems = new ObservableCollection<PremiumDueRecord>()); }
            set { _todayItems = value; RaisePropertyChanged(() => TodayItems); }
        }

        private ObservableCollection<PremiumDueRecord> _currentMonthItems = new ObservableCollection<PremiumDueRecord>();
        public ObservableCollection<PremiumDueRecord> CurrentMonthItems
        {
            get { return _currentMonthItems ?? (_currentMonthItems = new ObservableCollection<PremiumDueRecord>()); }
            set { _currentMonthItems = value; RaisePropertyChanged(() => CurrentMonthItems); }
        }

        private ObservableCollection<PremiumDueRecord> _nextMonthItems = new ObservableCollection<PremiumDueRecord>();
        public ObservableCollection<PremiumDueRecord> NextMonthItems
        {
            get { return _nextMonthItems ?? (_nextMonthItems = new ObservableCollection<PremiumDueRecord>()); }
            set { _nextMonthItems = value; RaisePropertyChanged(() => NextMonthItems); }
        }

        private ObservableCollection<PremiumDueRecord> _previousMonthItems = new ObservableCollection<PremiumDueRecord>();
        public ObservableCollection<PremiumDueRecord> PreviousMonthItems
        {
            get { return _previousMonthItems ?? (_previousMonthItems = new ObservableCollection<PremiumDueRecord>()); }
            set { _previousMonthItems = value; RaisePropertyChanged(() => PreviousMonthItems); }
        }

        private ObservableCollection<PremiumDueRecord> _overdueItems = new ObservableCollection<PremiumDueRecord>();
        public ObservableCollection<PremiumDueRecord> OverdueItems
        {
            get { return _overdueItems ?? (_overdueItems = new ObservableCollection<PremiumDueRecord>()); }
            set { _overdueItems = value; RaisePropertyChanged(() => OverdueItems); }
        }

        private ObservableCollection<StringRecord> _agencies = new ObservableCollection<StringRecord>();
        public ObservableCollection<StringRecord> Agencies
        {
            get { return _agencies; }
            set { _agencies = value; RaisePropertyChanged(() => Agencies); }
        }

        /// <summary>
        /// Starts as "All", which GenerateList treats, ignoring case, as no agency filter.
        /// </summary>
        private StringRecord _selectedAgency = new StringRecord("All");
        public StringRecord SelectedAgency
        {
            get { return _selectedAgency; }
            set
            {
                _selectedAgency = value;
                RaisePropertyChanged(() => SelectedAgency);
            }
        }

        /// <summary>
        /// Puts an "All" entry first, then every agency returned by the service, in the order the
        /// service gives them.
        /// </summary>
        private void InitializeAgency()
        {
            var lst = new List<StringRecord>();
            lst.Add(new StringRecord("All"));
            foreach (var item in _miniPolicyService.AgencyList())
            {
                lst.Add(item);
            }
            Agencies = new ObservableCollection<StringRecord>(lst);
        }

        /// <summary>
        /// Entry positions matter: SortType maps index 0 to Name, index 1 to PolicyNo and anything
        /// else to DueDate. GenerateList compares ColumnName against these same three strings.
        /// </summary>
        private ObservableCollection<FieldRecord> _sortColumns = new ObservableCollection<FieldRecord>()
            {
                new FieldRecord("Name", "Name"),
                new FieldRecord("PolicyNo", "PolicyNo"),
                new FieldRecord("DueDateDescending", "Due Date")
            };
        public ObservableCollection<FieldRecord> SortColumns
        {
            get { return _sortColumns; }
            set { _sortColumns = value; RaisePropertyChanged(() => SortColumns); }
        }


        private FieldRecord _sortColumn;
        public FieldRecord SortColumn
        {
            get { return _sortColumn; }
            set { _sortColumn = value; RaisePropertyChanged(() => SortColumn); }
        }

        private string _fromDateString;
        public string FromDateString
        {
            get { return _fromDateString; }
            set
            {
                // Each assignment revalidates only this field. A parse failure leaves _fromDate at
                // its previous value, and the error is published.
                _fromDateString = value;
                this.ValidateEnteredValues(Fields.FromDate);
                this.RaisePropertyChanged(() => FromDateString);
            }
        }

        private string _toDateString;
        public string ToDateString
        {
            get { return _toDateString; }
            set
            {
                _toDateString = value;
                this.ValidateEnteredValues(Fields.ToDate);
                this.RaisePropertyChanged(() => ToDateString);
            }
        }

        /// <summary>
        /// Mode filter flags, all true by default. GenerateList keeps a policy only if the flag for
        /// its Mode is set.
        /// </summary>
        private bool _yly = true;
        public bool Yly
        {
            get { return _yly; }
            set { _yly = value; RaisePropertyChanged(() => Yly); }
        }
        private bool _hly = true;
        public bool Hly
        {
            get { return _hly; }
            set { _hly = value; RaisePropertyChanged(() => Hly); }
        }
        private bool _qly = true;
        public bool Qly
        {
            get { return _qly; }
            set { _qly = value; RaisePropertyChanged(() => Qly); }
        }
        private bool _mlyEcs = true;
        public bool MlyEcs
        {
            get { return _mlyEcs; }
            set { _mlyEcs = value; RaisePropertyChanged(() => MlyEcs); }
        }
        private bool _mly = true;
        public bool Mly
        {
            get { return _mly; }
            set { _mly = value; RaisePropertyChanged(() => Mly); }
        }
        private bool _sss = true;
        public bool Sss
        {
            get { return _sss; }
            set { _sss = value; RaisePropertyChanged(() => Sss); }
        }

        /// <summary>
        /// When false, GenerateList skips policies whose Fup lies more than five years before
        /// today.
        /// </summary>
        private bool _includeMoreThan5Years;
        public bool IncludeMoreThan5Yeaers
        {
            get { return _includeMoreThan5Years; }
            set { _includeMoreThan5Years = value; RaisePropertyChanged(() => IncludeMoreThan5Yeaers); }
        }

        /// <summary>
        /// Integer percentage of policies processed so far by GenerateList; for example, 3 of 8
        /// gives 37.
        /// </summary>
        private int _progress;
        public int Progress
        {
            get { return _progress; }
            set { _progress = value; RaisePropertyChanged(() => Progress); }
        }

        private bool _canLoadMore = true;
        public bool CanLoadMore
        {
            get { return _canLoadMore; }
            set { _canLoadMore = value; RaisePropertyChanged(() => CanLoadMore); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
        }

        private bool _showAll;
        public bool ShowAll
        {
            get { return _showAll; }
            set
            {
                _showAll = value;
                RaisePropertyChanged(() => ShowAll);
            }
        }

        /// <summary>
        /// Master list built and sorted by GenerateList, unaffected by the search text. FilterList
        /// only derives views from it and keeps its order.
        /// </summary>
        private List<PremiumDueRecord> _allRecords = new List<PremiumDueRecord>();

        public enum SortOrder
        {
            Name,
            PolicyNo,
            DueDate
        }

        /// <summary>
        /// Derived from the sort column's position in _sortColumns. A null column, or one not found
        /// in the list (index -1), falls back to DueDate.
        /// </summary>
        public SortOrder SortType
        {
            get
            {
                if (_sortColumn == null)
                {
                    return SortOrder.DueDate;
                }
                var index = _sortColumns.IndexOf(_sortColumn);
                if (index == 0)
                {
                    return SortOrder.Name;
                }
                if (index == 1)
                {
                    return SortOrder.PolicyNo;
                }

                return SortOrder.DueDate;
            }
        }

        /// <summary>
        /// Rebuilds all bound lists from _allRecords, filtered by _searchValue when it is
        /// non-empty, then recomputes every count and sum.
        /// </summary>
        private void FilterList()
        {
            IList<PremiumDueRecord> records = new ObservableCollection<PremiumDueRecord>();
            // Reference months for the buckets, all taken from the first day of the current month.
            DateTime currentMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            DateTime previousMonth = currentMonth.AddMonths(-1);
            DateTime nextMonth = currentMonth.AddMonths(1);

            if (!string.IsNullOrEmpty(_searchValue))
            {
                foreach (PremiumDueRecord item in _allRecords)
                {
                    // A record matches when the search text is a substring of these tab-joined
                    // policy fields, ignoring case; for example, "ab" matches a policy named
                    // "Abel". The tabs stop a match from spanning two adjacent fields unless the
                    // search text itself contains a tab.
                    string values = item.MiniPolicy.PolicyNo + "\t" + item.MiniPolicy.Doc.ToString(Constants.DATEFORMAT) + "\t" +
                        item.MiniPolicy.Name + "\t" + item.MiniPolicy.FamilyName + "\t" + item.MiniPolicy.PlanNo + "\t" +
                        item.MiniPolicy.Term.ToString() + "\t" + item.MiniPolicy.Ppt.ToString() + "\t" + item.MiniPolicy.Mode.ToString() + "\t" +
                        item.MiniPolicy.Sa.ToString() + "\t" + item.MiniPolicy.Premium.ToString() + "\t" + item.MiniPolicy.Agency + "\t" + item.MiniPolicy.Branch;
                    if (values.ToUpper().Contains(_searchValue.ToUpper()))
                    {
                        records.Add(item);
                    }
                }
                if (records != null)
                {
                    Items = new ObservableCollection<PremiumDueRecord>(records);
                    // A record with a late fee goes only to OverdueItems. Other records are placed
                    // by DueDate, and the month buckets compare only DueDate.Month with the
                    // reference month's number. A record due today therefore appears in both
                    // TodayItems and CurrentMonthItems, and every record stays in Items.
                    TodayItems = new ObservableCollection<PremiumDueRecord>(records.Where(x => x.DueDate == DateTime.Today && x.LateFee == 0));
                    CurrentMonthItems = new ObservableCollection<PremiumDueRecord>(records.Where(x => x.DueDate.Month == currentMonth.Month && x.LateFee == 0));
                    NextMonthItems = new ObservableCollection<PremiumDueRecord>(records.Where(x => x.DueDate.Month == nextMonth.Month && x.LateFee == 0));
                    PreviousMonthItems = new ObservableCollection<PremiumDueRecord>(records.Where(x => x.DueDate.Month == previousMonth.Month && x.LateFee == 0));
                    OverdueItems = new ObservableCollection<PremiumDueRecord>(records.Where(x => x.LateFee > 0));
                }
            }
            else
            {
                Items = new ObservableCollection<PremiumDueRecord>(_allRecords);
                TodayItems = new ObservableCollection<PremiumDueRecord>(_allRecords.Where(x => x.DueDate == DateTime.Today && x.LateFee == 0));
                CurrentMonthItems = new ObservableCollection<PremiumDueRecord>(_allRecords.Where(x => x.DueDate.Month == currentMonth.Month && x.LateFee == 0));
                NextMonthItems = new ObservableCollection<PremiumDueRecord>(_allRecords.Where(x => x.DueDate.Month == nextMonth.Month && x.LateFee == 0));
                PreviousMonthItems = new ObservableCollection<PremiumDueRecord>(_allRecords.Where(x => x.DueDate.Month == previousMonth.Month && x.LateFee == 0));
                OverdueItems = new ObservableCollection<PremiumDueRecord>(_allRecords.Where(x => x.LateFee > 0));
            }

            // Totals are read from the collections just built, so they match what the lists show.
            TotalDue = Items.Sum(x => x.TotalDue);
            TotalOverdue = OverdueItems.Sum(x => x.TotalDue);
            TotalPreviousMonthDue = PreviousMonthItems.Sum(x => x.TotalDue);
            TotalTodayDue = TodayItems.Sum(x => x.TotalDue);
            TotalCurrentMonthDue = CurrentMonthItems.Sum(x => x.TotalDue);
            TotalNextMonthDue = NextMonthItems.Sum(x => x.TotalDue);
            TotalPolicies = Items.Count;
            TotalOverduePolicies = OverdueItems.Count;
            TotalPreviousMonthPolicies = PreviousMonthItems.Count;
            TotalTodayPolicies = TodayItems.Count;
            TotalCurrentMonthPolicies = CurrentMonthItems.Count;
            TotalNextMonthPolicies = NextMonthItems.Count;
        }

        /// <summary>
        /// The enum names double as the Property strings of ValidationError entries, which
        /// RemoveErrors and FocussedName match on.
        /// </summary>
        enum Fields
        {
            FromDate, ToDate, All
        }

        /// <summary>
        /// Clears all errors and checks the whole range. Focus goes to FromDate unless an error
        /// exists, in which case it moves to the first error's field (ToDate for a reversed range).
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
        /// Returns nothing callers can await. IsBusy is reset in the finally block even if
        /// GenerateList throws.
        /// </summary>
        public async void GenerateReportAsync()
        {
            this.Validate(false);
            // A reversed date range stops here, and the previous lists stay as they were.
            if (Errors.Count != 0) return;
            IsBusy = true;
            try
            {
                await Task.Factory.StartNew(() => GenerateList());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Produces at most one record per policy: the latest installment date inside the window,
        /// with its pending installments, late fee, taxes and total due.
        /// </summary>
        private void GenerateList()
        {
            // The backing collections are emptied in place; FilterList later replaces them with
            // new instances.
            _allRecords.Clear();
            _todayItems.Clear(); _currentMonthItems.Clear(); _nextMonthItems.Clear(); _previousMonthItems.Clear(); _overdueItems.Clear();
            IList<MiniPolicy> miniPolicyList;
            // Any caption other than "All" (ignoring case) limits the load to that agency. "All"
            // loads every policy through FindAll with the widest possible page.
            if (_selectedAgency.Caption.ToUpper() != "ALL")
            {
                miniPolicyList = _miniPolicyService.AllPoliciesOfAgency(_selectedAgency.Caption);
            }
            else
            {
                miniPolicyList = _miniPolicyService.FindAll(0, int.MaxValue);
            }
            int counter = 0;
            foreach (var item in miniPolicyList)
            {
                counter++;
                // Percentage of policies processed so far; for example, the 3rd of 8 policies
                // gives 37.
                Progress = counter * 100 / miniPolicyList.Count;
                var valid = true;
                if (!this.IncludeMoreThan5Yeaers)
                {
                    if (item.Fup.AddYears(5) < DateTime.Today)
                    {
                        valid = false;
                    }
                }
                // Policies without a commencement date, term or premium, and policies not in use,
                // are excluded.
                if (item.Doc == DateTime.MinValue || item.Term == 0 || !item.InUse || item.Premium == Decimal.Zero)
                {
                    valid = false;
                }
                // A policy is rejected when its mode matches no enabled flag. With only Yly and
                // Mly enabled, only Yly and Mly policies pass.
                if ((!_yly || item.Mode != Mode.Yly) && (!_hly || item.Mode != Mode.Hly) && (!_qly || item.Mode != Mode.Qly) &&
                    (!_mlyEcs || item.Mode != Mode.MlyECS) && (!_mly || item.Mode != Mode.Mly) && (!_sss || item.Mode != Mode.SSS))
                {
                    valid = false;
                }
                if (valid)
                {
                    // Continues only if the paying period ends after Fup. The period is Ppt years
                    // from Doc, or Term years when Ppt is 0.
                    if (item.Doc.AddYears(item.Ppt == 0 ? item.Term : item.Ppt) > item.Fup)
                    {
                        var ModeInMonths = Helper.MonthsInMode(item.Mode);
                        // Walks installment dates from the last one up to _toDate back towards
                        // Fup, so the first date inside the window is the latest one; the break
                        // then ends the walk. For example, if MonthsInMode gives 3, j = 2 yields
                        // Fup plus six months.
                        for (int j = Helper.Installments(item.Fup, _toDate, item.Mode) - 1; j >= 0; j--)
                        {
                            DateTime DueDate = item.Fup.AddMonths(j * ModeInMonths);
                            if (DueDate >= _fromDate && DueDate <= _toDate && DueDate >= item.Fup)
                            {
                                var record = new PremiumDueRecord
                                {
                                    MiniPolicy = item,
                                    DueDate = DueDate,
                                    InstallmentPending = Helper.Installments(item.Fup, DueDate, item.Mode),
                                    LateFee = LateFee.Amount(item, DateTime.Today, Helper.Installments(item.Fup, DueDate, item.Mode))
                                };
                                // With a late fee, GraceDays is zero and the late fee tax and its
                                // validity date are set. Otherwise GraceDays is the number of days
                                // from today to the grace-period date after Fup, negative once
                                // that date has passed, and LateFeeValidUpto is MinValue.
                                if (record.LateFee > Decimal.Zero)
                                {
                                    record.GraceDays = 0;
                                    record.LateFeeServiceTax = LateFeeServiceTax.Amount(item,
                                        DateTime.Today, Helper.Installments(item.Fup, DueDate, item.Mode));
                                    record.LateFeeValidUpto = LateFee.ValidUpto(item.Fup, DateTime.Today);
                                }
                                else
                                {
                                    record.GraceDays = (int)(LateFee.FupAfterGracePeriod(item.PlanNo, item.Mode, item.Fup) - DateTime.Today).TotalDays;
                                    record.LateFeeValidUpto = DateTime.MinValue;
                                }
                                try
                                {
                                    var details = new PolicyDetail { Doc = item.Doc, Term = item.Term, Ppt = item.Ppt, Mode = item.Mode, Premium = item.Premium };
                                    // These four plan numbers are taxed with the instance created
                                    // for plan "814"; every other policy uses its own plan number.
                                    if (item.PlanNo == "808" || item.PlanNo == "812" || item.PlanNo == "809" || item.PlanNo == "813")
                                    {
                                        details.Plan = _planFactory.CreateInstance("814");
                                    }
                                    else
                                    {
                                        details.Plan = _planFactory.CreateInstance(item.PlanNo);
                                    }

                                    // Adds the plan's tax for each pending installment, dated Fup
                                    // plus i mode lengths. Any exception from plan creation or the
                                    // tax call is swallowed, leaving ServiceTax at whatever had
                                    // been summed so far, possibly zero.
                                    for (int i = 0; i < record.InstallmentPending; i++)
                                    {
                                        record.ServiceTax += details.Plan.ServiceTax(item.Premium, details, item.Fup.AddMonths(i * Helper.MonthsInMode(item.Mode)), DateTime.Today);
                                    }
                                }
                                catch { }
                                // For example, a premium of 1000 with 2 installments pending, a
                                // late fee of 30, tax of 45 and late fee tax of 5.40 gives
                                // 2080.40.
                                record.TotalDue = item.Premium * record.InstallmentPending + record.LateFee +
                                    record.ServiceTax + record.LateFeeServiceTax;
                                _allRecords.Add(record);
                                break;
                            }
                        }
                    }
                }
            }
            // Column names compare ignoring case. The Name and PolicyNo orders put the latest due
            // date first among equal keys, and an unrecognised column sorts ascending by due date.
            if (_sortColumn.ColumnName.ToUpper() == "Name".ToUpper())
            {
                _allRecords = _allRecords.OrderBy(x => x.MiniPolicy.Name).ThenByDescending(x => x.DueDate).ToList();
            }
            else if (_sortColumn.ColumnName.ToUpper() == "PolicyNo".ToUpper())
            {
                _allRecords = _allRecords.OrderBy(x => x.MiniPolicy.PolicyNo).ThenByDescending(x => x.DueDate).ToList();
            }
            else if (_sortColumn.ColumnName.ToUpper() == "DueDateDescending".ToUpper())
            {
                _allRecords = _allRecords.OrderByDescending(x => x.DueDate).ToList();
            }
            else
            {
                _allRecords = _allRecords.OrderBy(x => x.DueDate).ToList();
            }
            // Resetting the search runs FilterList, which publishes the new lists and totals; this
            // still runs on the background task.
            this.SearchValue = string.Empty;
        }

        /// <summary>
        /// Clears only this field's old errors before reparsing, then publishes the first remaining
        /// error, possibly one from the other field, as an ApplicationExceptionMessage.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            this.RemoveErrors(field);
            if (field == Fields.FromDate)
            {
                this.ValidateEnteredFromDate();
            }
            else if (field == Fields.ToDate)
            {
                this.ValidateEnteredToDate();
            }
            if (Errors.Count > 0)
            {
                this.Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return false;
            }
            return (Errors.Count == 0);
        }

        /// <summary>
        /// An empty string is accepted without error and keeps the previous _fromDate;
        /// ValidateEnteredToDate below follows the same rule for _toDate.
        /// </summary>
        private bool ValidateEnteredFromDate()
        {
            if (!string.IsNullOrEmpty(_fromDateString))
            {
                DateTime d;
                if (!Helper.DateParse(_fromDateString, out d))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.FromDate.ToString()));
                    return false;
                }
                _fromDate = d;
            }
            return true;
        }

        private bool ValidateEnteredToDate()
        {
            if (!string.IsNullOrEmpty(_toDateString))
            {
                DateTime d;
                if (!Helper.DateParse(_toDateString, out d))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.ToDate.ToString()));
                    return false;
                }
                _toDate = d;
            }
            return true;
        }

        /// <summary>
        /// Fields.All clears everything. Otherwise it removes entries whose Property equals the
        /// field name, iterating backwards so that RemoveAt does not skip the next entry.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                this.Errors.Clear();
                return;
            }
            for (int i = this.Errors.Count - 1; i >= 0; i--)
            {
                if (this.Errors[i].Property == field.ToString())
                {
                    this.Errors.RemoveAt(i);
                }
            }
        }

        private string _focussedName;
        public string FocussedName
        {
            get { return _focussedName; }
            set { _focussedName = value; this.RaisePropertyChanged(() => FocussedName); }
        }

        /// <summary>
        /// Set by DoItemSelectCommand and read by GenerateSummary, which needs it to be non-null.
        /// </summary>
        public PremiumDueRecord SelectedRecord { get; set; }

        private bool _showSummarizedMessage = true;
        public bool ShowSummarizedMessage
        {
            get { return _showSummarizedMessage; }
            // Switching the format regenerates SummaryMessage at once, so SelectedRecord must
            // already be set.
            set { _showSummarizedMessage = value; GenerateSummary(); RaisePropertyChanged(() => ShowSummarizedMessage); }
        }

        private string _summaryMessage;
        public string SummaryMessage
        {
            get { return _summaryMessage; }
            set { _summaryMessage = value; RaisePropertyChanged(() => SummaryMessage); }
        }

        public override void Refresh()
        {
        }

        /// <summary>
        /// Creates a new command on every read. The command stores the item as SelectedRecord and
        /// publishes ShowDetailMessage so that a view can open the detail.
        /// </summary>
        public IMvxCommand DoItemSelectCommand
        {
            get
            {
                return new MvxCommand<PremiumDueRecord>(item =>
                {
                    this.SelectedRecord = item;
                    this.ShowDetail(item);
                });
            }
        }

        private void ShowDetail(TalsaRo.Core.NavigationEntities.PremiumDueRecord item)
        {
            Messenger.Publish(new ShowDetailMessage(this));
        }

        /// <summary>
        /// Builds either a single-line reminder or a multi-line statement from SelectedRecord. In
        /// the single-line form, pending installments appear only above one, GST only above zero,
        /// and the late fee (with its tax) only when present. The multi-line form always lists GST,
        /// late fee and late fee tax.
        /// </summary>
        public void GenerateSummary()
        {
            var record = SelectedRecord;
            var message = new StringBuilder();
            if (ShowSummarizedMessage)
            {
                message.Append(string.Format("Premium on Policy No. {0} Of {1} Due on {2}. Premium Amt : {3}",
                    record.MiniPolicy.PolicyNo, record.MiniPolicy.Name, record.DueDate.ToString(Constants.DATEFORMAT), record.MiniPolicy.Premium));
                if (record.InstallmentPending > 1)
                {
                    message.Append(string.Format(", Pending Installments : {0}", record.InstallmentPending));
                }
                if (record.ServiceTax > Decimal.Zero)
                {
                    message.Append(string.Format(", G.S.T. : {0}", record.ServiceTax));
                }
                if (record.LateFee > Decimal.Zero)
                {
                    message.Append(string.Format(", Late Fee + G.S.T : {0}", record.LateFee + record.LateFeeServiceTax));
                }
                message.Append(string.Format(", Total Due : {0}", record.TotalDue));
                // AppendLine ends the body with a line break, so the signature appended below
                // starts on its own line as " - " followed by the signature.
                message.AppendLine(". Pls ignore if paid");
            }
            else
            {
                message.AppendLine(string.Format("Dear Sir/Madam, Policy {0} of {1} is due for payment. The Details are as below",
                    record.MiniPolicy.PolicyNo, record.MiniPolicy.Name));
                message.AppendLine(string.Format("Commencement Date : {0}", record.MiniPolicy.Doc.ToString(Constants.DATEFORMAT)));
                message.AppendLine(string.Format("Plan / Term / PPT : {0}/{1}/{2}", record.MiniPolicy.PlanNo,
                    record.MiniPolicy.Term, record.MiniPolicy.Ppt));
                message.AppendLine(string.Format("Mode : {0}", record.MiniPolicy.PlanMode.ToString()));
                message.AppendLine(string.Format("S.A. : {0}", record.MiniPolicy.Sa));
                message.AppendLine(string.Format("Premium : {0}", record.MiniPolicy.Premium));
                message.AppendLine(string.Format("Unpaid Since : {0}", record.MiniPolicy.Fup.ToString(Constants.DATEFORMAT)));
                message.AppendLine(string.Format("Due Date : {0}", record.DueDate.ToString(Constants.DATEFORMAT)));
                if (record.InstallmentPending > 1)
                {
                    message.AppendLine(string.Format("Installments Pending : {0}", record.InstallmentPending));
                }
                message.AppendLine(string.Format("G.S.T. : {0}", record.ServiceTax));
                message.AppendLine(string.Format("Late Fee : {0}", record.LateFee));
                message.AppendLine(string.Format("G.S.T.(Late Fee) : {0}", record.LateFeeServiceTax));
                message.AppendLine(string.Format("Total Due : {0}", record.TotalDue));
                message.AppendLine("Please issue the cheque in favour of L.I.C. of India at the earliest. If already paid, kindly inform immediately");
            }
            if (!string.IsNullOrWhiteSpace(_generalSetting.SmsSignature))
            {
                message.Append(string.Format(" - {0}", _generalSetting.SmsSignature));
            }
            SummaryMessage = message.ToString();
        }

        /// <summary>
        /// Shares the text last built by GenerateSummary, so GenerateSummary must run before this.
        /// </summary>
        public void ShareMessage()
        {
            Mvx.Resolve<IMvxShareTask>().ShareShort(this.SummaryMessage);
        }
    }
}
