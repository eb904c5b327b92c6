/*
 * Lists the saved combinations for one plan type, which navigation supplies through Prepare, and
 * fetches them from ICombinationService in pages using a filter built from the plan id and the
 * search text. ExecuteLoadMoreCommand adds one page per call and moves _pageIndex forward until a
 * short page turns paging off. FilterList clears the items, resets the page index and paging flag,
 * and reloads from page zero; a search change, a confirmed delete and every
 * TransactionSavedMessage all run it. The select, add, report and delete commands work from the
 * records' Selected flags or from the plan type, and navigate to the matching editor or report
 * view model. Prepare must run before any load, because the filter, the title and the routing all
 * read _combinationType.
 */
using Acr.UserDialogs;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class CombinationRegisterViewModel : BaseViewModel<CombinationType>
    {
        /// <summary>
        /// Zero-based index of the next page to fetch; it advances only after a full page comes
        /// back.
        /// </summary>
        int _pageIndex = 0;
        /// <summary>
        /// Grows only when ExecuteLoadMoreCommand is called with a larger size; a smaller request
        /// leaves it unchanged.
        /// </summary>
        int _pageSize = 10;
        /// <summary>
        /// Holding the token in a field keeps the MvvmCross subscription alive for as long as this
        /// view model lives.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenTransactionSaved;
        private CombinationType _combinationType;
        private ICombinationService _service;
        private readonly IMvxNavigationService _navigationService;
        string _searchValue;
        private ObservableCollection<CombinationRecord> _items;
        private MvxCommand<int> _loadMoreCommand;
        /// <summary>
        /// Starts true so the first load runs, and is cleared once a page returns fewer rows than
        /// _pageSize.
        /// </summary>
        private bool _canLoadMore = true;
        private bool _isBusy;
        private IMvxCommand _addCommand;

        public CombinationRegisterViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            // Each saved transaction of any kind reloads the list from page zero through
            // CombinationSavedMessageReceived.
            _mvxMessageTokenTransactionSaved = Messenger.Subscribe<TransactionSavedMessage>((msg) =>
            {
                CombinationSavedMessageReceived(msg);
            });
            _service = Mvx.IoCProvider.Resolve<ICombinationService>();
        }
        /// <summary>
        /// MvvmCross passes the navigation parameter here, so the plan type is set before the view
        /// binds or loads.
        /// </summary>
        public override void Prepare(CombinationType combinationtype)
        {
            _combinationType = combinationtype;
        }
        public string CombinationName
        {
            get
            {
                return CombinationType2Name(_combinationType);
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
                // The store and reload happen before the change notice, so every new search value
                // runs a fresh query with the new filter.
                _searchValue = value;
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }
        public ObservableCollection<CombinationRecord> Items
        {
            get
            {
                // Created on first read so bindings and Clear/Add calls never see null.
                return _items ?? (_items = new ObservableCollection<CombinationRecord>());
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public ICommand DoItemSelectCommand
        {
            get
            {
                // A new command is built on each read; the record's Id goes as the string Key and
                // the plan type picks the target view model.
                return new MvxCommand<CombinationRecord>(item =>
                {
                    string key = item.Combination.Id.ToString();
                    if (_combinationType == CombinationType.Retirement814 ||
                        _combinationType == CombinationType.Retirement815)
                    {
                        _navigationService.Navigate<RetirementViewModel, CombinationViewModelParam>(new CombinationViewModelParam
                        {
                            CombinationType = _combinationType,
                            Key = key
                        });
                    }
                    else if (_combinationType == CombinationType.ChildCare833)
                    {
                        _navigationService.Navigate<ChildCareViewModel, CombinationViewModelParam>(new CombinationViewModelParam
                        {
                            CombinationType = _combinationType,
                            Key = key
                        });
                    }
                    else if (_combinationType == CombinationType.FreeInsurance823
                        || _combinationType == CombinationType.FourTimesReturn817
                        || _combinationType == CombinationType.SixTimesReturn817
                        || _combinationType == CombinationType.RegularIncomeAfter13Year
                        || _combinationType == CombinationType.RegularIncomeAfter16Year)
                    {
                        _navigationService.Navigate<RegularIncomeAfter16YearViewModel, CombinationViewModelParam>(new CombinationViewModelParam
                        {
                            CombinationType = _combinationType,
                            Key = key
                        });
                    }
                    else
                    {
                        _navigationService.Navigate<RetirementViewModel, CombinationViewModelParam>(new CombinationViewModelParam
                        {
                            CombinationType = _combinationType,
                            Key = key
                        });
                    }
                });
            }
        }

        public IMvxCommand LoadMoreCommand
        {
            // Created once; the int argument is the page size the view asks for.
            get => _loadMoreCommand ?? (_loadMoreCommand = new MvxCommand<int>(param =>
         {
             ExecuteLoadMoreCommand(param);
         }));
        }
        /// <summary>
        /// Appends the next page to Items, or does nothing once paging has stopped.
        /// </summary>
        void ExecuteLoadMoreCommand(int pageSize)
        {
            if (!_canLoadMore)
            {
                return;
            }
            if (_pageSize < pageSize)
            {
                //if pageSize parameter increased, we should update our value;
                _pageSize = pageSize;
                // Rows fetched under the old size are dropped and paging restarts at page 0, so
                // the page offsets match the new size.
                Items.Clear();
                _pageIndex = 0;
            }
            // The filter text carries both the plan id and the search text; page index and size
            // select the slice.
            var result = _service
                    .FindAllStartingWith(
                    WhereSql(),
                    string.Empty,
                        _pageIndex,
                        _pageSize);
            // With _pageSize 10, a result of 10 rows moves _pageIndex to the next page; a result
            // of 7 (or 0) sets _canLoadMore false, and later calls return early until FilterList
            // sets it back.
            if (result.Count < _pageSize)
            {
                _canLoadMore = false;
            }
            else
            {
                _pageIndex++;
            }
            foreach (var item in result)
            {
                Items.Add(new CombinationRecord
                {
                    Combination = item
                });
            }
        }
        public bool CanLoadMore
        {
            // The private methods write _canLoadMore directly, so their changes raise no notice
            // through this property.
            get => _canLoadMore;
            set
            {
                _canLoadMore = value;
                RaisePropertyChanged(() => CanLoadMore);
            }
        }
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public IMvxCommand AddCommand => _addCommand ?? (_addCommand = new MvxCommand(ExecuteAddCommand));

        /// <summary>
        /// Order matters: the index and flag must be reset before loading, or the early return and
        /// the old offset would skip the first page.
        /// </summary>
        private void FilterList()
        {
            Items.Clear();
            _pageIndex = 0;
            _canLoadMore = true;
            ExecuteLoadMoreCommand(_pageSize);
        }

        public IMvxCommand ReportCommand
        {
            get { return new MvxCommand(ExecuteReportCommand); }
        }
        public IMvxCommand MultiPlanReportCommand
        {
            get { return new MvxCommand(ExecuteMultiPlanReportCommand); }
        }
        /// <summary>
        /// Returns the Id of the first selected record as a string; it returns an empty string only
        /// when that value is null.
        /// </summary>
        string SelectedCombination()
        {
            object code = _items.Where(x => x.Selected)
                .Select(x => x.Combination.Id).FirstOrDefault();
            if (code != null)
            {
                return code.ToString();
            }
            return String.Empty;
        }
        /// <summary>
        /// Opens the editor for the plan type with an empty Key instead of a record Id; plan types
        /// outside these three groups open nothing.
        /// </summary>
        protected void ExecuteAddCommand()
        {
            if (_combinationType == CombinationType.Retirement814 ||
                _combinationType == CombinationType.Retirement815)
            {
                _navigationService.Navigate<RetirementViewModel, CombinationViewModelParam>(new CombinationViewModelParam
                {
                    CombinationType = _combinationType,
                    Key = string.Empty
                });
            }
            else if (_combinationType == CombinationType.ChildCare833)
            {
                _navigationService.Navigate<ChildCareViewModel, CombinationViewModelParam>(new CombinationViewModelParam
                {
                    CombinationType = _combinationType,
                    Key = string.Empty
                });
            }
            else if (_combinationType == CombinationType.FreeInsurance823
                || _combinationType == CombinationType.FourTimesReturn817
                || _combinationType == CombinationType.SixTimesReturn817
                || _combinationType == CombinationType.RegularIncomeAfter13Year
                || _combinationType == CombinationType.RegularIncomeAfter16Year)
            {
                _navigationService.Navigate<RegularIncomeAfter16YearViewModel, CombinationViewModelParam>(new CombinationViewModelParam
                {
                    CombinationType = _combinationType,
                    Key = string.Empty
                });
            }
        }

        /// <summary>
        /// Opens the report for the first selected record; nothing happens when the selection
        /// yields an empty or blank code.
        /// </summary>
        protected void ExecuteReportCommand()
        {
            var code = SelectedCombination();
            if (!string.IsNullOrWhiteSpace(code))
            {
                _navigationService.Navigate<CombinationReportViewModel, string>(code);
            }
        }

        /// <summary>
        /// The selection only decides whether navigation happens; the settings view receives
        /// DataEntryType.Combination, not the code.
        /// </summary>
        protected void ExecuteMultiPlanReportCommand()
        {
            var code = SelectedCombination();
            if (!string.IsNullOrWhiteSpace(code))
            {
                _navigationService.Navigate<QuotationReportSettingViewModel,
                        DataEntryType>(DataEntryType.Combination);
            }
        }
        /// <summary>
        /// The Task from the async method is discarded, so the command returns before the user
        /// answers the dialog.
        /// </summary>
        public IMvxCommand DeleteCommand => new MvxCommand(() => { ExecuteDeleteCommand(); });
        private async Task ExecuteDeleteCommand()
        {
            // Collects every selected record, not just the first; with nothing selected the list
            // is empty and the dialog shows a count of 0.
            var combinationList = _items.Where(x => x.Selected).Select(x => x.Combination).ToList();
            if (combinationList != null)
            {
                var msg = new ConfirmConfig()
                {
                    Message = string.Format("Delete {0} Records(s)", combinationList.Count),
                    OkText = "Yes",
                    CancelText = "No",
                    Title = "Confirm",
                    OnAction = (e) =>
                    {
                        // Only a Yes answer deletes the records, announces the count through a
                        // TextMessage and reloads the list, so deleted rows disappear.
                        if (e)
                        {
                            _service.Delete(combinationList);
                            Messenger.Publish(new TextMessage(this, string.Format("{0} Records(s) deleted successfully", combinationList
                                .Count)));
                            FilterList();
                        }
                    }
                };
                UserDialogs.Instance.Confirm(msg);
            }
        }
        /// <summary>
        /// The message content is ignored; any saved transaction triggers a full reload.
        /// </summary>
        private void CombinationSavedMessageReceived(TransactionSavedMessage msg)
        {
            FilterList();
        }
        /// <summary>
        /// Builds the filter: the plan type's integer value, plus a Person.Name match when the
        /// search is not blank.
        /// </summary>
        string WhereSql()
        {
            string sqlWhere = string.Format(" Combination.CombinationPlanId == {0} ", (int)_combinationType);
            if (!string.IsNullOrWhiteSpace(SearchValue))
            {
                // Single quotes are doubled, so a search of O'Neil adds " and Person.Name like
                // '%O''Neil%' ".
                sqlWhere += string.Format(" and Person.Name like '%{0}%' ", SearchValue.Replace("'", "''"));
            }
            return sqlWhere;
        }
        /// <summary>
        /// Maps the plan type to the title shown in CombinationName; both regular income types
        /// share one label, and any type not listed gives an empty string.
        /// </summary>
        string CombinationType2Name(CombinationType combinationType)
        {
            string value = string.Empty;
            switch (combinationType)
            {
                case CombinationType.Retirement814:
                    value = "Dream Retirement";
                    break;
                case CombinationType.Retirement815:
                    value = "Happy Retirement";
                    break;
                case CombinationType.FourTimesReturn817:
                    value = "4 Times Return";
                    break;
                case CombinationType.SixTimesReturn817:
                    value = "6 Times Return";
                    break;
                case CombinationType.RegularIncomeAfter13Year:
                    value = "Regular Income";
                    break;
                case CombinationType.RegularIncomeAfter16Year:
                    value = "Regular Income";
                    break;
                case CombinationType.FreeInsurance823:
                    value = "Free Insurance";
                    break;
                case CombinationType.ChildCare833:
                    value = "Child Care";
                    break;
            }
            return value;
        }
        public ICommand DisplaySettingCommand
        {
            get
            {
                // Opens the same settings view as the multi-plan report, without needing any
                // selection.
                return new MvxCommand(DisplaySetting);
            }
        }
        private void DisplaySetting()
        {
            _navigationService.Navigate<QuotationReportSettingViewModel,
                    DataEntryType>(DataEntryType.Combination);
        }
    }
}
