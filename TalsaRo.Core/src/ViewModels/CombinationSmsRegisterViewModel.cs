/*
 * Lists combination records a page at a time from the combination service, filtered by search text
 * on the person's name and shown through an observable collection. The search setter, delete and
 * the saved-message handler share the paging state (page index, page size, load-more flag), and
 * each resets it through FilterList before reloading the first page. Commands open an item's own
 * editor, open report screens when a record is selected, or open a promotional SMS picker; a
 * SelectedMessage from that picker then opens the picked SMS's editor for a new record. Deletion
 * asks for confirmation first and reloads the list afterwards.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using Acr.UserDialogs;
using System;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System.Collections.ObjectModel;


namespace TalsaRo.Core.ViewModels
{
    public class CombinationSmsRegisterViewModel : BaseViewModel
    {
        /// <summary>
        /// Zero-based index of the next page to fetch; it advances only when a full page comes
        /// back.
        /// </summary>
        private int _pageIndex;
        private MvxSubscriptionToken _mvxMessageTokenTransactionSaved;
        private MvxSubscriptionToken _mvxMessageTokenSelectedMessage;
        private ICombinationSmsService _service;
        private PromotionalSms _promotionalSms = null;
        private IPromotionalSmsService _promotionalSmsService;
        private readonly IMvxNavigationService _navigationService;

        public CombinationSmsRegisterViewModel()
        {
            // The tokens are kept in fields because the MvvmCross messenger keeps a subscription
            // alive only while its token is referenced.
            this._mvxMessageTokenTransactionSaved = Messenger.Subscribe<TransactionSavedMessage>((msg) => CombinationSavedMessageReceived(msg));
            this._mvxMessageTokenSelectedMessage = Messenger.Subscribe<SelectedMessage>((msg) => this.SelectedMessageReceived(msg));
            _service = Mvx.IoCProvider.Resolve<ICombinationSmsService>();
            _promotionalSmsService = Mvx.IoCProvider.Resolve<IPromotionalSmsService>();
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        #region ----------- Private Variable ------


        private string _searchValue;
        private ObservableCollection<CombinationRecord> _items;
        /// <summary>
        /// Starts at 10 and grows to the largest size a load-more request asks for; it never
        /// shrinks.
        /// </summary>
        private int _pageSize = 10;
        private bool _canLoadMore = true;

        #endregion


        #region ------------ Properties --------------------

        public string SearchValue
        {
            get
            {
                return _searchValue;
            }
            set
            {
                _searchValue = value;
                // Every assignment, even of the same text, clears the list and reloads from the
                // first page before change notification is raised.
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }

        public ObservableCollection<CombinationRecord> Items
        {
            // Created on first read, so callers never see a null collection.
            get { return _items ?? (_items = new ObservableCollection<CombinationRecord>()); }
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
                return new MvxCommand<CombinationRecord>((item) =>
                {
                    var id = item.Combination.Id.ToString();
                    // Opens the editor type stored on the item's promotional SMS and passes the
                    // combination id as a non-empty string, unlike the empty Id that
                    // SelectedMessageReceived sends.
                    _navigationService.Navigate(item.Combination.PromotionalSms.ViewModelType, new { CombinationType = item.Combination.PromotionalSms.CombinationId, Id = id, PromotionalSmsId = item.Combination.PromotionalSms.Id });
                });
            }
        }

        private MvxCommand<int> _loadMoreCommand;
        public IMvxCommand LoadMoreCommand
        {
            get
            {
                return _loadMoreCommand ??
                       (_loadMoreCommand = new MvxCommand<int>(param => ExecuteLoadMoreCommand(param)));
            }
        }

        /// <summary>
        /// Fetches the next page with the current filter and appends it to Items. Example: with
        /// page size 10 and 23 matches, successive calls return 10, 10 and 3 rows; the short third
        /// page stops further loading, and the index stays at 2.
        /// </summary>
        private void ExecuteLoadMoreCommand(int pageSize)
        {

            if (!_canLoadMore)
            {
                return;
            }

            // A larger requested size restarts from page zero with an empty list, so pages are not
            // mixed under different page boundaries; a smaller requested size is ignored.
            if (_pageSize < pageSize)
            {
                _pageSize = pageSize;
                Items.Clear();
                _pageIndex = 0;
            }

            var plans = _service.FindAllStartingWith(WhereSql(), OrderBySql(), _pageIndex, _pageSize);

            // A short page, including an empty one, marks the end of the data; only FilterList
            // turns loading back on.
            if (plans.Count < _pageSize)
            {
                _canLoadMore = false;
            }
            else
            {
                _pageIndex = _pageIndex + 1;
            }

            foreach (var plan in plans)
            {
                Items.Add(new CombinationRecord() { Combination = plan });
            }
        }

        public bool CanLoadMore

        {
            get { return _canLoadMore; }
            set
            {
                _canLoadMore = value;
                RaisePropertyChanged(() => CanLoadMore);
            }
        }
      
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }
        #endregion


        #region ------------- Commands ------------

        private bool _isBusy;
        private IMvxCommand _addCommand;

        public IMvxCommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new MvxCommand(() => ExecuteAddCommand()));
            }
        }

        /// <summary>
        /// Resets paging to page zero and reloads with the current page size; it runs after search
        /// changes, saves and deletes.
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
            get
            {
                return new MvxCommand(() => ExecuteReportCommand());
            }
        }

        public IMvxCommand MultiPlanReportCommand
        {
            get
            {
                return new MvxCommand(() => ExecuteMultiPlanReportCommand());
            }
        }

        /// <summary>
        /// Returns the id of the first selected item as text, or an empty string when nothing is
        /// selected.
        /// </summary>
        private string SelectedCombination()
        {
            // Id is an object, so an empty selection yields null instead of a default id.
            var selectedId = _items.Where(x => x.Selected)
                .Select(x => x.Combination.Id)
                .FirstOrDefault();
            if (selectedId != null)
            {
                return selectedId.ToString();
            }
            return string.Empty;
        }

        protected void ExecuteAddCommand()
        {
            // Clears any earlier pick before the promotional SMS picker opens in search mode.
            this._promotionalSms = null;
            _navigationService.Navigate<PromotionalSmsRegisterViewModel, RegisterMode>(RegisterMode.Search);
        }

        protected void ExecuteReportCommand()
        {
            var combinationId = SelectedCombination();
            // The report screen opens only when a record is selected, and it receives that
            // record's id.
            if (!string.IsNullOrWhiteSpace(combinationId))
            {
                _navigationService.Navigate<CombinationReportViewModel, string>(combinationId);
            }
        }

        protected void ExecuteMultiPlanReportCommand()
        {
            var combinationId = SelectedCombination();
            if (!string.IsNullOrWhiteSpace(combinationId))
            {
                // The selection only decides whether navigation happens; the settings screen
                // receives the data-entry type, not the id.
                _navigationService.Navigate<QuotationReportSettingViewModel, DataEntryType>(DataEntryType.Combination);
            }
        }

        public IMvxCommand DeleteCommand
        {
            get
            {
                return new MvxCommand(() => ExecuteDeleteCommand());
            }
        }

        private void ExecuteDeleteCommand()
        {
            // Collects the selected combinations; the confirmation callback uses this same list.
            var planList = _items.Where(x => x.Selected)
                .Select(x => x.Combination).ToList();
            if (planList != null)
            {
                var config = new ConfirmConfig
                {
                    Message = string.Format("Delete {0} Record(s) ?", planList.Count),
                    OkText = "Yes",
                    CancelText = "No",
                    Title = "Confirm",
                    OnAction = x =>
                    {
                        // Runs only on Yes. It deletes the whole batch, publishes a text message
                        // with the count, and then reloads from page zero.
                        if (x)
                        {
                            _service.Delete(planList);
                            Messenger.Publish(new TextMessage(this, string.Format("{0} Records(s) deleted successfully", planList.Count)));
                            FilterList();
                        }
                    }
                };

                UserDialogs.Instance.Confirm(config);
            }
        }
  
        /// <summary>
        /// Any saved transaction refreshes the list from the first page.
        /// </summary>
        private void CombinationSavedMessageReceived(TransactionSavedMessage msg)
        {
            FilterList();
        }

        private void SelectedMessageReceived(SelectedMessage msg)
        {
            // Handles only selections sent by the promotional SMS picker, and treats IntValue as
            // the SMS id.
            if (msg.Sender is PromotionalSmsRegisterViewModel viewModel)
            {
                _promotionalSms = _promotionalSmsService.FindById(msg.IntValue);
                // Nothing happens when the id matches no SMS or the SMS has no editor type.
                if (_promotionalSms != null && _promotionalSms.ViewModelType != null)
                {
                    _navigationService.Navigate(_promotionalSms.ViewModelType, new { CombinationType = _promotionalSms.CombinationId, Id = string.Empty, PromotionalSmsId = _promotionalSms.Id });
                }
            }
        }

        #endregion


        /// <summary>
        /// Builds the SQL filter. It always keeps only combinations with a positive promotional SMS
        /// id, and it adds a name match when search text is present. Single quotes are doubled, so
        /// a search for O'Neil becomes like '%O''Neil%'.
        /// </summary>
        private string WhereSql()
        {
            const string text = " Combination.PromotionalSmsId > 0 ";

            if (string.IsNullOrWhiteSpace(SearchValue))
            {
                return text;
            }

            return text + " and Person.Name like '%" + SearchValue.Replace("'", "''") + "%'";

        }

        /// <summary>
        /// Returns no ordering clause, so the service decides the row order.
        /// </summary>
        private string OrderBySql()
        {
            return string.Empty;
        }
    }
}
