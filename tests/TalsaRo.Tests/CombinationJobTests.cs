using System.Windows.Input;

namespace TalsaRo.Tests
{
    /// <summary>
    /// The six entries of the Combinations menu: register, design screen and combination report,
    /// on a holder (and child) made through the design screen's own create command.
    /// </summary>
    [Collection("App")]
    public class CombinationJobTests
    {
        public CombinationJobTests()
        {
            FreshStart();
            Answer("Yes");
        }

        static T Ready<T>() where T : CombinationViewModel
        {
            var vm = Assert.IsAssignableFrom<T>(ExampleApp.Current);
            for (var i = 0; i < 400 && vm.Loading; i++)
                Thread.Sleep(50);
            return vm;
        }

        static CombinationRegisterViewModel Register(int menu)
        {
            foreach (var id in new[] { MenuService.COMBINATION, menu })
                ExampleApp.Home.DoMenuCommand.Execute(Mvx.Resolve<IMenuService>().GetById(id));
            return Shown<CombinationRegisterViewModel>();
        }

        static void Client(ICommand create, string name, int years)
        {
            create.Execute(null);
            var client = Shown<ProspectiveClientViewModel>();
            client.Name = name;
            client.GenderValue = client.GenderItems[0];
            client.Dob = DateTime.Today.AddYears(-years).AddDays(-10).ToString(Constants.DATEFORMAT);
            client.SaveCommand.Execute(null);
        }

        /// <summary>Add on the register, holder and amounts entered, plans shown and saved.</summary>
        static CombinationViewModel DesignAndSave(int menu)
        {
            Register(menu).AddCommand.Execute(null);
            var vm = Ready<CombinationViewModel>();
            Client(vm is ChildCareViewModel care ? care.CreateParentCommand : vm.CreateProsectiveClientCommand, "Ravi Kumar", 40);
            vm.IncomeTaxRate = "20";
            switch (vm)
            {
                case RetirementViewModel retirement:
                    (retirement.StartAge, retirement.EndAge, retirement.Amount) = ("60", "70", "100000");
                    break;
                case RegularIncomeAfter16YearViewModel income:
                    income.InvestmentAmount = "500000";
                    break;
                case ChildCareViewModel child:
                    Client(child.CreateChildCommand, "Anu Kumar", 3);
                    (child.GraduationAmount, child.PostGraduationAmount, child.MarriageAmount, child.BetweenMilestoneAmount) = ("300000", "500000", "1500000", "200000");
                    break;
            }
            vm.ShowPlanCommand.Execute(null);
            Ready<CombinationViewModel>();
            Assert.Empty(vm.Errors);
            Assert.NotEmpty(vm.PlanDetails);
            vm.SaveCommand.Execute(null);
            Assert.Empty(vm.Errors);
            return vm;
        }

        [Theory]
        [InlineData(1100, typeof(RetirementViewModel), 11)]
        [InlineData(1110, typeof(RetirementViewModel), 11)]
        [InlineData(1120, typeof(ChildCareViewModel), 8)]
        [InlineData(1140, typeof(RegularIncomeAfter16YearViewModel), 1)]
        [InlineData(1150, typeof(RegularIncomeAfter16YearViewModel), 1)]
        [InlineData(1160, typeof(RegularIncomeAfter16YearViewModel), 2)]
        public void DesignedCombinationIsSavedFoundOpenedAndDeleted(int menu, Type screen, int plans)
        {
            var saved = DesignAndSave(menu);
            Assert.IsType(screen, saved);
            Assert.Equal(plans, saved.Combination.Plans.Count);
            ExampleApp.Navigation.Close(Shown<CombinationReportViewModel>()).Wait();
            var register = Shown<CombinationRegisterViewModel>();
            register.SearchValue = "Nobody";
            Assert.Empty(register.Items);
            register.SearchValue = "Ravi";
            var item = Assert.Single(register.Items);
            Assert.Equal(saved.Combination.No, item.Combination.No);

            register.DoItemSelectCommand.Execute(item);
            var opened = Ready<CombinationViewModel>();
            Assert.IsType(screen, opened);
            Assert.Equal((plans, "Save", "20"), (opened.PlanDetails.Count, opened.ButtonCaption, opened.IncomeTaxRate));
            Assert.Equal("Ravi Kumar", (opened as ChildCareViewModel)?.ParentName ?? opened.HolderName);
            ExampleApp.Navigation.Close(opened).Wait();

            register.MultiPlanReportCommand.Execute(null);
            Assert.Same(register, ExampleApp.Current);
            Tick(register.Items, i => true);
            register.MultiPlanReportCommand.Execute(null);
            ExampleApp.Navigation.Close(Shown<QuotationReportSettingViewModel>()).Wait();
            register.DeleteCommand.Execute(null);
            Assert.Empty(register.Items);
        }

        [Theory]
        [InlineData(1140)]
        [InlineData(1150)]
        public void TimesReturnTellsTheMinimumWhenNoAmountIsInvested(int menu)
        {
            Register(menu).AddCommand.Execute(null);
            var vm = Ready<RegularIncomeAfter16YearViewModel>();
            Client(vm.CreateProsectiveClientCommand, "Ravi Kumar", 40);
            vm.InvestmentAmount = "0";
            vm.ShowPlanCommand.Execute(null);
            Ready<RegularIncomeAfter16YearViewModel>();
            Assert.StartsWith("Min Investment (Single) : ", Assert.Single(vm.Errors).Message);
        }

        [Theory]
        [InlineData(1100, "Age must be between 8 years completed and 55 near birthday")]
        [InlineData(1110, "Age must be between 18 years completed and 50 near birthday")]
        public void RetirementTellsAHolderPastTheEntryAgeInsteadOfFailing(int menu, string told)
        {
            Register(menu).AddCommand.Execute(null);
            var vm = Ready<RetirementViewModel>();
            Client(vm.CreateProsectiveClientCommand, "Ravi Kumar", 60);
            (vm.StartAge, vm.EndAge, vm.Amount) = ("65", "70", "100000");
            vm.ShowPlanCommand.Execute(null);
            Ready<RetirementViewModel>();
            Assert.Contains(told, vm.Errors.Select(x => x.Message));
            Assert.Empty(vm.PlanDetails);
        }

        [Theory]
        [InlineData(1100)]
        [InlineData(1110)]
        [InlineData(1120)]
        [InlineData(1140)]
        [InlineData(1150)]
        [InlineData(1160)]
        public void ReportOfTheSelectedCombinationSplitsItsCashFlowAtTheBenefitAge(int menu)
        {
            var plan = DesignAndSave(menu).Combination.CombinationPlan;
            ExampleApp.Navigation.Close(Shown<CombinationReportViewModel>()).Wait();
            var register = Shown<CombinationRegisterViewModel>();
            Tick(register.Items, i => true);
            register.ReportCommand.Execute(null);
            var report = Shown<CombinationReportViewModel>();

            Assert.Equal(plan.Highlights, report.Highlights);
            Assert.Equal(20m, report.TaxRebate);
            Assert.True(report.AccumulationTotalTaxBenefit > 0);
            Assert.Equal(report.PolicyDetails.Sum(x => x.Sa), report.CoverPageTotalSa);
            Assert.Equal(report.PolicyDetails.Sum(x => x.MaturityAmount), report.CoverPageTotalMaturityAmount);
            var benefitAge = plan.BenefitStartAge(report.Combination);
            Assert.All(report.AccumulationPeriodRecords, x => Assert.True(x.Age < benefitAge));
            Assert.NotEmpty(report.BenefitPeriodRecords);
            Assert.All(report.BenefitPeriodRecords, x => Assert.True(x.Age >= benefitAge));
            Assert.Equal(report.BenefitPeriodRecords.Sum(x => x.Returns), report.BenefitTotalReturn);
            // Child care shows the child's age beside the parent's; the others have no child.
            Assert.Equal(menu == 1120, report.EnableChildAge);
            if (menu == 1120)
                Assert.All(report.AccumulationPeriodRecords, x => Assert.Equal(x.Age - 37, x.ChildAge));
            if (menu == 1160)
                Assert.Equal(30, report.BenefitPeriodRecords.Count);
        }

        [Fact]
        public void ShowingPlansWithoutAnInvestmentAmountAsksForIt()
        {
            Register(1140).AddCommand.Execute(null);
            var vm = Ready<RegularIncomeAfter16YearViewModel>();
            Client(vm.CreateProsectiveClientCommand, "Ravi Kumar", 40);
            vm.ShowPlanCommand.Execute(null);
            Ready<CombinationViewModel>();
            Assert.Equal("Enter correct Investment Amount", Assert.Single(vm.Errors).Message);
        }

        [Fact]
        public void ProposingTheMinimumPolicyKeepsAValidPensionUptoAge()
        {
            Register(1100).AddCommand.Execute(null);
            var vm = Ready<RetirementViewModel>();
            Client(vm.CreateProsectiveClientCommand, "Ravi Kumar", 40);
            vm.ProposeMinPolicy = true;
            (vm.EndAge, vm.StartAge) = ("70", "60");
            Assert.Empty(vm.Errors);
            Assert.Equal("70", vm.EndAge);
        }

        [Fact]
        public void ChildCareParentMadeAfterAChildFormLeftUnsavedFillsTheParent()
        {
            Register(1120).AddCommand.Execute(null);
            var vm = Ready<ChildCareViewModel>();
            vm.CreateChildCommand.Execute(null);
            ExampleApp.Navigation.Close(Shown<ProspectiveClientViewModel>()).Wait();
            Client(vm.CreateParentCommand, "Ravi Kumar", 40);
            Assert.Equal(("Ravi Kumar", ""), (vm.ParentName, vm.ChildName));
        }

        [Fact]
        public void PolicyRowsAreAddedEditedAndDeletedOnTheDesignScreen()
        {
            Register(1140).AddCommand.Execute(null);
            var vm = Ready<RegularIncomeAfter16YearViewModel>();
            Client(vm.CreateProsectiveClientCommand, "Ravi Kumar", 40);
            vm.InvestmentAmount = "500000";
            vm.ShowPlanCommand.Execute(null);
            Ready<CombinationViewModel>();

            vm.AddNewPolicyCommand.Execute(null);
            var policy = vm.PolicyDetailViewModel;
            (policy.PlanNo, policy.Term, policy.Ppt, policy.Sa) = ("914", "20", "20", "500000");
            vm.AddToList();
            Assert.Equal(new[] { 917, 914 }, vm.PlanDetails.Select(x => x.PolicyDetail.Plan.Id));
            vm.DoItemSelectCommand.Execute(vm.PlanDetails[1]);
            policy.Sa = "600000";
            vm.AddToList();
            Assert.Equal(new[] { 917, 914 }, vm.Combination.Plans.Select(x => x.Plan.Id));
            Assert.Equal(600000, vm.Combination.Plans[1].Sa);
            Assert.True(vm.Combination.Plans[1].Premium > 0);
            Tick(vm.PlanDetails, x => x.PolicyDetail.Plan.Id == 917);
            vm.DeletePolicyCommand.Execute(null);
            Assert.Equal(914, Assert.Single(vm.Combination.Plans).Plan.Id);

            vm.SaveCommand.Execute(null);
            var report = Shown<CombinationReportViewModel>();
            Assert.Equal(600000, Assert.Single(report.PolicyDetails).Sa);
        }
    }
}
