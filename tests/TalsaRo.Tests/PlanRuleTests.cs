using MvvmCross.Navigation;
using TalsaRo.Core.Entities.Plans;

namespace TalsaRo.Tests
{
    /// <summary>Plans, riders and the policy editor, on the app as the example starts it.</summary>
    [Collection("App")]
    public class PlanRuleTests
    {
        static readonly DateTime Doc = new DateTime(2019, 6, 1);

        public PlanRuleTests() => ExampleApp.Start();

        static PolicyDetailViewModel PolicyEntry() => new PolicyDetailViewModel(Mvx.Resolve<IPlanFactory>(), DataEntryType.Quotation,
            Mvx.Resolve<IRiderService>(), Mvx.Resolve<IProspectiveClientService>(), Mvx.Resolve<IMvxNavigationService>(), Mvx.Resolve<IGeneralSettingService>());

        static PolicyDetailViewModel Plan814(int age, int term, long sa, IList<PolicyDetail> others = null)
        {
            var vm = PolicyEntry();
            vm.PolicyDetails = others;
            vm.Doc = Doc.ToString(Constants.DATEFORMAT);
            vm.PlanNo = "814";
            vm.HolderAge = age.ToString();
            vm.Term = term.ToString();
            vm.Sa = sa.ToString();
            return vm;
        }

        [Fact]
        public void WholeLifeTermsRunFromEightyLessAgeToHundredLessAgeWithinEntryAges()
        {
            Assert.Equal(Enumerable.Range(50, 21), Term.WholeLife(30, 18, 65));
            Assert.Equal(Enumerable.Range(40, 11), Term.WholeLife(50, 18, 65));
            Assert.Empty(Term.WholeLife(70, 18, 65));
        }

        [Fact]
        public void PlanFactoryGivesThePlanOfItsNumberAndRefusesAnUnknownNumber()
        {
            var factory = Mvx.Resolve<IPlanFactory>();
            Assert.IsType<LicPlan814>(factory.CreateInstance("814"));
            Assert.Equal("Invalid Plan No 999", Assert.Throws<ArgumentException>(() => factory.CreateInstance("999")).Message);
        }

        [Fact]
        public void PolicyEntryRefusesBadTextThenReportsThePlansAgeRuleAndFocusesIt()
        {
            var vm = PolicyEntry();
            vm.PlanNo = "999";
            vm.Term = "ten";
            Assert.Equal(new[] { ("PlanNo", "Invalid Plan No"), ("Term", "Enter Term in numbers only") }, vm.Errors.Select(e => (e.Property, e.Message)));
            vm = Plan814(56, 15, 200000);
            vm.Validate();
            Assert.Equal(new[] { ("HolederDob", "Age must be between 8 years completed and 55 near birthday") }, vm.Errors.Select(e => (e.Property, e.Message)));
            Assert.Equal("HolederDob", vm.FocussedName);
        }

        [Fact]
        public void JeevanAnandTakesAPremiumTermShorterThanItsWholeLifeTerm()
        {
            var vm = PolicyEntry();
            vm.Doc = Doc.ToString(Constants.DATEFORMAT);
            vm.PlanNo = "149";
            vm.HolderAge = "30";
            vm.Term = "70";
            vm.Ppt = "20";
            vm.Sa = "200000";
            vm.Validate();
            Assert.Empty(vm.Errors.Select(e => (e.Property, e.Message)));
        }

        [Fact]
        public void GstOnAGeneralPlanIsFourAndAHalfPercentInTheFirstPolicyYearAndHalfThatAfter()
        {
            var pd = Plan814(30, 20, 500000).PolicyDetail;
            Assert.Equal((450m, 450m, 225m), (pd.Plan.ServiceTax(10000, pd, Doc, Doc), pd.Plan.ServiceTax(10000, pd, Doc.AddYears(1).AddDays(-1), Doc),
                pd.Plan.ServiceTax(10000, pd, Doc.AddYears(1), Doc)));
        }

        [Fact]
        public void AccidentRiderEndsBySeventyAndSharesItsFiftyLakhLimitWithTheOtherPolicies()
        {
            var other = Plan814(50, 15, 3000000).PolicyDetail;
            var rider = Assert.Single(Plan814(50, 25, 3000000, new List<PolicyDetail> { other }).Riders);
            Assert.Equal((Constants.DabRiderId, 20, 20, 2000000L), (rider.Rider.Id, rider.Term, rider.Ppt, rider.Sa));
        }
    }
}
