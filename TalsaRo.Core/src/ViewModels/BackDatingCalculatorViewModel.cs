/*
 * Entry form for the backdating calculator. It wraps a PolicyDetailViewModel that collects the
 * policy fields. When the summary command runs, the policy is updated and validated; the first
 * error is published, and otherwise a navigation record holding the premium at the original date
 * is serialized to JSON and passed to CalculatorResultViewModel with the BackDating result type.
 */
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class BackDatingCalculatorViewModel : BaseEntryFormViewModel
    {
        private IMvxJsonConverter _jsonConverter;
        private IMvxNavigationService _navigationService;
        private bool _isBusy;
        private PolicyDetailViewModel _policyDetailViewModel;
        public BackDatingCalculatorViewModel(IPlanFactory planFactory,
            IMvxJsonConverter jsonConverter, IRiderService riderService,
            IProspectiveClientService prospectiveClientService,
            IMvxNavigationService navigationService,
            TalsaRo.Core.Services.IGeneralSettingService generalSettingService)
        {
            _jsonConverter = jsonConverter;
            _navigationService = navigationService;
            // The child entry view model is built with the PremiumMaturityCalculator data-entry
            // type, so it asks for the same fields as that calculator.
            _policyDetailViewModel = new PolicyDetailViewModel(planFactory, DataEntryType.PremiumMaturityCalculator,
                riderService, prospectiveClientService, navigationService, generalSettingService);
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
        /// Each read makes a new command, and the task returned by DoSummaryAsync is not awaited.
        /// </summary>
        public ICommand SummaryCommand => new MvxCommand(() => DoSummaryAsync());

        public async Task DoSummaryAsync()
        {
            PolicyDetailViewModel.UpdatePolicyDetail();
            // Fup is set to MaxFupPossible before validation, matching the MaxFupPossible argument
            // that the result view model passes to TotalPremiumPaid.
            PolicyDetailViewModel.PolicyDetail.Fup = PolicyDetailViewModel.PolicyDetail.MaxFupPossible;
            PolicyDetailViewModel.Validate();
            if (PolicyDetailViewModel.Errors.Count > 0)
            {
                // Only the first validation error is published, as its property name and message.
                Messenger.Publish(new ApplicationExceptionMessage(this, PolicyDetailViewModel.Errors[0].Property, PolicyDetailViewModel.Errors[0].Message));
            }
            else
            {
                IsBusy = true;
                await Task.Factory.StartNew(() => DoSummary());
                IsBusy = false;
            }
        }

        private void DoSummary()
        {
            // The copy carries the policy as entered; its Premium is then replaced with the plan
            // premium at the original Doc, which the result screen treats as the original premium.
            PolicyDetailRecord poliyDetailRecord = PolicyDetailViewModel.PolicyDetail.CopyForNavigation();
            poliyDetailRecord.Premium = PolicyDetailViewModel.PolicyDetail.Plan.Premium(PolicyDetailViewModel.PolicyDetail,
                                                PolicyDetailViewModel.PolicyDetail.Doc, 0);
            // The JSON goes under the "summary" key, and "type" tells the result screen which
            // calculator produced it.
            string summaryJSON = _jsonConverter.SerializeObject(poliyDetailRecord);
            // Navigation starts from the worker task created in DoSummaryAsync, and its task is
            // not awaited.
            _navigationService.Navigate<CalculatorResultViewModel, 
                                        System.Collections.Generic.Dictionary<string, string>>
                                            (new System.Collections.Generic.Dictionary<string, string>
                                            {
                                                {
                                                "summary", summaryJSON
                                                },
                                                {"type", CalculatorResultType.BackDating.ToString() }
                                            });
        }

        /// <summary>
        /// Clears this form's errors before the child refreshes, because the child reads and writes
        /// this same Errors collection.
        /// </summary>
        public override void Refresh()
        {
            Errors.Clear();
            PolicyDetailViewModel.Refresh();
        }
    }
}
