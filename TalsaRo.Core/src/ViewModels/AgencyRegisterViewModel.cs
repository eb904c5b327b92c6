/*
 * Lists agency records a page at a time, filtered by a name search, and either opens the tapped
 * agency for editing or hands its key back to the caller, depending on the mode given to Prepare.
 * The paging state (_pageIndex, _pageSize and CanLoadMore) is shared by LoadMoreCommand and
 * FilterList. FilterList resets that state and reloads from page 0. It runs on every search
 * change, after a delete, and whenever a TransactionSavedMessage arrives. Deleting acts on the
 * records flagged Selected, after a yes/no prompt.
 */
using System;
using System.Windows.Input;

using Acr.UserDialogs;

using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.ViewModels
{
    public class AgencyRegisterViewModel : BaseViewModel<RegisterMode>
    {

        IAgencyService _agencyService;
        /// <summary>
        /// _pageIndex is the next page to fetch. _pageSize is the number of rows asked for per
        /// query, and it can only grow.
        /// </summary>
        int _pageIndex = 0, _pageSize = 20;

        MvxSubscriptionToken _mvxMessageTokenTransactionSaved;

        private readonly IMvxNavigationService _navigationService;

        public AgencyRegisterViewModel(IAgencyService agencyService,
           IMvxNavigationService navigationService)
        {
            _agencyService = agencyService;
            _navigationService = navigationService;

            // MvvmCross keeps a subscription only while its token is referenced, so the token is
            // held in a field for the life of the view model.
            _mvxMessageTokenTransactionSaved = Messenger.Subscribe<TransactionSavedMessage>(
            (msg) =>
            {
                AgencySavedMessageReceived(msg);
            });
        }

        /// <summary>
        /// Stays DataEntry if Prepare is never called.
        /// </summary>
        RegisterMode _registerMode = RegisterMode.DataEntry;
        public override void Prepare(RegisterMode parameter)
        {
            _registerMode = parameter;
        }

        string _searchValue;
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                _searchValue = value;
                // The query runs synchronously, before the change notification is raised.
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }

        ObservableCollection<AgencyRecord> _items;
        public ObservableCollection<AgencyRecord> Items
        {
            get { return _items ?? (_items = new ObservableCollection<AgencyRecord>()); }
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
                return new MvxCommand<AgencyRecord>(item =>
                {
                    // The key is the agency Id as a string. DataEntry opens the editor. Select
                    // publishes the key, tagged with this class name, and closes this view. Any
                    // other mode does nothing.
                    string selectedKey = item.Agency.Id.ToString();
                    if (_registerMode == RegisterMode.DataEntry)
                    {
                        _navigationService.Navigate<AgencyViewModel, string>(selectedKey);
                    }
                    else
                    {
                        if (_registerMode == RegisterMode.Select)
                        {
                            //close modal and send selected key
                            Messenger.Publish(new SelectedMessage(this, nameof(AgencyRegisterViewModel), selectedKey));
                            _navigationService.Close(this);
                        }
                    }
                });
            }
        }

        MvxCommand<int> _loadMoreCommand;
        public IMvxCommand LoadMoreCommand
        {
            get
            {
                return _loadMoreCommand ?? (_loadMoreCommand = new MvxCommand<int>((param) => ExecuteLoadMoreCommand(param)));
            }
        }

        /// <summary>
        /// pageSize comes from the view. If the view asks for more rows than the current size, the
        /// new size is adopted and the list restarts at page 0, since the page index counted pages
        /// of the old size. For example, at size 20 with index 2, a request for 30 clears the list
        /// and fetches page 0 of 30.
        /// </summary>
        private void ExecuteLoadMoreCommand(int pageSize)
        {
            // Once a short page has been seen, further calls do nothing until FilterList sets
            // CanLoadMore back to true.
            if (!_canLoadMore)
            {
                return;
            }

            if (_pageSize < pageSize)
            {
                _pageSize = pageSize;
                if (_pageIndex > 0)
                {
                    Items.Clear();
                    _pageIndex = 0;
                }
            }

            IList<Entities.Agency> entities = _agencyService.FindAllStartingWith(WhereSql(),
                OrderBySql(), _pageIndex, _pageSize);

            // A short page means the query ran out of rows, so paging stops. A full page moves the
            // index on. With a size of 20, a page of 20 rows leads to page 1 next, and a page of 7
            // ends paging. This sets the property, so a CanLoadMore change notification is
            // raised.
            if (entities.Count < _pageSize)
            {
                CanLoadMore = false;
            }
            else
            {
                _pageIndex++;
            }

            foreach (Entities.Agency item in entities)
            {
                Items.Add(new AgencyRecord() { Agency = item });
            }
        }

        bool _canLoadMore = true;
        public bool CanLoadMore
        {
            get { return _canLoadMore; }
            set
            {
                _canLoadMore = value;
                RaisePropertyChanged(() => CanLoadMore);
            }
        }

        bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }
        IMvxCommand _addCommand;

        public IMvxCommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new MvxCommand(() => ExecuteAddCommand()));
            }
        }

        /// <summary>
        /// Setting CanLoadMore back to true is required, because ExecuteLoadMoreCommand returns at
        /// once while it is false.
        /// </summary>
        void FilterList()
        {
            Items.Clear();
            _pageIndex = 0;
            CanLoadMore = true;
            ExecuteLoadMoreCommand(_pageSize);
        }

        string SelectedAgency()
        {
            // Returns the string form of the first Selected record's Id.
            object selectedAgency = (_items.Where(x => x.Selected == true).Select(x => x.Agency.Id)).FirstOrDefault();
            if (selectedAgency != null)
            {
                return selectedAgency.ToString();
            }

            return string.Empty;
        }

        protected void ExecuteAddCommand()
        {
            // An empty key makes AgencyViewModel.Prepare start a new agency.
            _navigationService.Navigate<AgencyViewModel, string>("");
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
            // Gathers the flagged rows once, so both the prompt and the success message report the
            // same count.
            List<Entities.Agency> agencys = _items.Where(x => x.Selected == true).Select(x => x.Agency).ToList();
            if (agencys != null)
            {
                ConfirmConfig configDeleteAgency = new ConfirmConfig
                {
                    Message = $"Delete {agencys.Count} Record(s) ?",
                    OkText = "Yes",
                    CancelText = "No",
                    OnAction = (x) =>
                    {
                        // x is true when the user taps Yes. No disables the delete entirely.
                        if (x)
                        {
                            try
                            {
                                _agencyService.Delete(agencys);

                                Messenger.Publish(new TextMessage(this, $"{agencys.Count} Records(s) deleted successfully"));
                                // The list is reloaded only after a successful delete. On failure
                                // an alert is shown and the rows stay as they are.
                                FilterList();
                            }
                            catch (Exception ex)
                            {
                                UserDialogs.Instance.Alert($"Error while deleting records. ({ex.Message})");
                            }
                        }
                    }
                };
                UserDialogs.Instance.Confirm(configDeleteAgency);
            }
        }

        private void AgencySavedMessageReceived(TransactionSavedMessage msg)
        {
            // Any saved transaction triggers a reload from page 0, whichever agency it concerns.
            FilterList();
        }

        string WhereSql()
        {
            // A blank search yields an empty clause, so every agency is queried. Otherwise single
            // quotes are doubled: O'Hara becomes Name like '%O''Hara%'.
            if (string.IsNullOrWhiteSpace(SearchValue))
            {
                return string.Empty;
            }
            else
            {
                return $"Name like '%{SearchValue.Replace("'", "''")}%'";
            }
        }

        /// <summary>
        /// No ordering is requested, so rows come in whatever order FindAllStartingWith uses for an
        /// empty clause.
        /// </summary>
        string OrderBySql()
        {
            return string.Empty;
        }
    }
}
