/*
 * Receives a navigation dictionary of strings and uses its "type" entry to pick one of four
 * calculator result kinds. It then turns the JSON in its "summary" entry into the matching record
 * type and wraps it in the corresponding child view model. Prepare does all of this work once.
 * After that, the four child view model properties are the only output, and Prepare assigns only
 * the one that matches ResultType. The plan, policy and rider services injected in the constructor
 * are passed straight through to whichever child is built.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Navigated to with a parameter dictionary. The keys read are "summary", "type", "date" and
    /// "policyno", and a missing key simply leaves its local value at its starting default.
    /// </summary>
    public class CalculatorResultViewModel:MvxViewModel<Dictionary<string,string>>
    {
        private PolicyDetail _policyDetail;
        private MvvmCross.Base.IMvxJsonConverter _jsonConverter;
        private IPlanFactory _planFactory;
        private IPolicyDetailFactory _policyFactory;
        private DateTime _calculationOn;
        private string _policyNo;
        private LateFeeCalculatorRecord _lateFeeCalculatorRecord;
        private IRiderService _riderService;
        /// <summary>
        /// Set only from the "type" entry in Prepare. An unmatched or missing type leaves the
        /// enum's default value, so which branch runs then depends on which member has the value
        /// zero.
        /// </summary>
        private CalculatorResultType _resultType;
        private LateFeeCalculatorResultViewModel _lateFeeCalculatorResultViewModel;
        private BackDatingCalculatorResultViewModel _backDatingCalculatorResultViewModel;
        private VestedBonusCalculatorResultViewModel _vestedBonusCalculatorResultViewModel;
        private MedicalCalculatorResultViewModel _medicalCalculatorResultViewModel;
        public CalculatorResultViewModel(MvvmCross.Base.IMvxJsonConverter jsonConverter, IPlanFactory planFactory,IRiderService riderService,IPolicyDetailFactory policyFactory)
        {
            _jsonConverter = jsonConverter;
            _planFactory = planFactory;
            _policyDetail = new PolicyDetail();
            _riderService = riderService;
            _policyFactory = policyFactory;
        }
        /// <summary>
        /// Must run before the view reads any result property, because this is the only place any
        /// child view model is created.
        /// </summary>
        public override void Prepare(Dictionary<string,string> param)
        {
            base.Prepare();
            // Starting with empty strings means a missing key never reaches the dictionary
            // indexer, so no KeyNotFoundException is thrown here.
            var summary = string.Empty;
            var type = string.Empty;
            var date = string.Empty;
            if (param.ContainsKey("summary"))
            {
                summary = param["summary"];
            }
            if (param.ContainsKey("type"))
            {
                type = param["type"];
            }
            if(param.ContainsKey("date"))
            {
                date = param["date"];
            }
            if(param.ContainsKey("policyno"))
            {
                _policyNo = param["policyno"];
            }
            
            // Matching is against the enum member names and is case-sensitive; for example,
            // "LateFee" selects CalculatorResultType.LateFee. Any other string leaves _resultType
            // unchanged.
            if(type==CalculatorResultType.LateFee.ToString())
            {
                _resultType = CalculatorResultType.LateFee;

            }
            else if(type==CalculatorResultType.BackDating.ToString())
            {
                _resultType = CalculatorResultType.BackDating;
            }
            else if(type==CalculatorResultType.VestedBonus.ToString())
            {
                _resultType = CalculatorResultType.VestedBonus;
            }
            else if (type == CalculatorResultType.MedicalCalculator.ToString())
            {
                _resultType = CalculatorResultType.MedicalCalculator;
            }
            // Each branch expects a different JSON shape in summary: a LateFeeCalculatorRecord for
            // late fee, a single PolicyDetailRecord for back dating and vested bonus, and a list
            // of PolicyDetailRecord for the medical calculator.
            if (_resultType==CalculatorResultType.LateFee)
            {
                // If deserializing or building the child throws, the exception is swallowed. The
                // property then stays unassigned and no change notification is raised, so the view
                // shows no result instead of failing.
                try
                {
                    LateFeeCalculatorRecord result = _jsonConverter.DeserializeObject<LateFeeCalculatorRecord>(summary);
                    this.LateFeeCalculatorResultViewModel = new LateFeeCalculatorResultViewModel(result,_planFactory);
                }
                catch { }
            }
            else if(_resultType==CalculatorResultType.BackDating)
            {
                try
                {
                    PolicyDetailRecord result = _jsonConverter.DeserializeObject<PolicyDetailRecord>(summary);
                    this.BackDatingCalculatorResultViewModel = new BackDatingCalculatorResultViewModel(result, _policyFactory);
                }
                catch { }
            }
            else if(_resultType==CalculatorResultType.VestedBonus)
            {
                try
                {
                    PolicyDetailRecord result = _jsonConverter.DeserializeObject<PolicyDetailRecord>(summary);
                    this.VestedBonusCalculatorResultViewModel = new VestedBonusCalculatorResultViewModel(result,_planFactory,_riderService);
                }
                catch { }
            }
            else if (_resultType == CalculatorResultType.MedicalCalculator)
            {
                try
                {
                    List<PolicyDetailRecord> results = _jsonConverter.DeserializeObject<List<PolicyDetailRecord>>(summary);
                    // Only the medical branch uses the "date" entry. Helper.DateParse fills dateOn
                    // from that string, and the medical child receives it as its date.
                    DateTime dateOn;
                    Helper.DateParse(date, out dateOn);
                    this.MedicalCalculatorResultViewModel = new MedicalCalculatorResultViewModel(results, _policyFactory, dateOn);
                }
                catch { }
            }
           
        }

        
        /// <summary>
        /// Read-only to callers; it tells the view which of the four child properties below Prepare
        /// filled.
        /// </summary>
        public CalculatorResultType ResultType
        {
            get
            {
                return _resultType;
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged, so a view already bound when Prepare assigns the
        /// child is refreshed.
        /// </summary>
        public LateFeeCalculatorResultViewModel LateFeeCalculatorResultViewModel
        {
            get
            { 
                return _lateFeeCalculatorResultViewModel; 
            }
            set
            {
                _lateFeeCalculatorResultViewModel = value;
                RaisePropertyChanged(() => LateFeeCalculatorResultViewModel);
            }
           
        }
        public BackDatingCalculatorResultViewModel BackDatingCalculatorResultViewModel
        {
            get
            { return _backDatingCalculatorResultViewModel; }
            set
            {
                _backDatingCalculatorResultViewModel = value;
                RaisePropertyChanged(() => BackDatingCalculatorResultViewModel);
            }

        }
        public VestedBonusCalculatorResultViewModel VestedBonusCalculatorResultViewModel
        {
            get
            {
                return _vestedBonusCalculatorResultViewModel;
            }
            set
            {
                _vestedBonusCalculatorResultViewModel = value;
                RaisePropertyChanged(() => VestedBonusCalculatorResultViewModel);
            }
        }
        public MedicalCalculatorResultViewModel MedicalCalculatorResultViewModel
        {
            get
            {
                return _medicalCalculatorResultViewModel;
            }
            set
            {
                _medicalCalculatorResultViewModel = value;
                RaisePropertyChanged(() => MedicalCalculatorResultViewModel);
            }
        }


    }
    
}
