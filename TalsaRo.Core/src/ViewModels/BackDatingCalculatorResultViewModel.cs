/*
 * Works out whether moving a policy's commencement date earlier lowers the total premium by more
 * than the interest charged for backdating, and shows the verdict. The constructor starts a
 * background Initialize that builds a PolicyDetail from the record, records the original premium
 * and totals, asks the plan for a suggested earlier date and compares both. Later writes to NewDoc
 * rerun the comparison for a user-entered date through UpdateResult. Both paths overwrite
 * _policyDetail.Doc (UpdateResult also overwrites Term) to price the policy at the new date and
 * then put the original values back, so between calls _policyDetail always describes the original
 * policy. DoShare turns the current figures into a text summary and hands it to the MvvmCross
 * share plugin.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Services;
using System.Linq.Expressions;
using MvvmCross.Plugin.Share;
using MvvmCross;

namespace TalsaRo.Core.ViewModels
{
    public class BackDatingCalculatorResultViewModel : BaseViewModel
    {
        /// <summary>
        /// Replaced in Initialize by the factory's instance; between calculations its Doc and Term
        /// hold the original policy values, which Summary and UpdateResult rely on.
        /// </summary>
        private PolicyDetail _policyDetail;
        private IPolicyDetailFactory _policyFactory;
        private DateTime _calculationOn;
        private bool _isBusy;
        private bool _showLogo;
        private string _planDetail;
        private string _oldDoc;
        private string _newDoc;
        private decimal _oldPremium;
        private decimal _newPremium;
        private decimal _oldTotalPremium;
        private decimal _newTotalPremium;
        private string _interestRate;
        private decimal _interestAmount;
        private decimal _saving;
        private string _verdict;
        private string _backDateVerdictImage;

        /// <summary>
        /// InitializeAsync is not awaited, so the constructor returns while the calculation is
        /// still running and the bound properties fill in as their change notifications arrive.
        /// </summary>
        public BackDatingCalculatorResultViewModel(PolicyDetailRecord policyDetailRecord,
            IPolicyDetailFactory policyFactory)
        {
            _policyFactory = policyFactory;
            _policyDetail = new PolicyDetail();
            InitializeAsync(policyDetailRecord);
        }

        /// <summary>
        /// Every write also sets ShowLogo to the opposite value, so the logo is hidden exactly
        /// while a calculation runs.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
                ShowLogo = !value;
            }
        }

        public bool ShowLogo
        {
            get { return _showLogo; }
            set
            {
                _showLogo = value;
                RaisePropertyChanged(() => ShowLogo);
            }
        }

        public string PlanDetail
        {
            get { return _planDetail; }
            set
            {
                _planDetail = value;
                RaisePropertyChanged(() => PlanDetail);
            }
        }

        public string OldDoc
        {
            get { return _oldDoc; }
            set
            {
                _oldDoc = value;
                RaisePropertyChanged(() => OldDoc);
            }
        }

        /// <summary>
        /// A date that fails to parse, or one earlier than the plan's maximum backdating date, only
        /// publishes a message; the stored text and the results stay unchanged. A valid date is
        /// stored as typed and the results are recomputed for it.
        /// </summary>
        public string NewDoc
        {
            get { return _newDoc; }
            set
            {
                // The starting value is overwritten by the out parameter of DateParse.
                DateTime doc = _policyDetail.Doc;
                bool isDateValid = Helper.DateParse(value, out doc);
                if (isDateValid)
                {
                    // MaxBackDatingAllowed gives the earliest date accepted, so any date before it
                    // is rejected.
                    if (doc < _policyDetail.Plan.MaxBackDatingAllowed(_policyDetail))
                    {
                        // This date is used only in the message text; nothing is stored, because
                        // the setter returns straight after.
                        doc = _policyDetail.Plan.MaxBackDatingAllowed(_policyDetail);
                        Messenger.Publish(new TextMessage(this,
                                                          $"Backdating allowed upto {doc.ToString(Constants.DATEFORMAT)}"));
                        return;
                    }
                    // The text is kept exactly as entered, not reformatted to
                    // Constants.DATEFORMAT.
                    _newDoc = value;
                    UpdateResult(doc);
                    RaisePropertyChanged(() => NewDoc);
                }
                else
                {
                    Messenger.Publish(new TextMessage(this,
                                                      "Invalid Date Entered"));
                }
            }
        }
        public decimal OldPremium
        {
            get { return _oldPremium; }
            set
            {
                _oldPremium = value;
                RaisePropertyChanged(() => OldPremium);
            }
        }

        public decimal NewPremium
        {
            get { return _newPremium; }
            set
            {
                _newPremium = value;
                RaisePropertyChanged(() => NewPremium);
            }
        }
        public decimal OldTotalPremium
        {
            get { return _oldTotalPremium; }
            set
            {
                _oldTotalPremium = value;
                RaisePropertyChanged(() => OldTotalPremium);
            }
        }
        public decimal NewTotalPremium
        {
            get { return _newTotalPremium; }
            set
            {
                _newTotalPremium = value;
                RaisePropertyChanged(() => NewTotalPremium);
            }
        }

        public string InterestRate
        {
            get { return _interestRate; }
            set
            {
                _interestRate = value;
                RaisePropertyChanged(() => InterestRate);
            }
        }

        public decimal InterestAmount
        {
            get { return _interestAmount; }
            set
            {
                _interestAmount = value;
                RaisePropertyChanged(() => InterestAmount);
            }
        }
        public decimal Saving
        {
            get { return _saving; }
            set
            {
                _saving = value;
                RaisePropertyChanged(() => Saving);
            }
        }

        public string Verdict
        {
            get { return _verdict; }
            set
            {
                _verdict = value;
                RaisePropertyChanged(() => Verdict);
            }
        }

        public string BackDateVerdictImage
        {
            get { return _backDateVerdictImage; }
            set
            {
                _backDateVerdictImage = value;
                RaisePropertyChanged(() => BackDateVerdictImage);
            }
        }
        /// <summary>
        /// Runs Initialize on a worker task so the heavy plan calculations stay off the caller's
        /// thread, with IsBusy true around it.
        /// </summary>
        private async Task InitializeAsync(PolicyDetailRecord policyDetailRecord)
        {
            IsBusy = true;
            await Task.Factory.StartNew(() => Initialize(policyDetailRecord));
            IsBusy = false;
        }

        /// <summary>
        /// Computes the original figures first, then prices the policy at the plan's suggested date
        /// and compares the two totals.
        /// </summary>
        private void Initialize(PolicyDetailRecord policyDetailRecord)
        {
            _policyDetail = _policyFactory.CreateInstance(policyDetailRecord);
            // For example plan No 814, Term 21 and Ppt 21 give "814 - 21/21".
            PlanDetail = $"{_policyDetail.Plan.No} - {_policyDetail.Term}/{_policyDetail.Ppt}";
            // This is the premium carried in the record, which BackDatingCalculatorViewModel sets
            // to the plan premium at the original date.
            decimal premium = _policyDetail.Premium;
            OldPremium = _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, _policyDetail.Doc,
                                                                  _policyDetail.Doc, premium);
            OldDoc = _policyDetail.Doc.ToString(Constants.DATEFORMAT);
            // Computed while Doc still holds the original date, so this is the baseline total that
            // every later comparison uses.
            OldTotalPremium = _policyDetail.TotalPremiumPaid(false, false, _policyDetail.MaxFupPossible);
            decimal backDatingInterestRate = _policyDetail.Plan.BackDatingInterestRate();
            // The "P" format multiplies by 100 and adds a percent sign, so a rate of 0.09 shows as
            // about 9.00 %, with the exact form depending on the culture.
            InterestRate = $"Interest @{backDatingInterestRate:P}";
            DateTime newDoc = _policyDetail.Plan.SuggestBackDate(_policyDetail);
            // Writes the backing field directly so the NewDoc setter's validation and UpdateResult
            // are skipped; the change notice is raised at the end of this method.
            _newDoc = newDoc.ToString(Constants.DATEFORMAT);
            // Interest is worked out from the original date and the original premium before Doc is
            // changed.
            InterestAmount = _policyDetail.Plan.BackDatingInterstAmount(newDoc, _policyDetail.Doc,
                _policyDetail.Mode, premium);
            // Saves the original date so it can be put back once the new-date figures are done.
            DateTime doc = _policyDetail.Doc;
            // Premium and TotalPremiumPaid read Doc from the policy, so it must hold the new date
            // while they run.
            _policyDetail.Doc = newDoc;
            decimal backdatingPremium = _policyDetail.Plan.Premium(_policyDetail, _policyDetail.Doc, 0);
            NewPremium = _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, _policyDetail.Doc,
                _policyDetail.Doc, backdatingPremium);
            NewTotalPremium = _policyDetail.TotalPremiumPaid(false, false, _policyDetail.MaxFupPossible);
            // Worked example: an old total of 100000, a new total of 96000 and interest of 2500
            // give a saving of 1500, so the verdict is Suggested.
            Saving = OldTotalPremium - NewTotalPremium - InterestAmount;
            // Puts the original date back so later reads of _policyDetail see the unchanged
            // policy.
            _policyDetail.Doc = doc;
            // A saving of exactly zero counts as Not Suggested.
            if (Saving > 0)
            {
                Verdict = "Suggested";
                BackDateVerdictImage = "backdate_accept";
            }
            else
            {
                Verdict = "Not Suggested";
                BackDateVerdictImage = "backdate_reject";
            }
            // Tells the view about NewDoc, because its backing field was set directly above.
            RaisePropertyChanged(() => NewDoc);
        }

        /// <summary>
        /// Resolves the share task from the IoC container each time it is called.
        /// </summary>
        public void DoShare()
        {
            var share = Mvx.IoCProvider.Resolve<IMvxShareTask>();
            string summary = Summary();
            share.ShareShort(summary);
        }

        /// <summary>
        /// The date shown here is the original commencement date, since Doc has been restored,
        /// while NewDoc is the text the user last accepted or the suggested date.
        /// </summary>
        private string Summary()
        {
            StringBuilder summary = new StringBuilder();
            summary.AppendLine($"Back Dating Suggestion");
            summary.AppendLine($"Commencement Dt: {_policyDetail.Doc.ToString(Constants.DATEFORMAT)}");
            summary.AppendLine($"Plan: {_policyDetail.Plan.No}");
            summary.AppendLine($"Term/PPT/Mode: {_policyDetail.Term}/{_policyDetail.Ppt}/{_policyDetail.Mode.ToString()}");
            summary.AppendLine($"SA: {Helper.CurrencyFormat(_policyDetail.Sa, false, false)}");
            if (Saving > 0)
            {
                summary.AppendLine($"Suggested that the above policy be back dated to {NewDoc}. " +
                    $"This will result in reduction of Premium from {OldPremium} to {NewPremium}" +
                    $" hence saving you Rs. {Saving} over the life time of the policy.");
            }
            else
            {
                summary.AppendLine($"Suggested that the above policy should not be backdated as there is no advantage.");
            }
            return summary.ToString();
        }

        /// <summary>
        /// Recomputes interest, new premium, new total, saving and verdict for a date that has
        /// already been validated. OldTotalPremium is reused from Initialize rather than
        /// recomputed.
        /// </summary>
        private void UpdateResult(DateTime newDoc)
        {
            InterestAmount = _policyDetail.Plan.BackDatingInterstAmount(newDoc, _policyDetail.Doc,
                            _policyDetail.Mode, _policyDetail.Premium);
            DateTime doc = _policyDetail.Doc;
            int term = _policyDetail.Term;
            _policyDetail.Doc = newDoc;
            try
            {
                // Asks the plan which terms are valid for the policy once Doc holds the new date.
                IList<int> validterms = _policyDetail.Plan.Term(_policyDetail);
                // A null list skips the term check, and the current term is used as it is.
                if(validterms != null)
                {
                    if(!validterms.Contains(_policyDetail.Term))
                    {
                        // When the current term is not valid at the new date and the plan allows
                        // only one term, that term is used. The term is restored afterwards,
                        // like Doc.
                        if(validterms.Count == 1)
                        {
                            _policyDetail.Term = validterms[0];
                        }
                    }
                }
                // From here on the figures are computed the same way as in Initialize.
                decimal backdatingPremium = _policyDetail.Plan.Premium(_policyDetail, _policyDetail.Doc, 0);
                NewPremium = _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, _policyDetail.Doc,
                    _policyDetail.Doc, backdatingPremium);
                NewTotalPremium = _policyDetail.TotalPremiumPaid(false, false, _policyDetail.MaxFupPossible);
                // Same formula as in Initialize: old total minus new total minus interest, and
                // only a positive result is Suggested.
                Saving = OldTotalPremium - NewTotalPremium - InterestAmount;
                if (Saving > 0)
                {
                    Verdict = "Suggested";
                    BackDateVerdictImage = "backdate_accept";
                }
                else
                {
                    Verdict = "Not Suggested";
                    BackDateVerdictImage = "backdate_reject";
                }
            }
            finally
            {
                // Restores the original commencement date and term even if a plan calculation throws.
                _policyDetail.Doc = doc;
                _policyDetail.Term = term;
            }
        }
    }
}
