/*
 * Builds a birthday report for a date range from mini policies and prospective clients, lets the
 * user search it, and shares a greeting SMS. Editing FromDateString or ToDateString parses the
 * text into _fromDate and _toDate and publishes the first parse error. GenerateReportAsync checks
 * the range and, on a background task, rebuilds _allRecords, sorts it by SortColumn and clears
 * SearchValue, which makes FilterList copy the master list into the bound Items. Progress and
 * IsBusy report the rebuild, and GenerateSummary fills Sms, which ShareMessage hands to the
 * platform share task.
 */
using TalsaRo.Core.Entities;
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using System.Linq;
using TalsaRo.Core.Messages;
using MvvmCross.Commands;
using TalsaRo.Core.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using MvvmCross.Plugin.Share;

namespace TalsaRo.Core.ViewModels
{
    public class BirthdayReportViewModel : BaseEntryFormViewModel
    {
        /// <summary>
        /// Keys for validation errors; All is used only to clear every error at once.
        /// </summary>
        private enum Fields
        {
            FromDate,
            ToDate,
            All
        }
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly IProspectiveClientService _prospectiveClientService;
        /// <summary>
        /// Master list of the last rebuild; Items only ever holds a filtered copy of it.
        /// </summary>
        private IList<BirthdayRecord> _allRecords = new List<BirthdayRecord>();
        private DateTime _fromDate;
        private DateTime _toDate;
        private GeneralSetting _generalSetting;
        private string _searchValue;
        private ObservableCollection<BirthdayRecord> _items;

        /// <summary>
        /// The constructor selects the second entry, so reports start in birth-date order;
        /// GenerateList treats any FullName other than "Name" as date order.
        /// </summary>
        private ObservableCollection<FieldRecord> _sortColumns = new ObservableCollection<FieldRecord>
        {
            new FieldRecord("Name","Name"),
            new FieldRecord("BirthDate","BirthDate")
        };
        private FieldRecord _sortColumn;

        public BirthdayReportViewModel(IMiniPolicyService service,
            IProspectiveClientService prospectiveClientService,
            IGeneralSettingService generalSettingService)
        {
            _miniPolicyService = service;
            _prospectiveClientService = prospectiveClientService;
            // SortColumn must be set before GenerateReportAsync runs, because GenerateList and
            // ReportHeading both read SortColumn.FullName.
            SortColumn = _sortColumns[1];
            // The default range covers the past week and the next thirty days, so recently passed
            // birthdays appear with a negative Days value.
            _fromDate = DateTime.Today.AddDays(-7);
            _toDate = DateTime.Today.AddDays(30);
            // Assigning the strings runs their setters, which parse the text back into the date
            // fields and validate it.
            FromDateString = _fromDate.ToString(Constants.DATEFORMAT);
            ToDateString = _toDate.ToString(Constants.DATEFORMAT);
            // Held for GenerateSummary, which reads the SMS signature from it.
            _generalSetting = generalSettingService.FindById();
            // The call returns at its first await, so construction finishes while the list is
            // still being built.
            GenerateReportAsync();
        }
        public string ReportHeading
        {
            get
            {
                // With the defaults this reads "BirthDate Wise Report (from - to)" in
                // Constants.DATEFORMAT.
                return SortColumn.FullName + $" Wise Report ({FromDateString} - {ToDateString})";
            }
        }

        public string SearchValue
        {
            get
            {
                return _searchValue;
            }
            set
            {
                _searchValue = value;
                // Filtering runs on every change, so typing refilters the list immediately.
                FilterList();
                RaisePropertyChanged(() => SearchValue);
                RaisePropertyChanged(() => ReportHeading);
            }
        }
        public ObservableCollection<BirthdayRecord> Items
        {
            get
            {
                // Created on first read so bindings never see null before a report has run.
                if (_items == null)
                    _items = new ObservableCollection<BirthdayRecord>();
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }
        public ObservableCollection<FieldRecord> SortColumns
        {
            get
            {
                return _sortColumns;
            }
            set
            {
                _sortColumns = value;
                RaisePropertyChanged(() => SortColumns);
            }
        }

        public FieldRecord SortColumn
        {
            get
            {
                return _sortColumn;
            }
            set
            {
                _sortColumn = value;
                RaisePropertyChanged(() => SortColumn);
            }
        }
        public string FromDateString
        {
            get { return _fromDateString; }
            set
            {
                _fromDateString = value;
                // An unparsable or empty entry leaves _fromDate at its previous value; only a
                // successful parse changes it.
                ValidateEnteredValues(Fields.FromDate);
                RaisePropertyChanged(() => FromDateString);
            }
        }

        public string ToDateString
        {
            get { return _toDateString; }
            set
            {
                _toDateString = value;
                ValidateEnteredValues(Fields.ToDate);
                RaisePropertyChanged(() => ToDateString);
            }
        }
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                RaisePropertyChanged(() => Progress);
            }
        }
        private bool _canLoadMore = true;
        public bool CanLoadMore
        {
            get
            {
                return _canLoadMore;
            }
            set
            {
                _canLoadMore = value;
                RaisePropertyChanged(() => CanLoadMore);
            }
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        private string _fromDateString;
        private string _toDateString;
        private int _progress;

        /// <summary>
        /// Case-insensitive substring match on Name: searching "ann" keeps "Joanne". Each call
        /// replaces Items with a new collection, which raises the Items change.
        /// </summary>
        private void FilterList()
        {
            IList<BirthdayRecord> searchResult = new ObservableCollection<BirthdayRecord>();
            if (!string.IsNullOrEmpty(_searchValue))
            {
                foreach (var item in _allRecords)
                {
                    if (item.Name.ToUpper().Contains(_searchValue.ToUpper()))
                    {
                        searchResult.Add(item);
                    }
                }
                if (searchResult != null)
                {
                    Items = new ObservableCollection<BirthdayRecord>(searchResult);
                    return;
                }
            }
            else { Items = new ObservableCollection<BirthdayRecord>(_allRecords); }

        }

        /// <summary>
        /// Only checks the order of the parsed dates. Clearing all errors first also drops parse
        /// errors from the date fields, so the report then runs with the last dates that parsed.
        /// The limitedValidation flag is not read.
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
                // The focus moves to the first error's field, here ToDate, otherwise it stays on
                // FromDate.
                FocussedName = Errors[0].Property;
            }
        }

        /// <summary>
        /// IsBusy is reset in finally so the busy indicator clears even if GenerateList throws.
        /// Nothing runs when the range check fails.
        /// </summary>
        public async void GenerateReportAsync()
        {
            Validate(false);
            if (Errors.Count == 0)
            {
                IsBusy = true;
                try
                {
                    await Task.Factory.StartNew(() =>
                    {
                        GenerateList();
                    });
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds _allRecords from every mini policy and prospective client, fetched with start 0
        /// and int.MaxValue as the count.
        /// </summary>
        private void GenerateList()
        {
            _allRecords.Clear();
            IList<MiniPolicy> miniPolicies = _miniPolicyService.FindAll(0, int.MaxValue);
            IList<ProspectiveClient> prospectiveClients = _prospectiveClientService.FindAll(0, int.MaxValue);
            // The progress loops run only when there are records, so totalCount is never zero when
            // it is divided by.
            int totalCount = miniPolicies.Count + prospectiveClients.Count;
            int i = 0;
            foreach (var record in miniPolicies)
            {
                i++;
                // Percent done across both lists: with 3 policies and 1 client the values go 33,
                // 66, 100 and then 100.
                Progress = i * 100 / totalCount;
                try
                {
                    // Builds the birthday in the range start's year from the birth month and day; a 29 February
                    // birth date falls on 28 February in a non-leap year.
                    DateTime newDate = record.Dob.Date.AddYears(_fromDate.Year - record.Dob.Year);
                    // A birthday earlier in the range-start year is moved to the next year. With
                    // from 25 Dec 2024, to 24 Jan 2025 and a birth date of 10 Jan 1990, the first
                    // value is 10 Jan 2024, then 10 Jan 2025, which falls in range. Each person
                    // yields at most one date, even if the range spans more than a year.
                    if (newDate < _fromDate)
                    {
                        newDate = newDate.AddYears(1);
                    }
                    // A birth date of DateTime.MinValue is treated as unset and never reported.
                    if (record.Dob > DateTime.MinValue && newDate >= _fromDate && newDate <= _toDate)
                    {
                        BirthdayRecord birthdayRecord = new BirthdayRecord()
                        {
                            Name = record.Name,
                            FamilyName = record.FamilyName,
                            Date = newDate,
                            Dob = record.Dob,
                            Age = Helper.Age(false, record.Dob, _toDate),
                            Days = (int)(newDate - DateTime.Today).TotalDays
                        };
                        // List.IndexOf compares with BirthdayRecord's default equality, so that
                        // equality decides what counts as a duplicate.
                        if (_allRecords.IndexOf(birthdayRecord) == -1)
                        {
                            _allRecords.Add(birthdayRecord);
                        }
                    }
                }
                catch
                {

                }
            }
            // Same date logic as for policies; clients carry a fixed family label instead of a
            // family name.
            foreach (var record in prospectiveClients)
            {
                i++;
                Progress = i * 100 / totalCount;
                try
                {
                    DateTime newDate = record.Dob.Date.AddYears(_fromDate.Year - record.Dob.Year);
                    if (newDate < _fromDate)
                    {
                        newDate = newDate.AddYears(1);
                    }
                    if (record.Dob > DateTime.MinValue && newDate >= _fromDate && newDate <= _toDate)
                    {
                        BirthdayRecord birthdayRecord = new BirthdayRecord()
                        {
                            Name = record.Name,
                            FamilyName = "Prospective Client",
                            Date = newDate,
                            Dob = record.Dob,
                            Age = Helper.Age(false, record.Dob, _toDate),
                            Days = (int)(newDate - DateTime.Today).TotalDays
                        };
                        if (_allRecords.IndexOf(birthdayRecord) == -1)
                        {
                            _allRecords.Add(birthdayRecord);
                        }
                    }
                }
                catch
                {
                }
            }
            // Sorted by the chosen sort column before the search filter copies from it.
            _allRecords = SortColumn.FullName == "Name"
                ? _allRecords.OrderBy(x => x.Name).ThenBy(x => x.Date).ToList()
                : _allRecords.OrderBy(x => x.Date).ThenBy(x => x.Name).ToList();
            // Sorting happens on the full list, so later filtering keeps this order. Setting
            // SearchValue to empty runs FilterList, which copies the new list into Items.
            SearchValue = string.Empty;
        }
        /// <summary>
        /// Returns false and publishes only the first remaining error, so the user sees one message
        /// at a time.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            // Only this field's earlier errors are removed, so an error on the other date field
            // stays until that field is edited.
            RemoveErrors(field);
            if (Fields.FromDate == field)
            {
                 ValidateEnteredFromDate();
            }
            if (Fields.ToDate == field)
            {
                ValidateEnteredToDate();
            }
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return false;
            }
            return Errors.Count == 0;
        }
        /// <summary>
        /// An empty string is accepted and keeps the previous date; a failed Helper.DateParse adds
        /// an error keyed on FromDate.
        /// </summary>
        private bool ValidateEnteredFromDate()
        {
            if (!string.IsNullOrEmpty(_fromDateString))
            {
                if (!Helper.DateParse(_fromDateString, out DateTime date))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.FromDate.ToString()));
                    return false;
                }
                else
                {
                    _fromDate = date;
                }
            }
            return true;
        }
        /// <summary>
        /// Mirrors ValidateEnteredFromDate for the range end, keying its error on ToDate.
        /// </summary>
        private bool ValidateEnteredToDate()
        {
            if (!string.IsNullOrEmpty(_toDateString))
            {
                if (!Helper.DateParse(_toDateString, out DateTime date))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.ToDate.ToString()));
                    return false;
                }
                else
                {
                    _toDate = date;
                }
            }
            return true;

        }
        /// <summary>
        /// Walks backwards so RemoveAt does not shift items that are still to be checked.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
            }
            else
            {
                for (int i = Errors.Count - 1; i >= 0; i--)
                {
                    if (Errors[i].Property == field.ToString())
                    {
                        Errors.RemoveAt(i);
                    }
                }
            }
        }


        /// <summary>
        /// Holds the name of the field the view should focus, set by Validate from the first error.
        /// </summary>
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

        private string _focussedName;
        private BirthdayRecord _selectedRecord;
        private bool _showSummarizedMessage;
        private string _sms;

        public BirthdayRecord SelectedRecord
        {
            get { return _selectedRecord; }
            set
            {
                _selectedRecord = value;

            }
        }
        /// <summary>
        /// Any assignment, true or false, rebuilds Sms from the current signature.
        /// </summary>
        public bool ShowSummarizedMessage
        {
            get
            {
                return _showSummarizedMessage;
            }
            set
            {
                _showSummarizedMessage = value;
                GenerateSummary();
                RaisePropertyChanged(() => ShowSummarizedMessage);
            }
        }
        public string Sms
        {
            get { return _sms; }
            set
            {
                _sms = value;
                RaisePropertyChanged(() => Sms);
            }
        }

        #region Commands

        public IMvxCommand DoItemSelectCommand
        {
            get
            {
                // A new command instance is created on every read of the property.
                return new MvxCommand<BirthdayRecord>((item) =>
                {
                    SelectedRecord = item;
                    ShowShareMessage(item);
                });
            }
        }

        private void ShowShareMessage(BirthdayRecord item)
        {
            // Publishes with this view model as sender so the view can open the share details.
            Messenger.Publish(new ShowDetailMessage(this));
        }

        #endregion commands

        #region ShareTask
        /// <summary>
        /// Appends " - signature" only when the signature has visible text; otherwise the plain
        /// greeting is used.
        /// </summary>
        public void GenerateSummary()
        {
            string sms =
                $"Wishing you a day that is as special in every way as you are. Happy Birthday!!!";

            if (!string.IsNullOrWhiteSpace(_generalSetting.SmsSignature))
            {
                sms += $" - {_generalSetting.SmsSignature}";
            }
            Sms = sms;
        }

        /// <summary>
        /// Refreshing reruns the full validation and rebuild with the current dates.
        /// </summary>
        public override void Refresh() => GenerateReportAsync();

        /// <summary>
        /// Sms stays null until GenerateSummary has run, through ShowSummarizedMessage or a direct
        /// call. The share task is resolved from the MvvmCross container on each call.
        /// </summary>
        public void ShareMessage()
        {
            var task = Mvx.Resolve<IMvxShareTask>();
            task.ShareShort(Sms);
        }
        #endregion
    }
}
