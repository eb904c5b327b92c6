/*
 * Backs a searchable, paged list of family names loaded from the mini-policy service, where the
 * user either browses for a family or types a new one. Setting SearchValue clears the list and
 * reloads it from the first page, and LoadMoreCommand appends further pages; both paths share
 * _pageIndex, _pageSize and _canLoadMore. Init sets the mode. Only Browse mode lets picking an
 * item publish a SelectedMessage and close the view, while SaveCommand publishes the typed search
 * text.
 */
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class FamilyRegisterViewModel : BaseViewModel
    {
        private IMiniPolicyService _service;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Rows per request. It grows when LoadMoreCommand asks for a larger page and is never
        /// reduced.
        /// </summary>
        private int _pageSize = 10;
        /// <summary>
        /// Zero-based page to request next. It advances only after a full page comes back.
        /// </summary>
        private int _pageIndex;

        private string _searchValue;
        private RegisterMode _registerMode = RegisterMode.DataEntry;
        private ObservableCollection<StringRecord> _items;
        private MvxCommand<int> _loadMoreCommand;
        private bool _isBusy;
        private bool _canLoadMore = true;

        public FamilyRegisterViewModel(IMiniPolicyService miniPolicyService, IMvxNavigationService navigationService)
        {
            _service = miniPolicyService;
            _navigationService = navigationService;
        }

        public void Init(RegisterMode registerMode)
        {
            _registerMode = registerMode;
        }

        public string SearchValue
        {
            get => _searchValue;
            set
            {
                _searchValue = value;
                // The field is assigned before FilterList, so the reload queries the new text.
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }

        public ObservableCollection<StringRecord> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ObservableCollection<StringRecord>();
                }

                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public ICommand DoItemSelectCommand => new MvxCommand<StringRecord>((item) =>
        {
            // Only Browse mode reaches the publish. In DataEntry mode, tapping an item does
            // nothing.
            if (_registerMode != RegisterMode.DataEntry && _registerMode == RegisterMode.Browse)
            {
                Messenger.Publish(new SelectedMessage(this, "FamilyRegister", item.Caption, 0));
                _navigationService.Close(this);
            }
        });

        public ICommand SaveCommand => new MvxCommand<StringRecord>((item) =>
        {
            // Publishes the typed SearchValue rather than the command argument, so a name absent
            // from the list can still be returned.
            Messenger.Publish(new SelectedMessage(this, "FamilyRegister", SearchValue, 0));
            _navigationService.Close(this);
        });

        public IMvxCommand LoadMoreCommand
        {
            get
            {
                return _loadMoreCommand ?? (_loadMoreCommand = new MvxCommand<int>(param =>
                {
                    ExecuteLoadMoreCommand(param);
                }));
            }
        }

        private void ExecuteLoadMoreCommand(int pageSize)
        {
            if (!_canLoadMore)
            {
                return;
            }
            // A larger requested size restarts paging. With _pageSize 10 and a request of 20, the
            // list is cleared and page 0 is fetched with 20 rows; equal or smaller requests keep
            // the current size and position.
            if (_pageSize < pageSize)
            {
                _pageSize = pageSize;
                Items.Clear();
                _pageIndex = 0;
            }
            var families = _service.FindAllFamiliesStartingWith("MiniPolicy.FamilyName", SearchValue, _pageIndex, _pageSize);
            // A short page marks the end. Asking for 10 rows and getting 7 stops further loads
            // until FilterList sets the flag again; a full page moves on to the next index.
            if (families.Count < _pageSize)
            {
                _canLoadMore = false;
            }
            else
            {
                _pageIndex++;
            }
            foreach (var item in families)
            {
                Items.Add(item);
            }
        }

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

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        private void FilterList()
        {
            // Resets all paging state so a new search starts at page 0, even after an earlier
            // search ran out of rows.
            Items.Clear();
            _pageIndex = 0;
            _canLoadMore = true;
            ExecuteLoadMoreCommand(_pageSize);
        }
    }
}
