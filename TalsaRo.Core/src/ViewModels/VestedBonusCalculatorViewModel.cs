/*
 * Runs the vested bonus calculator input screen. It reuses PolicyDetailViewModel in the
 * SurrenderLoanCalculator entry mode with FUP required and FocussedName set to "Doc".
 * SummaryCommand copies the form into the policy detail, validates it and publishes the first
 * error if there is one. Otherwise, on a background task, it prices the premium, serializes a
 * PolicyDetailRecord and navigates to CalculatorResultViewModel with the JSON and a "type" key.
 * IsBusy brackets only that background work.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Messages;
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using System.Windows.Input;
using MvvmCross.Commands;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Navigation;
using MvvmCross.Base;
using System.Collections.Generic;

namespace TalsaRo.Core.ViewModels
{
    public class VestedBonusCalculatorViewModel : BaseEntryFormViewModel
    {
        private IMvxJsonConverter _jsonConverter;
        private IMvxNavigationService _navigationService;
        private bool _isBusy;
        private PolicyDetailViewModel _policyDetailViewModel;

        public VestedBonusCalculatorViewModel(IPlanFactory planFactory, IMvxJsonConverter jsonConverter, IRiderService riderService, IProspectiveClientService prospectiveClientService, IMvxNavigationService navigationService, IGeneralSettingService generalSettingService)
        {
            _jsonConverter = jsonConverter;
            _navigationService = navigationService;

            // The entry mode is the same one the surrender/loan screen uses, so the child form is
            // set up the same way as there.
            _policyDetailViewModel = new PolicyDetailViewModel(planFactory, DataEntryType.SurrenderLoanCalculator, riderService, prospectiveClientService, navigationService, generalSettingService);
            _policyDetailViewModel.FupRequired = true;
            _policyDetailViewModel.FocussedName = "Doc";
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
                // The returned task is discarded, so the command finishes before validation
                // messages or navigation.
                return new MvxCommand(() => { DoSummaryAsync(); });

            }
        }

        /// <summary>
        /// Unlike the surrender/loan screen, this one does not check that CalculationOn was
        /// entered, so a default date can reach the result screen. Only Errors[0] is published.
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
            // "type" carries the enum member's name as text, here "VestedBonus", which the
            // receiving view model reads from the dictionary.
            _navigationService.Navigate<CalculatorResultViewModel, Dictionary<string, string>>(new Dictionary<string, string> { { "summary", summaryJson }, { "type", CalculatorResultType.VestedBonus.ToString() } });
        }

        public override void Refresh()
        {
            PolicyDetailViewModel.Refresh();
        }
    }
}
