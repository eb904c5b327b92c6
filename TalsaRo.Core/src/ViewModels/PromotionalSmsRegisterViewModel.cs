/*
 * Lists promotional SMS texts in pages and sends a chosen one back through a SelectedMessage on
 * the messenger. The register mode given to Prepare decides what a selection does. In data-entry
 * mode the text, with the configured signature appended, is published and the screen stays open.
 * In setting mode only the record's id is published and the screen closes. Setting SearchValue
 * resets paging and reloads the first page, and LoadMoreCommand appends further pages from the
 * service for as long as the previous page came back full.
 */
using Acr.UserDialogs;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Plugin.Share;

namespace TalsaRo.Core.ViewModels
{
    public class PromotionalSmsRegisterViewModel : BaseViewModel<RegisterMode>
    {
        private IPromotionalSmsService _promotionalSmsService;
        private int _pageIndex;
        /// <summary>
        /// Rows requested per page. It only grows: it changes when LoadMoreCommand is passed a
        /// larger size.
        /// </summary>
        private int _pageSize = 10;
        /// <summary>
        /// Default used until Prepare is called with the mode passed by the navigating caller.
        /// </summary>
        private RegisterMode _registerMode = RegisterMode.DataEntry;
        private GeneralSetting _generalSetting;
        private IMvxNavigationService _navigationService;

        public PromotionalSmsRegisterViewModel(IPromotionalSmsService service,
                                IGeneralSettingService generalSettingService,
                                IMvxNavigationService navigationService)
        {
            _promotionalSmsService = service;
            // The general setting is read once here, so a signature changed later is not seen by
            // this instance.
            _generalSetting = generalSettingService.FindById();
            _navigationService = navigationService;
        }

        public override void Prepare(RegisterMode registerMode)
        {
            _registerMode = registerMode;
        }

        private string _searchValue;
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                // The backing field is set before filtering because FilterList queries the service
                // with SearchValue.
                _searchValue = value;
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }

        private string _sms;
        public string Sms
        {
            get { return _sms; }
            set
            {
                _sms = value;
                RaisePropertyChanged(() => Sms);
            }
        }

        private ObservableCollection<PromotionalSmsRecord> _items;
        public ObservableCollection<PromotionalSmsRecord> Items
        {
            get { return _items ?? (_items = new ObservableCollection<PromotionalSmsRecord>()); }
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
                return new MvxCommand<PromotionalSmsRecord>((item) =>
                {
                    // The id is cast to int for the SelectedMessage payload and is used only in
                    // setting mode.
                    var id = (int)item.PromotionalSms.Id;
                    if (_registerMode == RegisterMode.DataEntry)
                    {
                        Sms = item.PromotionalSms.Sms;
                        if (!String.IsNullOrWhiteSpace(_generalSetting.SmsSignature))
                        {
                            // The signature is appended to the backing field rather than through
                            // Sms, so no change notification fires for it, but the published text
                            // includes it. Example: text "Sale today" with signature "Shop"
                            // publishes "Sale today - Shop".
                            _sms += String.Format(" - {0}", _generalSetting.SmsSignature);
                        }

                        // Data-entry mode sends the text with an id of 0 and does not close the
                        // screen.
                        Messenger.Publish(new SelectedMessage(this, "PromotionalSmsRegisterViewModel", _sms, 0));
                    }
                    else if (_registerMode == RegisterMode.Setting)
                    {
                        // Setting mode sends an empty text with the record id, then closes this
                        // screen.
                        Messenger.Publish(new SelectedMessage(this, "PromotionalSmsRegisterViewModel", String.Empty, id));
                        _navigationService.Close(this);
                    }
                });
            }
        }

        public ICommand ShareCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                });
            }
        }

        public IMvxCommand LoadMoreCommand
        {
            // Created on first access and reused after that.
            get { return _loadMoreCommand ?? (_loadMoreCommand = new MvxCommand<int>(param => ExecuteLoadMoreCommand(param))); }
        }

        /// <summary>
        /// pageSize is the size the view asks for. If it is larger than the current size, paging
        /// restarts at page 0 with the bigger size, so page offsets computed with the old size are
        /// not mixed with the new one.
        /// </summary>
        private void ExecuteLoadMoreCommand(int pageSize)
        {
            // After a short page has been seen, calls do nothing until FilterList sets the flag
            // again.
            if (!_canLoadMore) return;
            if (_pageSize < pageSize)
            {
                _pageSize = pageSize;
                Items.Clear();
                _pageIndex = 0;
            }
            var promotionalSmsList = _promotionalSmsService.FindAll(SearchValue, _pageIndex, _pageSize);
            // A page shorter than the page size counts as the last one, and a full page advances
            // the index. Example: with size 10 and 23 matches, pages 0 and 1 return 10 rows each,
            // and page 2 returns 3 and stops loading. With exactly 20 matches, a third call
            // returns 0 rows and only then stops.
            if (promotionalSmsList.Count < _pageSize)
            {
                // Only the field is set, so no CanLoadMore change notification is raised here.
                _canLoadMore = false;
            }
            else _pageIndex++;

            foreach (var promotionalSms in promotionalSmsList)
            {
                Items.Add(new PromotionalSmsRecord() { PromotionalSms = promotionalSms });
            }
        }

        private MvxCommand<int> _loadMoreCommand;
        private bool _isBusy;

        private bool _canLoadMore = true;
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

        private void FilterList()
        {
            // Clears the list, rewinds to page 0 and reopens loading, then fetches the first page
            // with the current page size.
            Items.Clear();
            _pageIndex = 0;
            _canLoadMore = true;
            ExecuteLoadMoreCommand(_pageSize);
        }

        public void ShareSms(string sms)
        {
            // The share task is resolved from the MvvmCross container on each call.
            Mvx.Resolve<IMvxShareTask>().ShareShort(sms);
        }
    }
}
