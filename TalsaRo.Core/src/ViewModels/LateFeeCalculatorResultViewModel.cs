/*
 * Computes a late fee or revival quotation for one policy from a LateFeeCalculatorRecord and
 * exposes its parts as bindable properties. The constructor copies the record into a local
 * PolicyDetail and runs Initialize once. Initialize formats the header strings, then derives
 * premium due, late fee, GST on premiums, GST on the late fee, the grand total and the pay-before
 * date. This order matters because each later figure reads earlier ones. Plan-specific tax comes
 * from a plan object created through the injected IPlanFactory. DoShare turns the same figures
 * into a plain-text summary and hands it to the MvvmCross share plugin.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Text;

namespace TalsaRo.Core.ViewModels
{
    public class LateFeeCalculatorResultViewModel:MvxViewModel
    {
        private PolicyDetail _policyDetail;
        private IPlanFactory _planFactory;
        private DateTime _calculationOn;
        /// <summary>
        /// Number of installments being paid now. It multiplies the premium and bounds the tax
        /// loop, so zero gives zero premium due and zero premium GST.
        /// </summary>
        private int _installmentPaid;
        private string _holderName;
        private string _policyNo;
        private string _planDetail;
        private string _fup;
        private string _calculationDate;
        private decimal _totalPremiumDue;
        private decimal _lateFeeAmount;
        private decimal _lateFeeGST;
        private decimal _serviceTaxAmount;
        private decimal _totalDue;
        private DateTime _lateFeeValidUpto;
        private string _validUpto;

        /// <summary>
        /// Everything is computed inside the constructor, so all figures are ready as soon as it
        /// returns; there is no separate Prepare step.
        /// </summary>
        public LateFeeCalculatorResultViewModel(LateFeeCalculatorRecord lateFeeCalculatorRecord,IPlanFactory planFactory)
        {
            _planFactory = planFactory;
            _policyDetail = new PolicyDetail();
            Initialize(lateFeeCalculatorRecord);
        }

        private void Initialize(LateFeeCalculatorRecord lateFeeCalculatorRecord)
        {
            // Only these four PolicyDetail fields come from the record; the plan object is
            // attached later, inside the tax block.
            _policyDetail.Doc = lateFeeCalculatorRecord.Doc;
            _policyDetail.Mode = lateFeeCalculatorRecord.Mode;
            _policyDetail.Premium = lateFeeCalculatorRecord.Premium;
            _policyDetail.Fup = lateFeeCalculatorRecord.Fup;
            _calculationOn = lateFeeCalculatorRecord.CalculationOn;
            _installmentPaid = lateFeeCalculatorRecord.InstallmentPaid;
            _holderName = lateFeeCalculatorRecord.HolderName;
            _policyNo = lateFeeCalculatorRecord.PolicyNo;
            // Heading text joins the plan number, the mode name and the formatted premium, for
            // example "814 - <mode> - <premium>".
            PlanDetail = string.Format("{0} - {1} - {2}", lateFeeCalculatorRecord.PlanNo, _policyDetail.Mode.ToString(), Helper.CurrencyFormat(_policyDetail.Premium, false, true));
            Fup = string.Format("FUP - {0}", _policyDetail.Fup.ToString(Constants.DATEFORMAT));
            CalculationDate = string.Format("As On - {0}", _calculationOn.ToString(Constants.DATEFORMAT));
            // m is the number of months per installment for the payment mode. It is used to step
            // from FUP to each later due date.
            var m = Helper.MonthsInMode(_policyDetail.Mode);
            var paidupto = _policyDetail.Fup.AddMonths(m * _installmentPaid);
            // Premium due is the plain premium times the installment count, for example 3 × 1,000
            // = 3,000; tax is added separately below.
            TotalPremiumDue = _installmentPaid * _policyDetail.Premium;
            LateFeeAmount = LateFee.LateFeeCalculation(lateFeeCalculatorRecord.PlanNo, _policyDetail.Fup, _policyDetail.Mode, _policyDetail.Premium, _calculationOn, _installmentPaid);
            decimal svctax = 0;
            // If creating the plan or pricing any installment throws, the partial sum is
            // discarded. ServiceTaxAmount then keeps its earlier value, which is zero on a fresh
            // instance, so TotalDue carries no premium GST.
            try
            {
                // Plans 808, 809, 812 and 813 get their premium tax from the plan created for
                // "814". Every other plan number ends up using the plan created from its own
                // number.
                if(lateFeeCalculatorRecord.PlanNo=="808" || lateFeeCalculatorRecord.PlanNo=="812" || lateFeeCalculatorRecord.PlanNo=="809" || lateFeeCalculatorRecord.PlanNo=="813")
                {
                    _policyDetail.Plan = _planFactory.CreateInstance("814");
                }
                else
                {
                    if (_policyDetail.Doc < new DateTime(2014, 1, 1))
                    {
                        _policyDetail.Plan = _planFactory.CreateInstance("14");
                    }
                    
                    _policyDetail.Plan = _planFactory.CreateInstance(lateFeeCalculatorRecord.PlanNo);
                }
                paidupto = _policyDetail.Fup;
                // Installment i falls due i × m months after FUP. With m = 3 and three
                // installments, the dates are FUP, FUP + 3 months and FUP + 6 months. The plan
                // prices each one with tax as of that due date, and the results are summed.
                for (int i = 0; i < _installmentPaid; i++)
                {
                    paidupto = Helper.AddMonths(_policyDetail.Fup, i * m);
                    svctax += _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, paidupto, _calculationOn, _policyDetail.Premium);
                }
                // svctax holds premium plus tax for all installments, so subtracting premium due
                // leaves only the tax. For example, if each of three installments comes back as
                // 1,045, the result is 3,135 − 3,000 = 135.
                ServiceTaxAmount = svctax - TotalPremiumDue;
            }
            catch { }
            // GST on the late fee is computed only when there is a late fee; a zero or negative
            // late fee sets it to 0.
            if (LateFeeAmount > 0)
            {
                LateFeeGST = LateFeeServiceTax.Amount(_policyDetail, _calculationOn, _installmentPaid);
            }
            else
            {
                LateFeeGST = 0;
            }
            // Grand total of the four parts, for example 3,000 premium + 135 premium GST + 60 late
            // fee + 10.80 late-fee GST = 3,205.80.
            TotalDue = TotalPremiumDue + ServiceTaxAmount + LateFeeAmount + LateFeeGST;
            // The date until which this quotation holds is computed from the policy and the
            // calculation date. It is kept as a DateTime and shown as text through ValidUpto.
            _lateFeeValidUpto = LateFee.ValidUpto(_policyDetail, _calculationOn);
            ValidUpto = _lateFeeValidUpto.ToString(Constants.DATEFORMAT);
        }

        

        /// <summary>
        /// Each setter stores the value and raises PropertyChanged so bound views refresh;
        /// Initialize assigns these through the setters.
        /// </summary>
        public string PlanDetail
        {
            get 
            {
               return _planDetail;
            }
            set
            {
                _planDetail = value;
                RaisePropertyChanged(() => PlanDetail);
            }
        }
        public string Fup
        {
            get
            {
                return _fup;
            }
            set
            {
                _fup = value;
                RaisePropertyChanged(() => Fup);
            }
        }
        public string CalculationDate
        {
            get
            {
                return _calculationDate;
            }
            set
            {
                _calculationDate = value;
                RaisePropertyChanged(() => CalculationDate);
            }
        }
        public decimal TotalPremiumDue
        {
            get
            {
                return _totalPremiumDue;
            }
            set
            {
                _totalPremiumDue = value;
                RaisePropertyChanged(() => TotalPremiumDue);
            }
        }
        public decimal LateFeeAmount
        {
            get
            {
                return _lateFeeAmount;
            }
            set
            {
                _lateFeeAmount = value;
                RaisePropertyChanged(() => LateFeeAmount);
            }
        }
        public decimal LateFeeGST
        {
            get
            {
                return _lateFeeGST;
            }
            set
            {
                _lateFeeGST = value;
                RaisePropertyChanged(() => LateFeeGST);
            }
        }
        public decimal ServiceTaxAmount
        {
            get
            {
                return _serviceTaxAmount;
            }
            set
            {
                _serviceTaxAmount = value;
                RaisePropertyChanged(() => ServiceTaxAmount);
            }
        }
        public decimal TotalDue
        {
            get
            {
                return _totalDue;
            }
            set
            {
                _totalDue = value;
                RaisePropertyChanged(() => TotalDue);
            }
        }
        public string ValidUpto
        {
            get
            {
                return _validUpto;
            }
            set
            {
                _validUpto = value;
                RaisePropertyChanged(() => ValidUpto);
            }
        }
        #region PRIVATE METHODS
        /// <summary>
        /// Builds the shareable multi-line quotation from values Initialize has already set. The
        /// holder-name heading and the policy-number line change depending on whether those values
        /// are present.
        /// </summary>
        private string Summary()
        {
            StringBuilder summary = new StringBuilder();

            if (string.IsNullOrEmpty(_holderName))
            {
                summary.AppendLine(string.Format("Late Fee / Revival Quotation"));
            }
            else
            {
                summary.AppendLine(string.Format("Late Fee / Revival Quotation For {0}", _holderName));
            }
            if (!string.IsNullOrEmpty(_policyNo))
            {
                summary.AppendLine("Policy No : " + _policyNo);
            }
            summary.AppendLine(string.Format("Commencement Dt: {0}", _policyDetail.Doc.ToString(Constants.DATEFORMAT)));
            summary.AppendLine(string.Format("Mode: {0}", _policyDetail.Mode.ToString()));
            summary.AppendLine(string.Format("Premium: {0}", Helper.CurrencyFormat(_policyDetail.Premium, false, true)));
            summary.AppendLine(string.Format("Unpaid Since: {0}", _policyDetail.Fup.ToString(Constants.DATEFORMAT)));
            // Installments Due is counted by Helper.Installments from FUP to the calculation date.
            // It can differ from the number of installments actually being paid, shown on the next
            // line.
            summary.AppendLine(string.Format("Installments Due: {0}", Helper.Installments(_policyDetail.Fup, _calculationOn, _policyDetail.Mode)));
            summary.AppendLine(string.Format("Installments to be paid: {0}", _installmentPaid));
            summary.AppendLine(string.Format("Premium Due: {0}", Helper.CurrencyFormat(TotalPremiumDue, false, true)));
            summary.AppendLine(string.Format("GST(Premium): {0}", Helper.CurrencyFormat(ServiceTaxAmount, false, false)));
            summary.AppendLine(string.Format("Late Fee: {0}", Helper.CurrencyFormat(LateFeeAmount, false, false)));
            summary.AppendLine(string.Format("GST(Late Fee): {0}", Helper.CurrencyFormat(LateFeeGST, false, false)));
            summary.AppendLine(string.Format("Net Payable: {0}", Helper.CurrencyFormat(TotalDue, false, false)));
            summary.AppendLine(string.Format("Pay Before: {0}", ValidUpto));
            return summary.ToString();
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Resolves the share task from the MvvmCross IoC container on every call, so the share
        /// plugin must be registered before this runs. The shared text is the output of Summary.
        /// </summary>
        public void DoShare()
        {
            MvvmCross.Plugin.Share.IMvxShareTask share = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Share.IMvxShareTask>();
            var summary = Summary();
            share.ShareShort(summary);
        }
        #endregion
    }
}
