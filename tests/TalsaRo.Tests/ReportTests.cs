using System;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Android.Material.Tabs;
using MvvmCross;
using MvvmCross.Host;
using PdfSharpCore.Pdf.IO;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid;
using TalsaRo.Example;
using Xunit;

namespace TalsaRo.Tests
{
    /// <summary>
    /// The PDF reports as the screens export them (the options menu's PDF item of the Droid activity the app shows),
    /// read back: the pages (PdfSharpCore) and the words (RegisterJobTests.PdfText).
    /// </summary>
    [Collection("App")]
    public class ReportTests
    {
        public ReportTests()
        {
            foreach (var name in new[] { Constants.DBNAME, Constants.DBDATANAME })
                File.Delete(Path.Combine(ExampleApp.DataFolder, name));
            ExampleApp.Start();
        }

        static T Shown<T>()
        {
            for (var i = 0; i < 600 && new[] { "IsBusy", "IsBusyInMaturity", "IsBusyInUnitLink" }
                .Any(n => ExampleApp.Current.GetType().GetProperty(n)?.GetValue(ExampleApp.Current) is true); i++)
                Thread.Sleep(50);
            return Assert.IsType<T>(ExampleApp.Current);
        }

        static T Menu<T>(int id)
        {
            ExampleApp.Home.DoMenuCommand.Execute(Mvx.Resolve<IMenuService>().GetById(id));
            return Shown<T>();
        }

        static void Option(int id) => ExampleApp.View.OnOptionsItemSelected(new HostMenuItem(id));

        static (int Pages, string Text) Read(string path) => (PdfReader.Open(path, PdfDocumentOpenMode.ReadOnly).PageCount, RegisterJobTests.PdfText(path) + " ");

        [Fact]
        public void PresentationPdfHoldsItsPagesAndTheReportsFigures()
        {
            Menu<QuotationRegisterViewModel>(1).AddCommand.Execute(null);
            var quotation = Shown<QuotationViewModel>();
            quotation.CreateProsectiveClientCommand.Execute(null);
            var client = Shown<ProspectiveClientViewModel>();
            (client.Name, client.Dob) = ("Ravi Kumar", DateTime.Today.AddYears(-36).AddDays(-10).ToString(Constants.DATEFORMAT));
            client.SaveCommand.Execute(null);
            quotation.AddNewPolicyCommand.Execute(null);
            (quotation.PolicyDetailViewModel.PlanNo, quotation.PolicyDetailViewModel.Term, quotation.PolicyDetailViewModel.Sa) = ("814", "21", "500000");
            quotation.AddToList();
            quotation.SaveCommand.Execute(null);
            var report = Shown<QuotationReportViewModel>();

            Option(Resource.Id.action_export_pdf);
            var (pages, text) = Read(Path.Combine(report.DestinationDirectory, report.DestinationFileName));
            // Cover, the plan's brochure, plan details with the cash flow, the charts, the summary.
            Assert.Equal(5, pages);
            Assert.Contains("Specially Designed For Ravi Kumar", text);
            Assert.Contains("Total Premium Paid " + Helper.CurrencyFormat(report.TotalPremium), text);
            Assert.Contains("Total Maturity " + Helper.CurrencyFormat(report.TotalMaturityAmount), text);
        }

        [Fact]
        public void PremiumDuePdfListsThisMonthsDuesAndTheirTotal()
        {
            var register = Menu<MiniPolicyRegisterViewModel>(MenuService.POLICY_REGISTER);
            foreach (var (no, name, premium) in new[] { ("851234501", "Asha Patil", "12000"), ("851234502", "Vijay Rao", "8000") })
            {
                register.AddCommand.Execute(null);
                var p = register.MiniPolicyViewModel;
                (p.PolicyNo, p.HolderName, p.FamilyName, p.PlanNo, p.Term, p.Ppt, p.Sa, p.Premium, p.Agency) = (no, name, "", "814", "20", "20", "500000", premium, "0123456A");
                (p.Doc, p.HolderDob, p.PlanMode) = (DateTime.Today.AddYears(-3).ToString(Constants.DATEFORMAT), "01/01/1980", p.Modes.Single(m => m.Id == Mode.Yly));
                p.Fup = DateTime.Today.ToString(Constants.DATEFORMAT);
                register.Save();
                Assert.Empty(p.Errors);
            }
            ExampleApp.View.OnBackPressed();

            var due = Menu<PremiumDueViewModel>(3);
            ExampleApp.View.FindViewById<TabLayout>(Resource.Id.tabs).GetTabAt(3).Select();
            Option(Resource.Id.menu_export_pdf);
            var (pages, text) = Read(Path.Combine(due.DestinationDirectory, "PremiumDue.pdf"));
            Assert.Equal(1, pages);
            Assert.Contains($"Wise Premium Due Report For {DateTime.Today:MMMM}, {DateTime.Today.Year}", text);
            Assert.Contains($"851234501 Asha Patil {DateTime.Today.AddYears(-3):dd/MM/yyyy} 814/20/20 Yly 5,00,000 12,000", text);
            Assert.Contains("851234502 Vijay Rao", text);
            // The total row: the premiums' GST (2.25%), the late fees' GST, the amount due.
            Assert.EndsWith("Total 450 0 " + Helper.CurrencyFormat(due.TotalCurrentMonthDue) + " ", text);
        }
    }
}
