using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Share;
using static TalsaRo.Core.Helpers.Xirr;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Result of the premium calculator, ready reckoner and presentation rows: premium in each mode
    /// with GST, maturity with bonus and FAB, and yield and commission when the settings ask for them.
    /// </summary>
    public class PremiumCalculatorResultViewModel : BaseViewModel<PolicyDetailRecord>
    {
        readonly IPolicyDetailFactory _policyDetailFactory;
        PolicyDetail _policyDetail = new PolicyDetail();
        bool _isBusy;
        IList<ModePremium> _modePremiums = new List<ModePremium>();
        IList<MaturityBreakupRecord> _maturityBreakups = new List<MaturityBreakupRecord>();
        decimal _premium, _serviceTax, _totalPremium, _yield, _firstYearCommission, _secondYearCommission, _subsequentYearCommission, _bonusCommission;
        long _bonus, _fab, _maturityAmount;

        public PremiumCalculatorResultViewModel(IPolicyDetailFactory policyDetailFactory)
        {
            _policyDetailFactory = policyDetailFactory;
        }

        public override void Prepare(PolicyDetailRecord parameter)
        {
            // Not awaited: the figures fill in while IsBusy is shown.
            InitializeAsync(parameter);
        }

        async Task InitializeAsync(PolicyDetailRecord policyDetailRecord)
        {
            IsBusy = true;
            try { await Task.Factory.StartNew(() => Initialize(policyDetailRecord)); }
            finally { IsBusy = false; }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
        }

        public string PlanName => _policyDetail.Plan?.Name;
        public string PlanDetail => _policyDetail.Plan == null ? string.Empty : $"{_policyDetail.Plan.No} - {_policyDetail.Term}/{_policyDetail.Ppt}";
        public string Doc => _policyDetail.Doc.ToString(Constants.DATEFORMAT);
        public string PlanMode => _policyDetail.Mode.ToString();
        public long Sa => _policyDetail.Sa;
        public long AccidentSa => _policyDetail.AccidentSa;
        public int Age => Try(() => _policyDetail.Age);
        public string MaturityDate => _policyDetail.MaturityDate.ToString(Constants.DATEFORMAT);
        public bool ShowYield => Setting.PremiumCalculatorShowYield;
        public bool ShowCommission => Setting.PremiumCalculatorShowCommission;

        public decimal Premium { get { return _premium; } set { _premium = value; RaisePropertyChanged(() => Premium); } }
        public decimal ServiceTax { get { return _serviceTax; } set { _serviceTax = value; RaisePropertyChanged(() => ServiceTax); } }
        public decimal PremiumWithTax => _premium + _serviceTax;
        public decimal TotalPremium { get { return _totalPremium; } set { _totalPremium = value; RaisePropertyChanged(() => TotalPremium); } }
        public IList<ModePremium> ModePremiums { get { return _modePremiums; } set { _modePremiums = value; RaisePropertyChanged(() => ModePremiums); } }
        public long Bonus { get { return _bonus; } set { _bonus = value; RaisePropertyChanged(() => Bonus); } }
        public long Fab { get { return _fab; } set { _fab = value; RaisePropertyChanged(() => Fab); } }
        public long MaturityAmount { get { return _maturityAmount; } set { _maturityAmount = value; RaisePropertyChanged(() => MaturityAmount); } }
        public decimal Annuity => _policyDetail.Plan is IAnnuity ? Try(() => _policyDetail.Annuity) : 0;
        public IList<MaturityBreakupRecord> MaturityBreakups { get { return _maturityBreakups; } set { _maturityBreakups = value; RaisePropertyChanged(() => MaturityBreakups); } }
        public decimal Yield { get { return _yield; } set { _yield = value; RaisePropertyChanged(() => Yield); } }
        public decimal FirstYearCommission { get { return _firstYearCommission; } set { _firstYearCommission = value; RaisePropertyChanged(() => FirstYearCommission); } }
        public decimal SecondYearCommission { get { return _secondYearCommission; } set { _secondYearCommission = value; RaisePropertyChanged(() => SecondYearCommission); } }
        public decimal SubsequentYearCommission { get { return _subsequentYearCommission; } set { _subsequentYearCommission = value; RaisePropertyChanged(() => SubsequentYearCommission); } }
        public decimal BonusCommission { get { return _bonusCommission; } set { _bonusCommission = value; RaisePropertyChanged(() => BonusCommission); } }

        /// <summary>
        /// Commission over the paying term: years 2 and 3 at the second-year rate, later years at
        /// the subsequent rate, as in the presentation report.
        /// </summary>
        public decimal TotalCommission => _firstYearCommission + _bonusCommission + _secondYearCommission * 2 + _subsequentYearCommission * Math.Max(0, _policyDetail.Ppt - 3);

        public ICommand ShareCommand => new MvxCommand(() =>
        {
            if (!IsBusy) Mvx.IoCProvider.Resolve<IMvxShareTask>().ShareShort(SummarySms());
        });

        static T Try<T>(Func<T> func)
        {
            try { return func(); } catch { return default(T); }
        }

        /// <summary>
        /// Maturity is taken with the record's FUP, so a stop-premium FUP gives the reduced value;
        /// a record with no FUP is taken as paid to the end.
        /// </summary>
        void Initialize(PolicyDetailRecord policyDetailRecord)
        {
            var pd = _policyDetailFactory.CreateInstance(policyDetailRecord);
            var plan = pd.Plan;
            if (pd.Fup == DateTime.MinValue) pd.Fup = pd.MaxFupPossible;
            if (pd.Premium == 0) pd.Premium = Try(() => plan.Premium(pd, pd.Doc, 0));
            _policyDetail = pd;
            Premium = pd.Premium;
            ServiceTax = Try(() => plan.ServiceTax(pd.Premium, pd, pd.Doc, pd.Doc));
            ModePremiums = Try(() => plan.ModeWithPremium(pd, pd.Doc, true)) ?? new List<ModePremium>();
            var schedule = Try(() => plan.PaymentSchedule(pd, false, false)) ?? new List<PaymentRecord>();
            TotalPremium = schedule.Where(x => x.Date < pd.Fup).Sum(x => x.Amount);
            Bonus = Try(() => plan.BonusAmount(pd, pd.MaturityDate));
            Fab = Try(() => plan.FabAmount(pd, pd.MaturityDate));
            MaturityAmount = Try(() => plan.SurvivalAmount(pd, pd.MaturityDate));
            MaturityBreakups = Try(() => plan.MaturityBreakup(pd)) ?? new List<MaturityBreakupRecord>();
            if (ShowYield)
            {
                var items = Try(() => pd.CashFlow()) ?? new List<CashInOutRecord>();
                var cash = items.OrderBy(x => x.Date).Select(x => new CashItem { Date = x.Date, Amount = (x.Return - (long)x.Premium) }).ToList();
                Yield = Try(() => (decimal)Xirr.Execute(cash));
            }
            if (ShowCommission)
            {
                var secondYearPremium = Try(() => plan.Premium(pd, pd.Doc.AddYears(1), 0));
                FirstYearCommission = Try(() => plan.CommissionAmount(pd, Helper.AnnualPremium(pd.Premium, pd.Mode), pd.Doc));
                SecondYearCommission = Try(() => plan.CommissionAmount(pd, Helper.AnnualPremium(secondYearPremium, pd.Mode), pd.Doc.AddYears(1)));
                SubsequentYearCommission = Try(() => plan.CommissionAmount(pd, Helper.AnnualPremium(secondYearPremium, pd.Mode), pd.Doc.AddYears(3)));
                BonusCommission = Try(() => plan.BonusCommissionAmount(pd, Helper.AnnualPremium(pd.Premium, pd.Mode), pd.Doc));
            }
            foreach (var name in new[] { nameof(PlanName), nameof(PlanDetail), nameof(Doc), nameof(PlanMode), nameof(Sa), nameof(AccidentSa), nameof(Age),
                nameof(MaturityDate), nameof(PremiumWithTax), nameof(TotalCommission), nameof(Annuity) })
                RaisePropertyChanged(name);
        }

        public string SummarySms()
        {
            var pd = _policyDetail;
            var sms = new StringBuilder();
            sms.AppendLine(string.IsNullOrWhiteSpace(pd.Holder?.Name) ? "Premium / Maturity Quotation" : $"Premium / Maturity Quotation For {pd.Holder.Name}");
            sms.AppendLine($"Plan: {PlanDetail} {PlanName}");
            sms.AppendLine($"Commencement Dt: {Doc}");
            sms.AppendLine($"Age: {Age}");
            sms.AppendLine($"SA: {Helper.CurrencyFormat(Sa, false, false)}");
            if (AccidentSa > 0) sms.AppendLine($"Accident SA: {Helper.CurrencyFormat(AccidentSa, false, false)}");
            sms.AppendLine($"Premium ({PlanMode}): {Helper.CurrencyFormat(Premium, false, false)} + GST {Helper.CurrencyFormat(ServiceTax, false, true)} = {Helper.CurrencyFormat(PremiumWithTax, false, true)}");
            foreach (var mp in ModePremiums)
                sms.AppendLine($"{mp.Mode} (with GST): {Helper.CurrencyFormat(mp.Premium, false, true)}");
            sms.AppendLine($"Total Premium: {Helper.CurrencyFormat(TotalPremium, false, false)}");
            sms.AppendLine($"Maturity Dt: {MaturityDate}");
            if (Bonus > 0) sms.AppendLine($"Bonus: {Helper.CurrencyFormat(Bonus, false, false)}");
            if (Fab > 0) sms.AppendLine($"FAB: {Helper.CurrencyFormat(Fab, false, false)}");
            sms.AppendLine($"Maturity: {Helper.CurrencyFormat(MaturityAmount, false, false)}");
            if (ShowYield) sms.AppendLine($"Yield: {Yield:P2}");
            if (ShowCommission) sms.AppendLine($"Commission (1st year incl. bonus): {Helper.CurrencyFormat(FirstYearCommission + BonusCommission, false, false)}");
            return sms.ToString();
        }
    }
}
