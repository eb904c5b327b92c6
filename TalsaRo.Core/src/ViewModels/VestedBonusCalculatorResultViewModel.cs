/*
 * Shows the vested bonus for one policy. Unlike the other result view models, it receives its
 * PolicyDetailRecord through the constructor, which starts InitializeAsync without awaiting it.
 * Initialize copies the record field by field into _policyDetail, creating the plan through
 * IPlanFactory and looking up riders through IRiderService. It then sets the Doc text, PlanDetail
 * and VestedBonus. The IsBusy setter also drives ShowLogo as its inverse. DoShare builds a short
 * bonus message and passes it to the MvvmCross share plugin.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using System;
using System.Text;
using MvvmCross.ViewModels;
using TalsaRo.Core.Helpers;
using MvvmCross.Plugin.Share;
using System.Threading.Tasks;
using MvvmCross;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.ViewModels
{
    public class VestedBonusCalculatorResultViewModel : MvxViewModel
    {
        private PolicyDetail _policyDetail;
        private IPlanFactory _planFactory;
        private DateTime _calculationOn;
        private IRiderService _riderService;
        private bool _isBusy;
        private bool _showLogo;

        private string _planDetail;
        private string _doc;
        private decimal _vestedBonus;



        /// <summary>
        /// The constructor returns while initialization is still running, so Doc, PlanDetail and
        /// VestedBonus arrive later through change notifications. _policyDetail must be assigned
        /// before InitializeAsync, because UpdatePolicyDetail fills that instance rather than
        /// creating one.
        /// </summary>
        public VestedBonusCalculatorResultViewModel(PolicyDetailRecord policyDetailRecord, IPlanFactory planFactory, IRiderService riderService)
        {
            _planFactory = planFactory;
            _riderService = riderService;
            _policyDetail = new PolicyDetail();
            InitializeAsync(policyDetailRecord);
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
                // ShowLogo is hidden while busy. The ShowLogo = true in InitializeAsync repeats
                // what IsBusy = false already does.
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

       
        public string Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
                RaisePropertyChanged(() => Doc);
            }
        }
        public decimal VestedBonus
        {
            get { return _vestedBonus; }
            set { _vestedBonus = value;
                RaisePropertyChanged(() => VestedBonus);
            }
        }

        private async Task InitializeAsync(PolicyDetailRecord policyDetailRecord)
        {
            IsBusy = true;

            await Task.Factory.StartNew(() => Initialize(policyDetailRecord));

            IsBusy = false;
            ShowLogo = true;
        }

        private void Initialize(PolicyDetailRecord policyDetailRecord)
        {
            UpdatePolicyDetail(policyDetailRecord);
            Doc = "DOC - " + _policyDetail.Doc.ToString(Constants.DATEFORMAT);
            PlanDetail = $"{_policyDetail.Plan.No} - {_policyDetail.Term}/{_policyDetail.Ppt}";
            // The bonus is valued at _calculationOn, which UpdatePolicyDetail sets, so
            // UpdatePolicyDetail must run first.
            VestedBonus =  _policyDetail.Plan.VestedBonus(_policyDetail, _calculationOn);
        }

        /// <summary>
        /// The method appends to Members and Riders instead of replacing them, so it relies on the
        /// empty PolicyDetail created in the constructor. Each member is copied into a new Member
        /// that carries only name, Dob and gender.
        /// </summary>
        private void UpdatePolicyDetail(PolicyDetailRecord policyDetailRecord)
        {
            _policyDetail.Plan = _planFactory.CreateInstance(policyDetailRecord.PlanNo);
            foreach (var policyMember in policyDetailRecord.Members)
            {
                _policyDetail.Members.Add(new PolicyMember()
                {
                    Member = new Member()
                    {
                        Name = policyMember.Member.Name,
                        Dob = policyMember.Member.Dob,
                        Gender = policyMember.Member.Gender
                    },
                    MemberType = policyMember.MemberType
                });
            }
            _policyDetail.Doc = policyDetailRecord.Doc;
            _policyDetail.Term = policyDetailRecord.Term;
            _policyDetail.Ppt = policyDetailRecord.Ppt;
            _policyDetail.AccumulationTerm = policyDetailRecord.AccumulationTerm;
            _policyDetail.Mode = policyDetailRecord.Mode;
            _policyDetail.Sa = policyDetailRecord.Sa;
            _policyDetail.Premium = policyDetailRecord.Premium;
            _policyDetail.Fup = policyDetailRecord.Fup;
            _policyDetail.LoyaltyBasedOn = policyDetailRecord.LoyaltyBasedOn;
            _policyDetail.LaRate = policyDetailRecord.LaRate;
            _policyDetail.AnnuityMode = policyDetailRecord.AnnuityMode;
            _policyDetail.AnnuityOption = policyDetailRecord.AnnuityOption;
            _policyDetail.BonusRate = policyDetailRecord.BonusRate;
            _policyDetail.BonusStepRate = policyDetailRecord.BonusStepRate;
            _policyDetail.ChildAge = policyDetailRecord.ChildAge;
            _calculationOn = policyDetailRecord.CalculationOn;
            // Riders are processed after members because each rider's Member is found by name
            // among the members just added.
            foreach (var policyRider in policyDetailRecord.Riders)
            {
                Member member = _policyDetail.GetMemberByName(policyRider.Member.Name);
                _policyDetail.Riders.Add(new RiderDetail()
                {
                    Member = member,
                    Rider = _riderService.FindRiderById(policyRider.RiderId),
                    Term = policyRider.Term,
                    Ppt = policyRider.Ppt,
                    Sa = policyRider.Sa,
                    Premium = policyRider.Premium
                });

            }
        }

        public void DoShare()
        {
            IMvxShareTask shareTask = Mvx.IoCProvider.Resolve<IMvxShareTask>();
            string message = Summary();

            shareTask.ShareShort(message);
        }

        /// <summary>
        /// The greeting uses Holder.Name without checking it, so an empty name produces "Dear , As
        /// On ...". The last line completes the greeting sentence: "FUP: &lt;date&gt; is &lt;bonus
        /// amount&gt;".
        /// </summary>
        private string Summary()
        {
            StringBuilder sms = new StringBuilder();

            sms.AppendLine($"Dear {_policyDetail.Holder.Name}, As On {_calculationOn.ToString(Constants.DATEFORMAT)} Bonus Vested On your policy with details");
            sms.AppendLine($"Commencement Dt: {_policyDetail.Doc.ToString(Constants.DATEFORMAT)}");
            sms.AppendLine($"Plan: {_policyDetail.Plan.No}");
            sms.AppendLine($"Term/PPT/Mode: {_policyDetail.Term}/{_policyDetail.Ppt}/{_policyDetail.Mode.ToString()}");
            sms.AppendLine($"SA: {Helper.CurrencyFormat(_policyDetail.Sa, false, false)}");
            sms.AppendLine($"FUP: {_policyDetail.Fup.ToString(Constants.DATEFORMAT)} is {Helper.CurrencyFormat(VestedBonus, false, false)}");
            return sms.ToString();
        }

    }
}
