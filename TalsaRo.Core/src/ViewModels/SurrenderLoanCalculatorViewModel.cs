/*
 * Runs the surrender/loan calculator input screen around a PolicyDetailViewModel in
 * SurrenderLoanCalculator mode with FupRequired set. SummaryCommand copies the form into the
 * policy detail and gathers the child's validation errors. It then adds its own check that a
 * calculation date was entered. If there are no errors, it serializes a PolicyDetailRecord to JSON
 * and navigates to SurrenderLoanCalculatorResultViewModel under the "summary" key, which that view
 * model's Prepare reads. IsBusy brackets only the background serialization and navigation, not the
 * validation.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Services;
using MvvmCross.Navigation;
using MvvmCross.Base;
using System.Collections.Generic;
using MvvmCross.Logging;

namespace TalsaRo.Core.ViewModels
{
    public class SurrenderLoanCalculatorViewModel : BaseEntryFormViewModel
    {
        private IMvxNavigationService _navigationService;
        private IMvxJsonConverter _jsonConverter;
        private bool _isBusy;
        private PolicyDetailViewModel _policyDetailViewModel;

        public SurrenderLoanCalculatorViewModel(IPlanFactory planFactory, IRiderService riderService, IProspectiveClientService prospectiveClientService, IMvxNavigationService navigationService, IMvxJsonConverter jsonConverter, IGeneralSettingService generalSettingService)
        {
            _navigationService = navigationService;

            _policyDetailViewModel = new PolicyDetailViewModel(planFactory, DataEntryType.SurrenderLoanCalculator, riderService, prospectiveClientService,navigationService, generalSettingService);
            // FupRequired is set during construction, so it is already in force the first time the
            // child validates.
            _policyDetailViewModel.FupRequired = true;
            _jsonConverter = jsonConverter;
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
        public PolicyDetailViewModel PolicyDetailViewModel
        {
            get { return _policyDetailViewModel; }
            set
            {
                _policyDetailViewModel = value;
                RaisePropertyChanged(() => PolicyDetailViewModel);
            }
        }
        public ICommand SummaryCommand
        {
            get
            {
                // The returned task is discarded, so the command completes before validation
                // results or navigation.
                return new MvxCommand(() => { DoSummaryAsync(); });

            }
        }

        /// <summary>
        /// Errors is cleared before the child's errors are copied in, so errors from an earlier
        /// attempt are dropped. Only Errors[0] is published, which means the calculation-date error
        /// shows only when the child reported nothing.
        /// </summary>
        public async Task DoSummaryAsync()
        {
            PolicyDetailViewModel.UpdatePolicyDetail();
            Errors.Clear();
            PolicyDetailViewModel.Validate();
            foreach (var validationError in PolicyDetailViewModel.Errors)
            {
                Errors.Add(validationError);
            }
            // DateTime.MinValue is the default value of DateTime, so it is treated as a
            // calculation date that was never entered.
            if (_policyDetailViewModel.PolicyDetail.CalculationOn == DateTime.MinValue)
            {
                Errors.Add(new Entities.Rules.ValidationError("Invalid Calculation Date", nameof(PolicyDetailViewModel.PolicyDetail.CalculationOn)));
            }
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return;
            }

            IsBusy = true;

            await Task.Factory.StartNew(() => DoSummary());

            IsBusy = false;

        }

        private void DoSummary()
        {
            PolicyDetailRecord policyDetailRecord = PolicyDetailViewModel.PolicyDetail.CopyForNavigation();
            // The plan's premium, priced at Doc, replaces the record's Premium before
            // serialization.
            policyDetailRecord.Premium = PolicyDetailViewModel.PolicyDetail.Plan.Premium(PolicyDetailViewModel.PolicyDetail, PolicyDetailViewModel.PolicyDetail.Doc);

            var summaryJson = _jsonConverter.SerializeObject(policyDetailRecord);
            // Only "summary" is sent. Without "policyno", the result screen's quotation leaves out
            // the policy number line.
            _navigationService.Navigate<SurrenderLoanCalculatorResultViewModel, Dictionary<string, string>>(new Dictionary<string, string> { { "summary", summaryJson } });
        }

        public override void Refresh()
        {
            PolicyDetailViewModel.Refresh();
        }
    }
}
