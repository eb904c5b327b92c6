/*
 * Runs the premium calculator screen around a PolicyDetailViewModel it builds itself in
 * PremiumMaturityCalculator entry mode. Calculate copies the form into the policy detail, replaces
 * the FUP with the plan's stop-premium maximum and validates. If validation fails it publishes the
 * first error through the messenger; otherwise it prices the policy on a background task and
 * navigates to PremiumCalculatorResultViewModel with a PolicyDetailRecord. IsBusy is true for the
 * length of that background work. ShowYield and ShowCommission store their values in the inherited
 * Setting object instead of in fields of this class.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Services;
using MvvmCross.Navigation;

namespace TalsaRo.Core.ViewModels
{
    public class PremiumCalculatorViewModel : BaseEntryFormViewModel
    {
        private IMvxNavigationService _navigationService;
        private bool _isBusy;

        private PolicyDetailViewModel _policyDetailViewModel;

        public PremiumCalculatorViewModel(IPlanFactory planFactory, IEntityValidator<PolicyDetail> policyDetailValidator, IRiderService riderService, IProspectiveClientService prospectiveClientService, IMvxNavigationService navigationService, IGeneralSettingService generalSettingService)
        {
            _navigationService = navigationService;
            // The child view model is created here rather than injected, so it receives the same
            // navigation and setting services as this screen.
            _policyDetailViewModel = new PolicyDetailViewModel(planFactory, DataEntryType.PremiumMaturityCalculator, riderService, prospectiveClientService, _navigationService, generalSettingService);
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

        /// <summary>
        /// There is no backing field: the value lives in Setting.PremiumCalculatorShowYield, so it
        /// persists for as long as Setting holds it, and the change notification is raised only by
        /// this class.
        /// </summary>
        public bool ShowYield
        {
            get
            { return Setting.PremiumCalculatorShowYield; }
            set
            {
                Setting.PremiumCalculatorShowYield = value;
                RaisePropertyChanged(() => ShowYield);
            }
        }

        public bool ShowCommission
        {
            get
            { return Setting.PremiumCalculatorShowCommission; }
            set
            {
                Setting.PremiumCalculatorShowCommission = value;
                RaisePropertyChanged(() => ShowCommission);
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

        /// <summary>
        /// The order of steps matters. UpdatePolicyDetail must run first, or the FUP assignment
        /// would be overwritten by the form's value. The FUP is forced before Validate, so
        /// validation checks the stop-premium date rather than the entered one. Only Errors[0] is
        /// shown to the user. DoSummaryAsync is not awaited, so Calculate returns before navigation
        /// happens.
        /// </summary>
        public void Calculate()
        {
            PolicyDetailViewModel.UpdatePolicyDetail();
            PolicyDetailViewModel.PolicyDetail.Fup = PolicyDetailViewModel.PolicyDetail.MaxFupPossibleAsPerStopPremium;
            Validate();
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return;
            }
            DoSummaryAsync();
        }
        public ICommand SummaryCommand
        {
            get
            {
                // Each read of the getter builds a new MvxCommand.
                return new MvxCommand(() => { Calculate(); });

            }
        }


        public async Task DoSummaryAsync()
        {
            IsBusy = true;

            await Task.Factory.StartNew(() => DoSummary());

            IsBusy = false;

        }

        private void DoSummary()
        {
            // The record's Premium is replaced by the plan's own premium, priced at the
            // commencement date (Doc), so the result screen receives the computed value.
            PolicyDetailRecord policyDetailRecord = PolicyDetailViewModel.PolicyDetail.CopyForNavigation();
            policyDetailRecord.Premium = PolicyDetailViewModel.PolicyDetail.Plan.Premium(PolicyDetailViewModel.PolicyDetail, PolicyDetailViewModel.PolicyDetail.Doc);
            _navigationService.Navigate<PremiumCalculatorResultViewModel, PolicyDetailRecord>(policyDetailRecord);
        }

        public override void Refresh()
        {
            PolicyDetailViewModel.Refresh();
        }

        /// <summary>
        /// Errors is cleared before the child's errors are copied in, so errors from an earlier
        /// Calculate do not pile up.
        /// </summary>
        private void Validate()
        {
            Errors.Clear();
            PolicyDetailViewModel.Validate();
            foreach (var validationError in PolicyDetailViewModel.Errors)
            {
                Errors.Add(validationError);
            }
        }

    }
}
