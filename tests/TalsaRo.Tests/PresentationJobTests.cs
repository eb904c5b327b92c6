using Android.Content;
using Android.Widget;
using TalsaRo.Droid;
using TalsaRo.Droid.Views;

namespace TalsaRo.Tests
{
    /// <summary>
    /// Presentation (menu 1): the quotation register, entering and saving a quotation, and its report, on
    /// plans with sample rates (814, 815, 833, 817), each quotation made through the app's own screens.
    /// </summary>
    [Collection("App")]
    public class PresentationJobTests
    {
        static readonly (string Plan, string Term, string Sa)[] FourPlans = { ("814", "21", "500000"), ("815", "20", "300000"), ("833", "20", "200000"), ("817", "15", "100000") };

        public PresentationJobTests()
        {
            FreshStart();
            Answer("Yes");
        }

        /// <summary>Menu 1; its list's scroll listener asks for the first page as it shows.</summary>
        static QuotationRegisterViewModel Register()
        {
            var register = Menu<QuotationRegisterViewModel>(1);
            Assert.False(register.CanLoadMore);
            return register;
        }

        /// <summary>A new quotation for a holder created from it, aged 36, with the policies as the policy dialog adds them.</summary>
        static QuotationViewModel Enter(QuotationRegisterViewModel register, string holder, params (string Plan, string Term, string Sa)[] policies)
        {
            register.AddCommand.Execute(null);
            var quotation = Shown<QuotationViewModel>();
            quotation.CreateProsectiveClientCommand.Execute(null);
            var client = Shown<ProspectiveClientViewModel>();
            client.Name = holder;
            client.Dob = DateTime.Today.AddYears(-36).AddDays(-10).ToString(Constants.DATEFORMAT);
            client.SaveCommand.Execute(null);
            foreach (var p in policies)
                Add(quotation, p.Plan, p.Term, p.Sa);
            return Shown<QuotationViewModel>();
        }

        /// <summary>FragmentQuotation's add, PolicyDetailFragment's save and QuotationActivity.Save.</summary>
        static void Add(QuotationViewModel quotation, string plan, string term, string sa)
        {
            quotation.ValidateForNewPolicyDetail();
            Assert.Equal(0, quotation.ErrorCount);
            quotation.AddNewPolicyCommand.Execute(null);
            var policy = quotation.PolicyDetailViewModel;
            policy.PlanNo = plan;
            policy.Term = term;
            policy.Sa = sa;
            policy.Validate();
            Assert.Empty(policy.Errors);
            quotation.AddToList();
        }

        static QuotationReportViewModel Save(QuotationViewModel quotation)
        {
            quotation.SaveCommand.Execute(null);
            Assert.Empty(quotation.Errors);
            return Shown<QuotationReportViewModel>();
        }

        [Fact]
        public void RegisterListsSearchesReportsOneAndDeletesOnConfirm()
        {
            var register = Register();
            ExampleApp.Navigation.Close(Save(Enter(register, "Ravi Kumar", FourPlans[0])));
            ExampleApp.Navigation.Close(Save(Enter(register, "Asha Rao", FourPlans[1])));
            Assert.Same(register, Shown<QuotationRegisterViewModel>());
            Assert.Equal(new[] { 2, 1 }, register.Items.Select(i => i.Quotation.No));
            register.SearchValue = "asha";
            Assert.Equal("Asha Rao", Assert.Single(register.Items).Quotation.PolicyMember.Name);
            register.SearchValue = "";

            Tick(register.Items, i => true);
            register.ReportCommand.Execute(null);
            Assert.Equal("[alert] : Please select only one Presentation", HostLog.Entries.Last());
            Answer("No");
            register.DeleteCommand.Execute(null);
            Assert.Equal(2, register.Items.Count);
            Tick(register.Items, i => i.Quotation.No == 1);
            Answer("Yes");
            register.DeleteCommand.Execute(null);
            Assert.Equal(1, Assert.Single(register.Items).Quotation.No);

            Tick(register.Items, i => true);
            register.ReportCommand.Execute(null);
            var report = Shown<QuotationReportViewModel>();
            Assert.Equal((1, "Ravi Kumar", 500000L), (report.No, report.Holder.Name, report.CoverPageTotalSa));
            ExampleApp.Navigation.Close(report);
            register.DoItemSelectCommand.Execute(register.Items[0]);
            var opened = Shown<QuotationViewModel>();
            Assert.Equal(("1", "Ravi Kumar", "814"), (opened.No, opened.HolderName, Assert.Single(opened.PolicyDetailRecords).PlanNo));
        }

        [Fact]
        public void QuotationTakesPoliciesCopiesEditsDeletesAndSavesUnderTheNextNumber()
        {
            var register = Register();
            register.AddCommand.Execute(null);
            var empty = Shown<QuotationViewModel>();
            empty.ValidateForNewPolicyDetail();
            Assert.Equal("Holder should not be empty", Assert.Single(empty.Errors).Message);
            ExampleApp.Navigation.Close(empty);

            var quotation = Enter(register, "Ravi Kumar", FourPlans[0], FourPlans[2]);
            Assert.Equal(("1", "36"), (quotation.No, quotation.HolderAge));
            Assert.Equal(700000, quotation.TotalSa);
            Assert.Equal(quotation.PolicyDetailRecords.Sum(r => r.PremiumWithTax), quotation.TotalAnnualPremium);
            Assert.True(quotation.PolicyDetailRecords[0].PremiumWithTax > quotation.PolicyDetailRecords[0].Premium);

            // Edit the 814 row: its SA goes to 6 lakh and the row is replaced, not added.
            quotation.DoItemSelectCommand.Execute(quotation.PolicyDetailRecords[0]);
            Assert.Equal("500000", quotation.PolicyDetailViewModel.Sa);
            quotation.PolicyDetailViewModel.Sa = "600000";
            quotation.PolicyDetailViewModel.Validate();
            quotation.AddToList();
            Assert.Equal((2, 800000L), (quotation.PolicyDetailRecords.Count, quotation.TotalSa));

            // Two copies of the 814 row with term (and PPT) one and two years longer.
            Tick(quotation.PolicyDetailRecords, r => r.PlanNo == "814");
            quotation.NoOfRows = "2";
            quotation.IncrementBy = "1";
            quotation.SelectedCopyTypeRecord = quotation.Options.Single(o => o.Id == CopyType.IncreaseTerm);
            quotation.CopyRowsCommand.Execute(null);
            Shown<QuotationViewModel>();
            Assert.Equal(new[] { "814 21/21", "833 20/17", "814 22/22", "814 23/23" }, quotation.PolicyDetailRecords.Select(r => $"{r.PlanNo} {r.Term}/{r.Ppt}"));
            Assert.Equal(2000000, quotation.TotalSa);

            Tick(quotation.PolicyDetailRecords, r => r.Term == 23);
            quotation.DeletePolicyCommand.Execute(null);
            Assert.Equal((3, 1400000L), (quotation.PolicyDetailRecords.Count, quotation.TotalSa));
            Assert.Equal(quotation.PolicyDetailRecords.Sum(r => r.PremiumWithTax), quotation.TotalAnnualPremium);

            quotation.SummaryCommand.Execute(null);
            for (var i = 0; i < 100 && !(ExampleApp.Current is CalculatorResultViewModel); i++)
                Thread.Sleep(50);
            var summary = Shown<CalculatorResultViewModel>().MedicalCalculatorResultViewModel;
            ExampleApp.Navigation.Close(ExampleApp.Current);

            var report = Save(quotation);
            Assert.Equal((1, 3, "Presentation1.pdf"), (report.No, report.PolicyDetails.Count, report.DestinationFileName));
            Assert.Equal(report.NonHealthSuc, summary.NonHealthSuc);
            Assert.True(summary.NonHealthSucVisible);
            ExampleApp.Navigation.Close(report);
            register.AddCommand.Execute(null);
            Assert.Equal("2", Shown<QuotationViewModel>().No);
        }

        [Fact]
        public void ReportShowsTheFiguresOfItsSectionsAndFollowsItsSettings()
        {
            var register = Register();
            var quotation = Enter(register, "Ravi Kumar", FourPlans);
            var annualPremium = quotation.TotalAnnualPremium;
            var report = Save(quotation);

            Assert.Equal((1100000L, 1000000L), (report.CoverPageTotalSa, report.CoverPageTotalAccidentSa));
            var first = report.CashFlowRecords[0];
            Assert.Equal((36, report.CoverPageTotalPremium, report.CoverPageTotalServiceTax), (first.Age, (decimal)first.NormalPremium, (decimal)first.ServiceTax));
            Assert.Equal(100, report.CashFlowRecords.Last().Age);
            Assert.Equal((first.NormalRiskCover, first.AccidentRiskCover), (report.MinNormalRiskCover, report.MinAccidentRiskCover));
            Assert.Equal(1100000, report.MaturityBreakups.Single(m => m.Type == MaturityType.SA).Amount);
            Assert.Equal(report.TotalMaturityAmount, report.MaturityBreakups.Sum(m => m.Amount));
            Assert.Equal(annualPremium, report.OtherPremiumYlyTotal + report.OtherPremiumSingleTotal);
            Assert.Equal(4, report.OtherPremiums.Count);
            Assert.True(report.NonHealthSucVisible);
            Assert.InRange(report.YieldAsPerPremiumPaid, 0.01m, 0.15m);
            Assert.Empty(report.Commissions);
            Assert.Empty(report.EarlyDeathBenefitItems);

            report.DoShare();
            var shared = HostLog.Entries.Last(e => e.StartsWith("[share] "));
            Assert.Contains("#1. New Endowment Plan (814)/21/21/500000/Yly", shared);
            Assert.Contains($"Total Returns : {report.TotalMaturityAmount}", shared);
            report.DoItemSelectCommand.Execute(report.PolicyDetails[3]);
            for (var i = 0; i < 100 && !(ExampleApp.Current is PremiumCalculatorResultViewModel); i++)
                Thread.Sleep(50);
            Assert.Equal("817 - 15/1", Shown<PremiumCalculatorResultViewModel>().PlanDetail);
            ExampleApp.Navigation.Close(ExampleApp.Current);
            ExampleApp.Navigation.Close(report);

            // Settings: commission and early death on, maturity breakup off; the next report follows them.
            register.DisplaySettingCommand.Execute(null);
            var settings = Shown<QuotationReportSettingViewModel>();
            Tick(settings.Reports, s => (s.Id == 1 && s.Selected) || ((s.Id == 5 || s.Id == 8) && !s.Selected));
            settings.SaveCommand.Execute(null);
            Tick(register.Items, i => true);
            register.ReportCommand.Execute(null);
            report = Shown<QuotationReportViewModel>();
            Assert.Null(report.MaturityBreakups);
            Assert.Equal(4, report.Commissions.Count);
            Assert.True(report.FirstYearCommission > 0);
            Assert.Equal("During 6th Year", report.EarlyDeathScenario1Heading);
            Assert.NotEmpty(report.EarlyDeathBenefitItems);
        }

        [Fact]
        public void ExportWritesThePresentationPdfAndEmailSendsIt()
        {
            var report = Save(Enter(Register(), "Ravi Kumar", FourPlans));
            var activity = Assert.IsType<QuotationReportActivity>(ExampleApp.View);
            activity.OnOptionsItemSelected(new HostMenuItem(Resource.Id.action_export_pdf));
            var file = Path.Combine(report.DestinationDirectory, "Presentation1.pdf");
            Assert.Equal("%PDF", File.ReadAllText(file).Substring(0, 4));
            Assert.True(new FileInfo(file).Length > 20000);
            var text = PdfText(file) + " ";
            Assert.Contains("Specially Designed For Ravi Kumar", text);
            Assert.Contains("Total Premium Paid " + Helper.CurrencyFormat(report.TotalPremium), text);
            Assert.Contains("Total Maturity " + Helper.CurrencyFormat(report.TotalMaturityAmount), text);
            Assert.Equal(Intent.ActionView, AndroidHost.Intents.Last().Action);

            File.Delete(file);
            activity.OnOptionsItemSelected(new HostMenuItem(Resource.Id.action_email_pdf));
            report.EmailId = "client@example.com";
            activity.SupportFragmentManager.FindFragmentByTag("ExportPdf").View.FindViewById<Button>(Resource.Id.btSave).PerformClick();
            Assert.True(File.Exists(file));
            var mail = (Intent)AndroidHost.Intents.Last().Extras.Get(Intent.ExtraIntent);
            Assert.Equal((Intent.ActionSend, "client@example.com"), (mail.Action, ((string[])mail.Extras.Get(Intent.ExtraEmail))[0]));
            Assert.EndsWith(file, mail.Extras.Get(Intent.ExtraStream).ToString());
        }
    }
}
