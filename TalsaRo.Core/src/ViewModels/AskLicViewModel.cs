/*
 * Turns a policy number and a chosen inquiry into an "ASKLIC" text and publishes it through the
 * messenger. Each command sets Heading and the inquiry kind, then calls DownloadStatus.
 * DownloadStatus validates the policy number, asks GetKeyword for the matching word and publishes
 * a SelectedMessage. Validation failures go into the base form's Errors collection, and Refresh
 * empties the policy number.
 */
using System.Linq;
using System.Windows.Input;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Plugin.File;

namespace TalsaRo.Core.ViewModels
{
    public class AskLicViewModel : BaseEntryFormViewModel
    {        private DownloadType _downloadType;
        private bool _isBusy = false;
        private string _policyNo = string.Empty;
        private string _heading = string.Empty;
        

        public AskLicViewModel()
        {
            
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

        public string PolicyNo
        {
            get { return _policyNo; }
            set
            {
                if (_policyNo != value)
                {
                    _policyNo = value;
                    RaisePropertyChanged(() => PolicyNo);
                }
            }
        }

        public string Heading
        {
            get { return _heading; }
            set
            {
                _heading = value;
                RaisePropertyChanged(() => Heading);
            }

        }


        /// <summary>
        /// Inquiry kinds; GetKeyword maps each one to the word placed after the policy number.
        /// </summary>
        public enum DownloadType { Premium, Nomination, Bonus, Revival, Loan }

        
        public ICommand DownloadPolicyCommand
        {
            get
            {
                // Each read of the property builds a new MvxCommand. The lambda stores the kind in
                // _downloadType before calling DownloadStatus, so the field always holds the last
                // inquiry chosen.
                return new MvxCommand(() =>
                {
                    Heading = "Premium";
                    _downloadType = AskLicViewModel.DownloadType.Premium;
                    DownloadStatus(_downloadType);
                });
            }
        }

        public ICommand DownloadNominationCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Heading = "Surrender";
                    _downloadType = AskLicViewModel.DownloadType.Nomination;
                    DownloadStatus(_downloadType);
                });
            }
        }

        public ICommand DownloadLoanCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Heading = "Loan";
                    _downloadType = AskLicViewModel.DownloadType.Loan;
                    DownloadStatus(_downloadType);
                });
            }
        }

        public ICommand DownloadBonusCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Heading = "Vested Bonus";
                    _downloadType = AskLicViewModel.DownloadType.Bonus;
                    DownloadStatus(_downloadType);
                });
            }
        }

        public ICommand DownloadRevivalCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Heading = "Revival";
                    _downloadType = AskLicViewModel.DownloadType.Revival;
                    DownloadStatus(_downloadType);
                });
            }
        }

        
        /// <summary>
        /// Every error is cleared first so a message from an earlier attempt does not linger. A
        /// blank or whitespace policy number adds a PolicyNo error and publishes nothing.
        /// </summary>
        public void DownloadStatus(DownloadType downloadType)
        {
            RemoveErrors(Fields.All);
            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new Entities.Rules.ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
                return;
            }

            // For Bonus and policy 123456789 the text becomes "ASKLIC 123456789 bonus".
            string inquiry = GetKeyword(downloadType);
            string message = $"ASKLIC {_policyNo} {inquiry}";

            // The message carries this view model as sender, the composed text, a fixed number
            // string and 0. What happens next depends on the subscribers to SelectedMessage.
            var sMsg = new SelectedMessage(this, message, "9222492224", 0);

            Messenger.Publish(sMsg);

        }

        /// <summary>
        /// All clears the list at once. Any other field removes only errors whose Property matches
        /// its name, walking backwards so RemoveAt does not shift items not yet visited.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                this.Errors.Clear();
                return;
            }

            string fieldName = field.ToString();

            for (int i = this.Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == fieldName)
                {
                    Errors.RemoveAt(i);
                }
            }

        }

        /// <summary>
        /// A value outside the five cases returns an empty string, which leaves a trailing space in
        /// the composed message, as in "ASKLIC 123456789 ".
        /// </summary>
        private string GetKeyword(DownloadType downloadType)
        {
            string keyword = string.Empty;
            if (downloadType == DownloadType.Premium)
                keyword = "prem";
            else if (downloadType == DownloadType.Nomination)
                keyword = "nom";
            else if (downloadType == DownloadType.Bonus)
                keyword = "bonus";
            else if (downloadType == DownloadType.Revival)
                keyword = "rev";
            else if (downloadType == DownloadType.Loan)
                keyword = "loan";

            return keyword;
        }

        /// <summary>
        /// Only the policy number is cleared; Heading and any pending errors keep their values.
        /// </summary>
        public override void Refresh()
        {
            this.PolicyNo = string.Empty;
        }

        /// <summary>
        /// Names used as error property keys through ToString; All is a marker for RemoveErrors
        /// rather than a real field.
        /// </summary>
        private enum Fields
        {
            PolicyNo,
            All
        }



    }
}
