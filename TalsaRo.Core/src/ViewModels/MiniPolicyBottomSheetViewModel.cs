/*
 * Shows the actions for one MiniPolicy in a bottom sheet and turns each action into navigation to
 * a calculator or portal screen. Prepare must run first, because every command reads the stored
 * _miniPolicy. The surrender, late fee and vested bonus commands serialize a record to JSON and
 * send it with the policy number in a string dictionary. The status and certificate commands pass
 * only the policy number. Exceptions in the surrender and vested bonus paths are published as a
 * TextMessage instead of propagating.
 */
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Logging;
using TalsaRo.Core.Entities;
using MvvmCross.Navigation;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;

namespace TalsaRo.Core.ViewModels
{
    public class MiniPolicyBottomSheetViewModel : MvxNavigationViewModel<MiniPolicy>
    {
        private IMvxNavigationService _navigationService;
        private IMvxJsonConverter _jsonConverter;
        private MiniPolicy _miniPolicy;
        private IMvxMessenger _messenger;

        public MiniPolicyBottomSheetViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService,
            IMvxJsonConverter jsonConverter, IMvxMessenger messenger) : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _jsonConverter = jsonConverter;
            _messenger = messenger;
        }

        public ICommand SurrenderCommand => new MvxCommand(() =>
        {
            // The sheet closes before the payload is built, so if anything below fails, only the
            // published error message remains.
            _navigationService.Close(this);
            try
            {
                // The payload is built from Copy() of the stored policy, not from _miniPolicy
                // directly.
                var policy = _miniPolicy.Copy().CopyForNavigation();
                var jsonRecord = _jsonConverter.SerializeObject(policy);
                _navigationService.Navigate<SurrenderLoanCalculatorResultViewModel, Dictionary<string, string>>(new Dictionary<string, string>
                {
                    {"summary", jsonRecord },
                    {"policyno", _miniPolicy.PolicyNo }
                });
            }
            catch (Exception ex)
            {
                _messenger.Publish(new TextMessage(this, ex.Message));
            }
        });

        public ICommand LateFeeCommand => new MvxCommand(() =>
        {
            // Late fee inputs are taken as of today. InstallmentPaid is counted by
            // Helper.Installments from the policy's Fup up to today under its Mode.
            var lateFee = new LateFeeCalculatorRecord()
            {
                PolicyNo = _miniPolicy.PolicyNo,
                HolderName = _miniPolicy.Name,
                PlanNo = _miniPolicy.PlanNo,
                Doc = _miniPolicy.Doc,
                Mode = _miniPolicy.Mode,
                Premium = _miniPolicy.Premium,
                Fup = _miniPolicy.Fup,
                CalculationOn = DateTime.Today,
                InstallmentPaid = Helper.Installments(_miniPolicy.Fup, DateTime.Today, _miniPolicy.Mode)
            };
            var jsonRecord = _jsonConverter.SerializeObject(lateFee);
            _navigationService.Navigate<CalculatorResultViewModel, Dictionary<string, string>>(new Dictionary<string, string>
            {
                {"summary", jsonRecord },
                {"type", CalculatorResultType.LateFee.ToString() },
                {"policyno", _miniPolicy.PolicyNo }
            });
            // Here the sheet closes after navigating, whereas SurrenderCommand closes it first.
            _navigationService.Close(this);
        });

        public ICommand PolicyStatusCommand => new MvxCommand(() =>
        {
            _navigationService.Navigate<PolicyStatusNewPortalViewModel, string>(_miniPolicy.PolicyNo);
            _navigationService.Close(this);
        });

        public ICommand PremiumCertificateCommand => new MvxCommand(() =>
        {
            _navigationService.Navigate<PremiumCertificateNewPortalViewModel, string>(_miniPolicy.PolicyNo);
            _navigationService.Close(this);
        });

        public ICommand VestedBonusCommand => new MvxCommand(() =>
        {
            try
            {
                var policy = _miniPolicy.Copy();
                var record = policy.CopyForNavigation();
                // Before serializing, the plan recomputes Premium for the policy's Doc,
                // overwriting the value that CopyForNavigation produced.
                record.Premium = policy.Plan.Premium(policy, policy.Doc, 0);
                var jsonRecord = _jsonConverter.SerializeObject(record);
                _navigationService.Navigate<CalculatorResultViewModel, Dictionary<string, string>>(new Dictionary<string, string>
                {
                    {"summary", jsonRecord },
                    {"type", CalculatorResultType.VestedBonus.ToString() },
                    {"policyno", _miniPolicy.PolicyNo }
                });
            }
            catch (Exception ex)
            {
                _messenger.Publish(new TextMessage(this, ex.Message));
            }
            // Sits outside the try, so the sheet closes whether or not the payload could be built.
            _navigationService.Close(this);

        });

        /// <summary>
        /// Stores the policy chosen by the caller. Every command depends on this value.
        /// </summary>
        public override void Prepare(MiniPolicy miniPolicy)
        {
            base.Prepare();
            _miniPolicy = miniPolicy;
        }
    }
}
