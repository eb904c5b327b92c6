using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Google.Android.Material.Tabs;
using MvvmCross;
using MvvmCross.Host;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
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
    /// read back: the pages, and the text of each page through its fonts' ToUnicode maps.
    /// </summary>
    [Collection("App")]
    public class ReportTests
    {
        public ReportTests()
        {
            foreach (var name in new[] { Constants.DBNAME, Constants.DBDATANAME })
                File.Delete(Path.Combine(ExampleApp.DataFolder, name));
            ExampleApp.Start();
            ((HostUserDialogs)UserDialogs.Instance).Answer = q => "Yes";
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

        static (int Pages, string Text) Read(string path)
        {
            var document = PdfReader.Open(path, PdfDocumentOpenMode.ReadOnly);
            var text = new StringBuilder();
            foreach (var page in document.Pages)
            {
                var fonts = page.Resources.Elements.GetDictionary("/Font");
                File.AppendAllText("/tmp/hd3-dbg.txt", "PAGE\n" + string.Join("\n", fonts.Elements.Keys.Select(k => k + " " + fonts.Elements.GetDictionary(k))) + "\n" + string.Join("\n", ContentReader.ReadContent(page).OfType<COperator>().ToList().Take(40).Select(o => o.OpCode.Name + " " + string.Join(" ", o.Operands.OfType<CObject>().ToList()))));
                Dictionary<int, char> map = null;
                foreach (var op in ContentReader.ReadContent(page).OfType<COperator>())
                    if (op.OpCode.Name == "Tf")
                        map = Regex.Matches(Encoding.Latin1.GetString(fonts.Elements.GetDictionary(((CName)op.Operands[0]).Name).Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue),
                                "<(\\w{4})>\\s*<\\w{4}>\\s*<(\\w{4})>").ToDictionary(m => Convert.ToInt32(m.Groups[1].Value, 16), m => (char)Convert.ToInt32(m.Groups[2].Value, 16));
                    else if (op.OpCode.Name == "Tj")
                        text.Append(((CString)op.Operands[0]).Value.Chunk(2).Select(g => map[g[0] << 8 | g[1]]).ToArray()).Append(' ');
            }
            return (document.PageCount, text.ToString());
        }

        [Fact]
        public void PresentationPdf()
        {
            ExampleApp.Home.DoMenuCommand.Execute(Mvx.Resolve<IMenuService>().GetById(1));
            Shown<QuotationRegisterViewModel>().AddCommand.Execute(null);
            var quotation = Shown<QuotationViewModel>();
            quotation.CreateProsectiveClientCommand.Execute(null);
            var client = Shown<ProspectiveClientViewModel>();
            client.Name = "Ravi Kumar";
            client.Dob = DateTime.Today.AddYears(-36).AddDays(-10).ToString(Constants.DATEFORMAT);
            client.SaveCommand.Execute(null);
            quotation.AddNewPolicyCommand.Execute(null);
            (quotation.PolicyDetailViewModel.PlanNo, quotation.PolicyDetailViewModel.Term, quotation.PolicyDetailViewModel.Sa) = ("814", "21", "500000");
            quotation.AddToList();
            quotation.SaveCommand.Execute(null);
            var report = Shown<QuotationReportViewModel>();
            Option(Resource.Id.action_export_pdf);
            var (pages, text) = Read(Path.Combine(report.DestinationDirectory, report.DestinationFileName));
            File.WriteAllText("/tmp/hd3-pres.txt", pages + "\n" + text);
        }

        [Fact]
        public void PremiumDuePdf()
        {
        }
    }
}
