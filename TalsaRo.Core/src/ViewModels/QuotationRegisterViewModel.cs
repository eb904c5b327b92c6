/*
 * Shows saved quotations in pages, filtered by a search on the person's name, and lets the user
 * open, add, delete or report on them. SearchValue, a received QuotationSavedMessage and a
 * confirmed delete all call FilterList. FilterList clears the list and loads page 0, and
 * LoadMoreCommand appends further pages while each one comes back full. WhereSql turns the search
 * text into a SQL where-fragment, which is passed to the service together with an empty order-by.
 * Report and delete act on the rows whose Selected flag is set.
 */
using Acr.UserDialogs;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.ViewModels
{
    public class QuotationRegisterViewModel : BaseViewModel
    {
        private IQuotationService _service;
        private int _pageIndex;
        private int _pageSize = 10;
        /// <summary>
        /// In MvvmCross the messenger holds subscribers weakly by default, so this token must stay
        /// referenced for the subscription to keep working.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenQuotationSaved;
        private readonly IMvxNavigationService _navigationService;

        public QuotationRegisterViewModel(IQuotationService service,
                                              IMvxNavigationService navigationService)
        {
            _service = service;
            _navigationService = navigationService;

            // Subscribing in the constructor makes the list reload whenever a
            // QuotationSavedMessage is published, including while another screen is on top.
            _mvxMessageTokenQuotationSaved = Messenger.Subscribe<QuotationSavedMessage>
                (msg => QuotationSavedMessageReceived(msg));
        }

        private string _searchValue;
        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                _searchValue = value;
                FilterList();
                RaisePropertyChanged(() => SearchValue);
            }
        }

        private ObservableCollection<QuotationRecord> _items;
        public ObservableCollection<QuotationRecord> Items
        {
            get { return _items ?? (_items = new ObservableCollection<QuotationRecord>()); }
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
                return new MvxCommand<QuotationRecord>((item) =>
                {
                    // The id travels as a string. AddCommand opens the same view model with an
                    // empty string.
                    string id = item.Quotation.Id.ToString();
                    _navigationService.Navigate<QuotationViewModel, String>(id);
                });
            }
        }

        public IMvxCommand LoadMoreCommand
        {
            get { return _loadMoreCommand ?? (_loadMoreCommand = new MvxCommand<int>(param => ExecuteLoadMoreCommand(param))); }
        }

        /// <summary>
        /// Unlike the guard in the SMS register, this method queries even when CanLoadMore is
        /// already false. The flag only tells the view whether to ask for more.
        /// </summary>
        private void ExecuteLoadMoreCommand(int pageSize)
        {
            // A larger requested size restarts paging at page 0, so rows fetched with the old size
            // are not offset wrongly.
            if (_pageSize < pageSize)
            {
                _pageSize = pageSize;
                Items.Clear();
                _pageIndex = 0;
            }
            var quotationList = _service.FindAllStartingWith(WhereSql(), OrderBySql(), _pageIndex, _pageSize);
            // A short page ends loading through the property, which notifies the view. A full page
            // moves on to the next index.
            if (quotationList.Count < _pageSize)
            {
                CanLoadMore = false;
            }
            else _pageIndex++;

            foreach (var quotation in quotationList)
            {
                Items.Add(new QuotationRecord() { Quotation = quotation });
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

        private IMvxCommand _addCommand;
        public IMvxCommand AddCommand
        {
            get
            {
                return _addCommand ??
                    (_addCommand = new MvxCommand(() => ExecuteAddCommand()));
            }
        }

        private void ExecuteAddCommand()
        {
            _navigationService.Navigate<QuotationViewModel, string>(String.Empty);
        }

        private void FilterList()
        {
            Items.Clear();
            _pageIndex = 0;
            // The field is reset directly, so no CanLoadMore change notification is raised at this
            // point.
            _canLoadMore = true;
            ExecuteLoadMoreCommand(_pageSize);
        }

        public IMvxCommand ReportCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Collects the ids of the ticked rows. A report is built only when exactly one
                    // is ticked.
                    var quotationIds = (from x in _items
                                        where x.Selected
                                        select x.Quotation.Id).ToList();
                    // Several ticked rows give an alert, and none ticked does nothing.
                    if (quotationIds.Count > 1)
                    {
                        UserDialogs.Instance.Alert("Please select only one Presentation");
                    }
                    else if (quotationIds.Count == 1)
                    {
                        decimal incomeTax = 0;
                        Quotation quotation = _service.FindById(quotationIds[0]);
                        string ids = String.Empty;
                        if (quotation != null)
                        {
                            // The quotation's policy detail ids become a comma list: details 4 and
                            // 9 give "4,9". If the quotation is not found or has no details, the
                            // list stays empty and no report opens.
                            ids = String.Join(",", (from x in quotation.PolicyDetails
                                                    select x.Id.ToString()));
                            // The rate is sent as text produced by decimal.ToString with the
                            // current culture.
                            incomeTax = quotation.IncomeTaxRate;
                        }

                        if (String.IsNullOrWhiteSpace(ids) == false)
                        {
                            _navigationService.Navigate<QuotationReportViewModel, QuotationReportParam>
                                (new QuotationReportParam()
                                {
                                    Ids = ids,
                                    IncomeTax = incomeTax.ToString(),
                                    DataEntryType = DataEntryType.Quotation
                                });
                        }
                    }
                });
            }
        }

        public IMvxCommand DeleteCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Delete();
                });
            }
        }

        private void Delete()
        {
            // The ticked quotations are copied into a list before the dialog, so the confirm
            // callback deletes exactly these.
            var quotationList = (from x in _items
                                 where x.Selected
                                 select x.Quotation).ToList();
            if (quotationList != null)
            {
                ConfirmConfig config = new ConfirmConfig()
                {
                    Message = String.Format("Delete {0} Record(s) ?", quotationList.Count),
                    OkText = "Yes",
                    CancelText = "No",
                    Title = "Confirm",
                    OnAction = x =>
                    {
                        // x is true only for the Yes button. The rows are then deleted, a count
                        // message is published, and the list reloads from page 0.
                        if (x)
                        {
                            _service.Delete(quotationList);
                            Messenger.Publish(new TextMessage(this, String.Format("{0} Records(s) deleted successfully", quotationList.Count)));
                            FilterList();
                        }
                    }
                };
                // Confirm returns at once, and the deletion runs later inside OnAction.
                UserDialogs.Instance.Confirm(config);
            }
        }

        private void QuotationSavedMessageReceived(QuotationSavedMessage msg)
        {
            FilterList();
        }

        private string WhereSql()
        {
            if (String.IsNullOrWhiteSpace(SearchValue))
            {
                return String.Empty;
            }
            // Single quotes are doubled to keep the search inside one SQL string literal. For
            // example, ab'c becomes Person.Name like '%ab''c%'. A blank search gives an empty
            // fragment.
            return "Person.Name like '%" + SearchValue.Replace("'", "''") + "%'";
        }

        /// <summary>
        /// An empty order-by is passed on every query.
        /// </summary>
        private string OrderBySql()
        {
            return String.Empty;
        }

        public ICommand DisplaySettingCommand
        {
            get { return new MvxCommand(() => DisplaySetting()); }
        }

        private void DisplaySetting()
        {
            // Opens the report setting screen in quotation mode.
            _navigationService.Navigate<QuotationReportSettingViewModel, DataEntryType>(DataEntryType.Quotation);
        }
    }
}
