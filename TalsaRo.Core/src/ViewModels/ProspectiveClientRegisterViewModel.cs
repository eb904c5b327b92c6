/*
 * Shows a searchable, paged list of prospective clients, and either opens a record for editing or
 * hands its id back to a caller, depending on the mode given to Prepare. ExecuteLoadMoreCommand
 * appends one page at a time from the service, using _pageIndex and _pageSize, and stops once a
 * page comes back short. FilterList resets paging and reloads from the first page. It runs when
 * the search text changes, after a delete, and on every ProspectiveClientSavedMessage. Delete
 * removes the records flagged Selected after a Yes/No confirmation.
 */
using System;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Services;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.ViewModels
{
    public class ProspectiveClientRegisterViewModel : BaseViewModel<RegisterMode>
    {
        private IProspectiveClientService _prospectiveClientService;

        private int _pageIndex;
        private MvxSubscriptionToken _mvxMessageTokenProspectiveClientSaved;
        private readonly IMvxNavigationService _navigationService;
        private string _searchValue;

        private int _pageSize = 20;

        private ObservableCollection<ProspectiveClientRecord> _items;

        private MvxCommand<int> _loadMoreCommand;
        private bool _isBusy;
        private IMvxCommand _addCommand;
        private RegisterMode _registerMode = RegisterMode.DataEntry;
        private bool _canLoadMore = true;

        public ProspectiveClientRegisterViewModel(
            IProspectiveClientService prospectiveClientService, IMvxNavigationService navigationService)
        {
            _prospectiveClientService = prospectiveClientService;
            _navigationService = navigationService;
            // MvvmCross holds subscriptions weakly by default, so the token is kept in a field to
            // keep this reload-on-save subscription alive as long as the view model.
            _mvxMessageTokenProspectiveClientSaved = Messenger.Subscribe<ProspectiveClientSavedMessage>(msg => FilterList());
        }

        public override void Prepare(RegisterMode parameter)
        {
            // Until Prepare runs, the mode stays at its DataEntry default, so item selection opens
            // the detail view.
            _registerMode = parameter;
        }

        public string SearchValue
        {
            get => _searchValue;
            set
            {
                _searchValue = value;
                // The reload happens before the change notification, and empty or whitespace text
                // reloads with no Where clause.
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }

        public ObservableCollection<ProspectiveClientRecord> Items
        {
            // Created on first read so Clear and Add calls never meet a null collection.
            get => _items ?? (_items = new ObservableCollection<ProspectiveClientRecord>());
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
                // In Select mode the id is published before closing, so a subscriber gets the
                // chosen record while this view model is still open. Any other mode does nothing.
                return new MvxCommand<ProspectiveClientRecord>(item =>
                {
                    var encodedId = item.ProspectiveClient.Id.ToString();

                    if (_registerMode == RegisterMode.DataEntry)
                    {
                        _navigationService.Navigate<ProspectiveClientViewModel, string>(encodedId);
                    }
                    else if (_registerMode == RegisterMode.Select)
                    {
                        Messenger.Publish(new SelectedMessage(this, nameof(ProspectiveClientRegisterViewModel), encodedId));
                        _navigationService.Close(this);
                    }
                });
            }
        }
        
        public IMvxCommand LoadMoreCommand
        {
            get { return _loadMoreCommand ?? (_loadMoreCommand = new MvxCommand<int>(param => ExecuteLoadMoreCommand(param))); }
        }

        /// <summary>
        /// The int argument is a requested page size, not a page number.
        /// </summary>
        private void ExecuteLoadMoreCommand(int pageSize)
        {
            if (!_canLoadMore)
            {
                return;
            }
            // The page size can only grow. A request for 10 when the size is 20 still fetches 20,
            // and a larger one reloads from page zero, which keeps page offsets consistent.
            if (_pageSize < pageSize)
            {
                _pageSize = pageSize;
                Items.Clear();
                _pageIndex = 0;
            }

            // Example: with a size of 20, a full page of 20 rows moves the index from 0 to 1. A
            // later page of 7 rows clears _canLoadMore, and every following call returns early
            // until FilterList sets it again.
            var prospectiveClients = _prospectiveClientService.FindAllStartingWith(WhereSql(), OrderBySql(), _pageIndex, _pageSize);
            // An empty result also counts as short, so a search with no matches ends paging at
            // once.
            if (prospectiveClients.Count < _pageSize)
            {
                _canLoadMore = false;
            }
            else
            {
                _pageIndex = _pageIndex + 1;
            }

            foreach (var item in prospectiveClients)
            {
                Items.Add(new ProspectiveClientRecord { ProspectiveClient = item });
            }
        }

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

        public IMvxCommand AddCommand
        {
            get { return _addCommand ?? (_addCommand = new MvxCommand(() => ExecuteAddCommand())); }
        }

        private void ExecuteAddCommand()
        {
            _navigationService.Navigate<ProspectiveClientViewModel, string>("");
        }

        private void FilterList()
        {
            // _canLoadMore is reset as well, because a list that had reached its end would
            // otherwise never reload. The current _pageSize is passed, so the page-size growth
            // branch does not run here.
            Items.Clear();

            _pageIndex = 0;
            _canLoadMore = true;

            ExecuteLoadMoreCommand(_pageSize);
        }

        public IMvxCommand DeleteCommand
        {
            get { return new MvxCommand(() => Delete()); }
        }

        private void Delete()
        {
            // The selection is captured before the dialog opens, and the confirmation callback
            // deletes exactly this snapshot.
            var prospectiveClients = _items.Where(x => x.Selected).Select(x => x.ProspectiveClient).ToList();
            if (prospectiveClients != null)
            {
                var confirmConfig = new ConfirmConfig
                {
                    Message = $"Delete {prospectiveClients.Count} Record(s) ?",
                    OkText = "Yes",
                    CancelText = "No",
                    OnAction = x =>
                    {
                        // The list is reloaded only after the service delete succeeds. On failure
                        // the alert is shown and the current items stay as they are.
                        if (x)
                        {
                            try
                            {
                                _prospectiveClientService.Delete(prospectiveClients);
                                Messenger.Publish(new TextMessage(this, $"{prospectiveClients.Count} Records(s) deleted successfully"));
                                FilterList();
                            }
                            catch (Exception e)
                            {
                                UserDialogs.Instance.Alert($"Error while deleting records. ({e.Message})");
                            }
                        }
                    }
                };
                UserDialogs.Instance.Confirm(confirmConfig);
            }
        }

        private string WhereSql()
        {
            if (string.IsNullOrWhiteSpace(SearchValue))
            {
                return string.Empty;
            }

            // Single quotes are doubled so the text stays inside the SQL literal. For example, a'b
            // becomes Name like '%a''b%'.
            return $"Name like '%{SearchValue.Replace("'", "''")}%'";
        }

        private string OrderBySql()
        {
            // Every page request passes an empty ordering clause.
            return string.Empty;
        }
    }

}
