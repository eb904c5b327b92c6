/*
 * Shows surrender value, special and guaranteed surrender values, loan, vested bonus, GA and
 * paid-up value for one policy. Navigation passes a string dictionary: "policyno" is optional, and
 * "summary" holds a JSON PolicyDetailRecord. Prepare deserializes the summary and starts
 * InitializeAsync without awaiting it. That method rebuilds the PolicyDetail through
 * IPolicyDetailFactory on a background task and fills each amount from the plan's methods at the
 * record's CalculationOn date. Until it finishes, _policyDetail is an empty PolicyDetail. DoShare
 * turns the finished figures into a text quotation for the MvvmCross share plugin.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using System;
using System.Text;
using MvvmCross.ViewModels;
using TalsaRo.Core.Helpers;
using MvvmCross.Base;
using System.Collections.Generic;
using MvvmCross.Plugin.Share;
using System.Threading.Tasks;
using MvvmCross;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.ViewModels
{
    public class SurrenderLoanCalculatorResultViewModel : MvxViewModel<Dictionary<string, string>>
    {
        private PolicyDetail _policyDetail;
        private IPlanFactory _planFactory;
        private DateTime _calculationOn;
        private string _policyNo;
        private IPolicyDetailFactory _policyDetailFactory;
        private IMvxJsonConverter _jsonConverter;
        private bool _isBusy;
        private bool _showLogo;

        private string _policyMode;
        private string _premiumPaidCount;
        private decimal _surrenderValue;
        private decimal _ssv;
        private decimal _gsv;
        private decimal _loan;
        private decimal _vestedBonus;
        private decimal _ga;
        private decimal _paidupValue;

       

        public SurrenderLoanCalculatorResultViewModel(IMvxJsonConverter jsonConverter, IPolicyDetailFactory policyDetailFactory, IPlanFactory planFactory)
        {
            _planFactory = planFactory;
            _policyDetailFactory = policyDetailFactory;
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// ShowLogo turns true only after Initialize has finished. Any exception thrown inside
        /// Initialize faults the task this method returns, and IsBusy = false is then never
        /// reached.
        /// </summary>
        private async Task InitializeAsync(PolicyDetailRecord policyDetailRecord)
        {
            IsBusy = true;

            await Task.Factory.StartNew(() => Initialize(policyDetailRecord));

            IsBusy = false;
            ShowLogo = true;
        }

        /// <summary>
        /// The catch swallows every exception raised here. A null param or malformed JSON therefore
        /// leaves the fields as they were when the exception was thrown, and no error is reported.
        /// Failures inside InitializeAsync do not reach this catch, because that method is not
        /// awaited.
        /// </summary>
        public override void Prepare(Dictionary<string,string> param)
        {
            base.Prepare();

            try
            {

                if (param.ContainsKey("policyno"))
                {
                    _policyNo = param["policyno"];
                }

                if (param.ContainsKey("summary"))
                {
                    var summary = param["summary"];
                    var policyDetailRecord = _jsonConverter.DeserializeObject<PolicyDetailRecord>(summary);

                    // A placeholder PolicyDetail is assigned before the background work starts, so
                    // the getters have an object to read until Initialize replaces it.
                    _policyDetail = new PolicyDetail();
                    InitializeAsync(policyDetailRecord);

                }
                else
                {
                    _policyDetail = new PolicyDetail();

                }
            }
            catch { }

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

        public bool ShowLogo
        {
            get { return _showLogo; }
            set
            {
                _showLogo = value;
                RaisePropertyChanged(() => ShowLogo);
            }
        }

        /// <summary>
        /// For example, plan No 814 with Term 20 and Ppt 15 displays as "814 - 20/15".
        /// </summary>
        public string PlanDetail
        {
            get { return $"{_policyDetail.Plan.No} - {_policyDetail.Term}/{_policyDetail.Ppt}"; }
        }

        public string PlanName
        {
            get { return _policyDetail.Plan.Name; }
        }

        public string PolicyMode
        {
            get { return _policyDetail.Mode.ToString(); }
            set {
                _policyMode = value;
                RaisePropertyChanged(() => PolicyMode);
            }
        }
        public string PremiumPaidCount
        {
            get { return _premiumPaidCount; }
            set {
                _premiumPaidCount = value;
                RaisePropertyChanged(() => PremiumPaidCount);
            }
        }
        public decimal SurrenderValue
        {
            get { return _surrenderValue; }
            set {
                _surrenderValue = value;
                RaisePropertyChanged(() => SurrenderValue);
            }
        }
        public decimal Ssv
        {
            get { return _ssv; }
            set
            {
                _ssv = value;
                RaisePropertyChanged(() => Ssv);
            }
        }

        public decimal Gsv
        {
            get { return _gsv; }
            set
            {
                _gsv = value;
                RaisePropertyChanged(() => Gsv);
            }
        }
        public decimal Loan
        {
            get { return _loan; }
            set
            {
                _loan = value;
                RaisePropertyChanged(() => Loan);
            }
        }
        public decimal VestedBonus {
            get { return _vestedBonus; }
            set
            {
                _vestedBonus = value;
                RaisePropertyChanged(() => VestedBonus);
            }
        }

        public decimal Ga
        {
            get { return _ga; }
            set {
                _ga = value;
                RaisePropertyChanged(() => Ga);
            }
        }
        public decimal PaidupValue
        {
            get { return _paidupValue; }
            set {
                _paidupValue = value;
                RaisePropertyChanged(() => PaidupValue);
            }
        }

        /// <summary>
        /// Runs on the background task. PlanDetail, PlanName and PolicyMode are computed from
        /// _policyDetail, so they are raised by hand after the factory replaces it. _calculationOn
        /// must be set before the plan calls below, because each of them reads it. For example,
        /// five premiums paid gives "Premium Paid (&lt;mode&gt;) - 5", where &lt;mode&gt; is
        /// Mode.ToString().
        /// </summary>
        private void Initialize(PolicyDetailRecord policyDetailRecord)
        {
            _policyDetail = _policyDetailFactory.CreateInstance(policyDetailRecord);
            RaisePropertyChanged(() => PlanDetail);
            RaisePropertyChanged(() => PlanName);
            RaisePropertyChanged(() => PolicyMode);
            _calculationOn = policyDetailRecord.CalculationOn;
            PremiumPaidCount = $"Premium Paid ({_policyDetail.Mode.ToString()}) - {_policyDetail.NoOfPremiumPaid}";
            // Plan methods return a non-decimal type; each result widens to decimal for
            // currency display.
            SurrenderValue = _policyDetail.Plan.SurrenderValue(_policyDetail, _calculationOn);
            Ssv = _policyDetail.Plan.SpecialSurrenderValue(_policyDetail, _calculationOn, true);
            Gsv = _policyDetail.Plan.GuaranteedSurrenderValue(_policyDetail, _calculationOn, true);
            Loan = _policyDetail.Plan.LoanAmount(_policyDetail, _calculationOn);
            VestedBonus = _policyDetail.Plan.VestedBonus(_policyDetail, _calculationOn);
            Ga = _policyDetail.Plan.GaAmount(_policyDetail, _calculationOn, true);
            PaidupValue = _policyDetail.Plan.PaidupValue(_policyDetail, _calculationOn, true);
        }
        /// <summary>
        /// While IsBusy is true the figures are still being computed, so sharing is refused instead
        /// of sending a partial quotation. The share task is resolved from the IoC container on
        /// each call.
        /// </summary>
        public void DoShare()
        {
            if (IsBusy)
            {
                return;
            }
            IMvxShareTask shareTask = Mvx.IoCProvider.Resolve<IMvxShareTask>();
            string message = SummarySms();

            shareTask.ShareShort(message);
        }

        /// <summary>
        /// The title includes the holder's name only when it is non-empty, and the policy number
        /// line appears only if Prepare received "policyno". The interim bonus is not stored in a
        /// property; it is recalculated from the plan here. Dates use Constants.DATEFORMAT. The
        /// blank line separates the policy inputs from the two headline results, surrender value
        /// and loan.
        /// </summary>
        public string SummarySms()
        {
            StringBuilder sms = new StringBuilder();

            if (string.IsNullOrEmpty(_policyDetail.Holder.Name))
            {
                sms.AppendLine($"Surrender / Loan Quotation");
            }
            else
            {
                sms.AppendLine($"Surrender / Loan Quotation For {_policyDetail.Holder.Name}");
            }
            if (!string.IsNullOrEmpty(_policyNo))
            {
                sms.AppendLine("Policy No : " + _policyNo);
            }
            sms.AppendLine($"Commencement Dt: {_policyDetail.Doc.ToString(Constants.DATEFORMAT)}");
            sms.AppendLine($"Plan: {_policyDetail.Plan.No}");
            sms.AppendLine($"Term/PPT/Mode: {_policyDetail.Term}/{_policyDetail.Ppt}/{_policyDetail.Mode.ToString()}");
            sms.AppendLine($"SA: {Helper.CurrencyFormat(_policyDetail.Sa, false, false)}");
            sms.AppendLine($"Premium: {Helper.CurrencyFormat(_policyDetail.Premium, false, false)}");
            sms.AppendLine($"FUP: {_policyDetail.Fup.ToString(Constants.DATEFORMAT)}");
            sms.AppendLine($"Calc Dt: {_calculationOn.ToString(Constants.DATEFORMAT)}");
            sms.AppendLine($"Installments Paid: {_policyDetail.NoOfPremiumPaid}");
            sms.AppendLine($"Vested Bonus: {Helper.CurrencyFormat(VestedBonus, false, false)}");
            sms.AppendLine($"Interim Bonus: {Helper.CurrencyFormat(_policyDetail.Plan.InterimBonusAmount(_policyDetail, _calculationOn), false, false)}");
            sms.AppendLine($"G.A.: {Helper.CurrencyFormat(Ga, false, false)}");
            sms.AppendLine($"Paidup Value: {Helper.CurrencyFormat(PaidupValue, false, false)}");
            sms.AppendLine($"GSV: {Helper.CurrencyFormat(Gsv, false, false)}");
            sms.AppendLine($"SSV: {Helper.CurrencyFormat(Ssv, false, false)}");
            sms.AppendLine(string.Empty);
            sms.AppendLine($"Surrender Value: {Helper.CurrencyFormat(SurrenderValue, false, false)}");
            sms.AppendLine($"Loan: {Helper.CurrencyFormat(Loan, false, false)}");

            return sms.ToString();
        }
    }
}
