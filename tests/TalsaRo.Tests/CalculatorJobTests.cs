using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;

namespace TalsaRo.Tests
{
    /// <summary>
    /// The calculators, Ready Reckoner and Plan Summary, each opened through the home menu of the app as the
    /// example starts it, on the system DB's sample rates.
    /// </summary>
    [Collection("App")]
    public class CalculatorJobTests
    {
        readonly List<MvxMessage> _heard = new List<MvxMessage>();
        readonly MvxSubscriptionToken[] _tokens;

        public CalculatorJobTests()
        {
            ExampleApp.Start();
            var m = Mvx.Resolve<IMvxMessenger>();
            _tokens = new[] { m.Subscribe<ApplicationExceptionMessage>(_heard.Add), m.Subscribe<SelectedMessage>(_heard.Add) };
        }

        string Told => _heard.OfType<ApplicationExceptionMessage>().LastOrDefault()?.Message;

        static T Child<T>(Func<CalculatorResultViewModel, T> child) where T : class
            => Until(() => child(Shown<CalculatorResultViewModel>()) is T c && !Busy(c) ? c : null);

        static void Policy(PolicyDetailViewModel pd, string doc, string plan, string age, string term, string sa)
        {
            pd.Doc = doc;
            pd.PlanNo = plan;
            pd.HolderAge = age;
            pd.Term = term;
            pd.Sa = sa;
        }

        [Fact]
        public void PremiumMaturityRefusesAnAgeOutOfRangeAndGivesPremiumsByModeMaturityYieldAndCommission()
        {
            var vm = Menu<PremiumCalculatorViewModel>(100);
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Select Plan", Told);
            // Two years and eight months old: three near birthday, but only 17 completed at maturity.
            Policy(vm.PolicyDetailViewModel, "01/06/2025", "860", null, "15", "100000");
            vm.PolicyDetailViewModel.HolderDob = "01/10/2022";
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Min Maturity Age must be 18 Yrs Completed", Told);
            Policy(vm.PolicyDetailViewModel, "01/06/2025", "914", "60", "15", "1000000");
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Age must be between 8 years completed and 55 near birthday", Told);
            vm.PolicyDetailViewModel.HolderAge = "40";
            vm.ShowYield = vm.ShowCommission = true;
            try
            {
                vm.SummaryCommand.Execute(null);
                var r = Shown<PremiumCalculatorResultViewModel>();
                Assert.Equal((58887m, 2650m), (r.Premium, r.ServiceTax));
                Assert.Equal(new[] { 61537m, 31098m, 15715m, 5238m, 5238m }, r.ModePremiums.Select(m => m.Premium));
                Assert.Equal((600000L, 25000L, 1625000L), (r.Bonus, r.Fab, r.MaturityAmount));
                Assert.Equal((0.0701m, 14722m, 5889m), (Math.Round(r.Yield, 4), r.FirstYearCommission, r.BonusCommission));
            }
            finally
            {
                vm.ShowYield = vm.ShowCommission = false;
            }
        }

        [Fact]
        public void PremiumMaturityWantsTheOptionOfAnOptionPlanAndPricesTheOneChosen()
        {
            var vm = Menu<PremiumCalculatorViewModel>(100);
            var pd = vm.PolicyDetailViewModel;
            Policy(pd, "01/06/2025", "855", "30", "20", "2500000");
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Option Must be selected", Told);
            pd.Option = pd.Options.Single(o => o.Name == "Smoking (Level SA)");
            vm.SummaryCommand.Execute(null);
            var r = Shown<PremiumCalculatorResultViewModel>();
            Assert.Equal(("855 - 20/20", 7525m), (r.PlanDetail, r.Premium));
            // A plan paying out at intervals starts at its own payout mode, so its maturity is worked out.
            ExampleApp.Navigation.Close(r);
            Policy(pd, "01/06/2025", "865", "30", "10", "2000000");
            pd.Option = pd.Options.Single(o => o.Name == "C (Single Prem - Level Income)");
            vm.SummaryCommand.Execute(null);
            r = Shown<PremiumCalculatorResultViewModel>();
            Assert.Equal((1600000m, 293760L, 2), (r.Premium, r.MaturityAmount, r.MaturityBreakups.Count));
        }

        [Fact]
        public void PremiumMaturityTakesAHealthPlanHolderAtTheOldestEntryAge()
        {
            var pd = Menu<PremiumCalculatorViewModel>(100).PolicyDetailViewModel;
            pd.Doc = "01/06/2025";
            pd.PlanNo = "904";
            pd.HealthPlanMemberCommand.Execute(null);
            var member = Shown<HealthPlanMemberViewModel>();
            member.Name = "Holder";
            member.GenderValue = member.GenderItems[0];
            member.Dob = "01/06/1960";
            member.Relationship = member.Relationships.Single(r => r.Id == MemberType.Holder);
            member.Idb = "1000";
            member.AddMemberCommand.Execute(null);
            Assert.Empty(member.Errors);
            Assert.Single(member.PolicyMembers);
        }

        [Fact]
        public void PremiumMaturityTakesThePlanFromPlanSearch()
        {
            var pd = Menu<PremiumCalculatorViewModel>(100).PolicyDetailViewModel;
            Click(Droid.Resource.Id.btnPlanSearch);
            var search = Shown<PlanSearchViewModel>();
            search.DoPlanSelectCommand.Execute(search.Plans.Single(p => p.No == "914"));
            Assert.Equal(("914", "New Endowment Plan"), (pd.PlanNo, pd.PlanName));
        }

        [Fact]
        public void PremiumMaturityWantsTheAnnuityOptionAndModeOfAnAnnuityPlanAndGivesTheAnnuity()
        {
            var vm = Menu<PremiumCalculatorViewModel>(100);
            var pd = vm.PolicyDetailViewModel;
            Policy(pd, "01/06/2025", "857", "60", null, "1000000");
            vm.SummaryCommand.Execute(null);
            Assert.Equal("AnnuityOption must be enetered", Told);
            pd.AnnuityOption = pd.AnnuityOptions.Single(a => a.Name == "Annuity For Life");
            vm.SummaryCommand.Execute(null);
            Assert.Equal("AnnuityMode must be enetered", Told);
            pd.AnnuityMode = pd.AnnuityModes.Single(m => m.ModeString == "Mly");
            vm.SummaryCommand.Execute(null);
            var r = Shown<PremiumCalculatorResultViewModel>();
            Assert.Equal((1000000m, 18000m, 7170m), (r.Premium, r.ServiceTax, r.Annuity));
        }

        [Fact]
        public void SurrenderLoanWantsTheFupThenGivesSurrenderSsvGsvLoanBonusAndPaidUpValue()
        {
            var vm = Menu<SurrenderLoanCalculatorViewModel>(200);
            Policy(vm.PolicyDetailViewModel, "01/06/2014", "814", "30", "21", "500000");
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Enter FUP", Told);
            vm.PolicyDetailViewModel.Fup = "01/06/2024";
            vm.PolicyDetailViewModel.CalculationDate = "01/12/2025";
            vm.SummaryCommand.Execute(null);
            var r = Shown<SurrenderLoanCalculatorResultViewModel>();
            Assert.Equal("Premium Paid (Yly) - 10", r.PremiumPaidCount);
            Assert.Equal(new[] { 294322m, 294322m, 235978m, 212214m, 191000m, 238095m }, new[] { r.SurrenderValue, r.Ssv, r.Gsv, r.Loan, r.VestedBonus, r.PaidupValue });
            Option(Droid.Resource.Id.action_share);
            Assert.StartsWith("[share] Surrender / Loan Quotation", HostLog.Entries.Last());
        }

        [Fact]
        public void LateFeeTakesThePlanFromPlanSearchAndGivesTheTotalDueWithLateFeeAndGst()
        {
            var vm = Menu<LateFeeCalculatorViewModel>(300);
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Doc should not be empty", Told);
            Click(Droid.Resource.Id.btnPlanSearch);
            var search = Shown<PlanSearchViewModel>();
            search.DoPlanSelectCommand.Execute(search.Plans.Single(p => p.No == "914"));
            Assert.Same(vm, ExampleApp.Current);
            Assert.Equal("New Endowment Plan", vm.PlanName);
            vm.Doc = "01/06/2021";
            vm.Premium = "21787";
            vm.Fup = "01/06/2025";
            vm.CalculationDate = "15/11/2025";
            vm.SummaryCommand.Execute(null);
            var r = Shown<CalculatorResultViewModel>().LateFeeCalculatorResultViewModel;
            Assert.Equal(new[] { 21787m, 490m, 1035m, 186m, 23498m }, new[] { r.TotalPremiumDue, r.ServiceTaxAmount, r.LateFeeAmount, r.LateFeeGST, r.TotalDue });
            Assert.Equal("14/12/2025", r.ValidUpto);
            Option(Droid.Resource.Id.action_share);
            Assert.StartsWith("[share] Late Fee / Revival Quotation", HostLog.Entries.Last());
        }

        [Fact]
        public void BackDatingTellsTheFirstErrorThenSuggestsTheDateBeforeTheAgeRises()
        {
            var vm = Menu<BackDatingCalculatorViewModel>(400);
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Select Plan", Told);
            Policy(vm.PolicyDetailViewModel, "15/12/2025", "914", null, "21", "500000");
            vm.PolicyDetailViewModel.HolderDob = "01/05/1995";
            vm.SummaryCommand.Execute(null);
            var r = Child(c => c.BackDatingCalculatorResultViewModel);
            Assert.Equal(("15/12/2025", "15/10/2025", "Suggested"), (r.OldDoc, r.NewDoc, r.Verdict));
            Assert.Equal(new[] { 21859m, 21787m, 166m, 1326m }, new[] { r.OldPremium, r.NewPremium, r.InterestAmount, r.Saving });
            Option(Droid.Resource.Id.action_share);
            Assert.StartsWith("[share] Back Dating Suggestion", HostLog.Entries.Last());
            // The user types another date into the result's field; one earlier than the plan allows is refused.
            var newDoc = AndroidHost.Views(AndroidHost.Current).OfType<Android.Widget.EditText>().Single();
            newDoc.Text = "15/11/2025";
            Assert.Equal((21859m, 0m, "Not Suggested"), (r.NewPremium, r.Saving, r.Verdict));
            newDoc.Text = "15/12/2024";
            Assert.Equal(("15/11/2025", "[snackbar] Backdating allowed upto 01/04/2025 [Ok]"), (r.NewDoc, HostLog.Entries.Last()));
        }

        [Fact]
        public void MedicalRequirementAddsUpTheSucOfThePoliciesListedAndNamesTheReports()
        {
            var vm = Menu<MedicalCalculatorViewModel>(500);
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Holder Birthdate should not be empty", Told);
            vm.HolderAge = "45";
            foreach (var (plan, sa) in new[] { ("914", "2500000"), ("855", "110000000") })
            {
                vm.AddNewPolicyCommand.Execute(null);
                vm.PolicyDetailViewModel.PlanNo = plan;
                vm.PolicyDetailViewModel.Term = "20";
                vm.PolicyDetailViewModel.Sa = sa;
                // The policy dialog's Save, as QuotationActivity.Save does for a quotation's policies.
                vm.AddToList();
            }
            var today = vm.CalculationDate;
            vm.CalculationDate = "31/13/2025";
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Invalid Calculation On", Told);
            Assert.Same(vm, ExampleApp.Current);
            vm.CalculationDate = today;
            vm.SummaryCommand.Execute(null);
            var r = Shown<CalculatorResultViewModel>().MedicalCalculatorResultViewModel;
            Assert.Equal((0m, 195000000m, 0m), (r.HealthSuc, r.NonHealthSuc, r.CdaSuc));
            Assert.Equal(new[] { "General", "Special / Professional" }, r.MedicalReports.Select(x => x.Heading));
            Assert.StartsWith("MER,ECG,SBT-13,", r.MedicalReports[0].Report);
            Option(Droid.Resource.Id.action_share);
            Assert.StartsWith("[share] The plans you have opted for your insurance needs have", HostLog.Entries.Last());
        }

        [Fact]
        public void MaturityInstallmentRefusesYearsOutsideTwoToTenAndSplitsTheAmount()
        {
            var vm = Menu<MaturityInstallmentViewModel>(600);
            vm.Amount = "1000000";
            vm.Year = "11";
            Assert.Equal("Year must be between 2-10", Told);
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Invalid Years. Valid Range 2 - 10", vm.ErrorMessage);
            vm.Year = "5";
            vm.SummaryCommand.Execute(null);
            Assert.Equal((218820m, 110670m), (Shown<MaturityInstallmentViewModel>().YlyInstallment, vm.HlyInstallment));
            // A year refused later is not replaced by the last one that was accepted.
            vm.Year = "11";
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Invalid Years. Valid Range 2 - 10", vm.ErrorMessage);
        }

        [Fact]
        public void YieldIsTheXirrOfTheRowsCashFlows()
        {
            var vm = Menu<YieldCalculatorViewModel>(800);
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Invalid Years", vm.ErrorMessage);
            vm.PlanMode = vm.Modes[0];
            vm.StartDate = "01/01/2020";
            vm.Year = "5";
            Assert.Equal(6, vm.Items.Count);
            foreach (var (row, cashIn, cashOut) in new[] { (0, "10000", "0"), (5, "0", "65000") })
            {
                vm.ItemSelectCommand.Execute(vm.Items[row]);
                var dialog = ((Droid.Views.Calculators.YieldCalculatorActivity)ExampleApp.View).SupportFragmentManager.Fragments.OfType<Droid.Views.Calculators.YieldCalculatorDetailFragment>().Single();
                vm.CashIn = cashIn;
                vm.CashOut = cashOut;
                dialog.View.FindViewById<Android.Widget.Button>(Droid.Resource.Id.save_button).PerformClick();
            }
            Assert.Equal(new[] { 10000m, 10000m, 10000m, 10000m, 10000m, 0m }, vm.Items.Select(i => i.CashIn));
            vm.SummaryCommand.Execute(null);
            Assert.Equal(0.0887m, Math.Round(Shown<YieldCalculatorViewModel>().Yield, 4));
        }

        [Fact]
        public void VestedBonusWantsTheFupThenGivesTheBonusToTheLastValuation()
        {
            var vm = Menu<VestedBonusCalculatorViewModel>(900);
            Policy(vm.PolicyDetailViewModel, "28/03/2016", "814", "35", "20", "200000");
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Enter FUP", Told);
            vm.PolicyDetailViewModel.Fup = "28/03/2026";
            vm.PolicyDetailViewModel.CalculationDate = "01/06/2026";
            vm.SummaryCommand.Execute(null);
            var r = Child(c => c.VestedBonusCalculatorResultViewModel);
            Assert.Equal(("814 - 20/20", 52600m), (r.PlanDetail, r.VestedBonus));
            Option(Droid.Resource.Id.action_share);
            Assert.StartsWith("[share] Dear Holder, As On 01/06/2026 Bonus Vested", HostLog.Entries.Last());
        }

        [Fact]
        public void BmiGivesTheIndexAndTheStandardRangeAndForAMinorBothRanges()
        {
            var vm = Menu<BmiCalculatorViewModel>(910);
            vm.SummaryCommand.Execute(null);
            Assert.Equal("Invalid Age", vm.ErrorMessage);
            vm.Age = "35";
            vm.Feet = "5";
            vm.Inches = "7";
            vm.Weight = "70";
            vm.SummaryCommand.Execute(null);
            Assert.Equal((24.2m, "17 - 29", false), (Shown<BmiCalculatorViewModel>().BmiResult, vm.StandardBmi, vm.Minor));
            vm.Age = "12";
            vm.Unit = vm.Units[1];
            vm.Cm = "150";
            vm.Weight = "40";
            vm.SummaryCommand.Execute(null);
            Assert.Equal((17.8m, true, "15.5 - 22.5", "15 - 24"), (Shown<BmiCalculatorViewModel>().BmiResult, vm.Minor, vm.StandardBmiBoys, vm.StandardBmiGirls));
        }

        [Fact]
        public void ReadyReckonerListsPremiumsForEachTermInPagesAndARowOpensItsPremiumResult()
        {
            var vm = Menu<ReadyReckonerViewModel>(10);
            vm.DoGenerateReportCommand.Execute(null);
            Assert.Equal("Invalid Plan No", vm.ErrorMessage);
            Click(Droid.Resource.Id.btnPlanSearch);
            var search = Shown<PlanSearchViewModel>();
            search.Name = "Endowment";
            search.DoPlanSelectCommand.Execute(search.Plans.Single(p => p.No == "914"));
            vm.HolderAge = "30";
            vm.Sa = "500000";
            vm.DoGenerateReportCommand.Execute(null);
            Assert.Equal(Enumerable.Range(12, 16), Shown<ReadyReckonerViewModel>().Items.Select(i => i.Term));
            Assert.True(vm.CanLoadMore);
            AndroidHost.Views(AndroidHost.Current).OfType<MvxListView>().Single().Scroll(10, 6, 16);
            Assert.Equal((24, false), (vm.Items.Count, vm.CanLoadMore));
            var row = vm.Items.Single(i => i.Term == 21);
            vm.DoItemSelectCommand.Execute(row);
            var r = Shown<PremiumCalculatorResultViewModel>();
            Assert.Equal(("914 - 21/21", row.YlyPremiumWithServiceTax), (r.PlanDetail, r.PremiumWithTax));
            r.ShareCommand.Execute(null);
            Assert.StartsWith("[share] Premium / Maturity Quotation", HostLog.Entries.Last());
        }

        [Fact]
        public void PlanSummaryListsActiveAndInactivePlansFiltersByNameAndAsksForTheBrochure()
        {
            var vm = Menu<PlanSummaryViewModel>(12);
            Assert.Contains(vm.ActivePlans, p => p.No == "914");
            Assert.Contains(vm.InactivePlans, p => p.No == "814");
            vm.Name = "Endowment";
            Assert.All(vm.ActivePlans.Concat(vm.InactivePlans), p => Assert.Contains("Endowment", p.Name));
            Assert.Contains(vm.InactivePlans, p => p.No == "814");
            vm.DoPlanSelectCommand.Execute(vm.ActivePlans.Single(p => p.No == "914"));
            var picked = _heard.OfType<SelectedMessage>().Single();
            Assert.Equal(("PlanSummary", 914), (picked.Tag, picked.IntValue));
            // The folder picker's Save stores the setting, then opens the plan's PDF.
            var from = AndroidHost.Intents.Count;
            ((TalsaRo.Droid.Views.PlanSummary.PlanSummaryActivity)ExampleApp.View).Save();
            Assert.Equal(Android.Content.Intent.ActionView, AndroidHost.Intents.Skip(from).Single().Action);
        }
    }
}
