using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Host;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using TalsaRo.Core.ViewModels;
using TalsaRo.Example;
using Xamarin.Essentials;
using Xunit;

namespace TalsaRo.Tests
{
    /// <summary>The Tools menu, Upgrade and Import From TalsaRo, through the home menu of the app as the example starts it.</summary>
    [Collection("App")]
    public class ToolJobTests
    {
        readonly List<MvxMessage> _heard = new List<MvxMessage>();
        readonly MvxSubscriptionToken[] _tokens;

        public ToolJobTests()
        {
            ExampleApp.Start();
            var m = Mvx.Resolve<IMvxMessenger>();
            _tokens = new[] { m.Subscribe<TextMessage>(_heard.Add), m.Subscribe<SelectedMessage>(_heard.Add),
                m.Subscribe<TransactionSavedMessage>(_heard.Add), m.Subscribe<BackupMessage>(_heard.Add), m.Subscribe<RestoreMessage>(_heard.Add) };
        }

        static T Menu<T>(int id)
        {
            ExampleApp.Home.DoMenuCommand.Execute(Mvx.Resolve<IMenuService>().GetById(id));
            return Assert.IsType<T>(ExampleApp.Current);
        }

        static MiniPolicy Policy(string no) => Mvx.Resolve<IMiniPolicyService>().FindByPolicyNo(no);

        static string[] Messages(BaseEntryFormViewModel vm) => vm.Errors.Select(e => e.Message).ToArray();

        [Fact]
        public async Task BackupThenRestoreBringsBackTheBackedUpRecords()
        {
            var data = Path.Combine(ExampleApp.DataFolder, Constants.DBDATANAME);
            Mvx.Resolve<IMiniPolicyService>().Save(new MiniPolicy { PolicyNo = "700000001", Name = "Kept", InUse = true });
            var backup = Menu<BackupViewModel>(1400);
            Assert.True(backup.IsBackup);
            backup.DestinationDirectory = Directory.CreateTempSubdirectory("backup-").FullName;
            // BackupActivity.DoBackup's part: vacuum, then copy the data DB into the chosen folder.
            backup.DoVacuum();
            var file = Path.Combine(backup.DestinationDirectory, backup.DestinationFileName);
            File.Copy(data, file);
            await ExampleApp.Navigation.Close(backup);
            Mvx.Resolve<IMiniPolicyService>().Save(new MiniPolicy { PolicyNo = "700000002", Name = "After backup", InUse = true });

            var restore = Menu<BackupViewModel>(1410);
            Assert.False(restore.IsBackup);
            restore.RestoreFilename = file;
            // BackupActivity.DoRestore's part: close, put the file in place of the data DB; then the app restarts.
            restore.DoClose();
            File.Copy(restore.RestoreFilename, data, true);
            ExampleApp.Start();
            Assert.Equal("Kept", Policy("700000001")?.Name);
            Assert.Null(Policy("700000002"));
        }

        [Fact]
        public void OnOsAboveTenBackupAndRestoreGoToHomeViewsMessages()
        {
            DeviceInfo.Version = new Version(11, 0);
            try
            {
                Menu<HomeViewModel>(1400);
                Menu<HomeViewModel>(1410);
                Assert.Equal(new[] { typeof(BackupMessage), typeof(RestoreMessage) }, _heard.Select(m => m.GetType()));
            }
            finally
            {
                DeviceInfo.Version = new Version(10, 0);
            }
        }

        [Fact]
        public async Task RegistrationIsRefusedOnlineThenHandEnteredDetailsAreCheckedAndSavedInDemo()
        {
            TestEnvironment.StartPortal();
            var r = Menu<RegistrationViewModel>(1420);
            r.Phone = "9876543210";
            await r.DoRegister();
            Assert.Equal(new[] { "No registration found for this system id" }, Messages(r));
            Assert.True(r.VisibleAll);

            (r.RegName, r.Address, r.Branch, r.NextAmcDue, r.RegistrationKey) = ("", "12 MG Road", "", "30/06/2022", "");
            await r.DoRegister();
            Assert.Equal(new[] { "Empty Registration Name", "Empty Branch Code", "Empty Registration Key", "Expired Amc Due Date" }, Messages(r));

            (r.RegName, r.Branch, r.NextAmcDue, r.RegistrationKey) = ("S. Kulkarni", "951", "31/03/2030", "NOT-A-KEY");
            await r.DoRegister();
            Assert.Empty(r.Errors);
            Assert.Single(_heard.OfType<TransactionSavedMessage>());
            await ExampleApp.Navigation.Close(r);
            var again = Menu<RegistrationViewModel>(1420);
            Assert.Equal(("S. Kulkarni", "951", "31/03/2030"), (again.RegName, again.Branch, again.NextAmcDue));
            Assert.Equal(ApplicationStatus.Demo, Setting.Status);
        }

        [Fact]
        public void SavedSettingsAreReadBackByTheSettingsScreenMessagesAndReports()
        {
            var s = Menu<GeneralSettingViewModel>(1670);
            (s.SmsSignature, s.DestinationDirectory, s.UseKeralaCess) = ("Agent Ravi", "/sdcard/Pdf", true);
            s.SaveCommand.Execute(null);
            Assert.IsType<HomeViewModel>(ExampleApp.Current);
            var again = Menu<GeneralSettingViewModel>(1670);
            Assert.Equal(("Agent Ravi", "/sdcard/Pdf", true), (again.SmsSignature, again.DestinationDirectory, again.UseKeralaCess));
            var birthday = Menu<BirthdayReportViewModel>(1940);
            birthday.GenerateSummary();
            Assert.EndsWith(" - Agent Ravi", birthday.Sms);
            Assert.Equal("/sdcard/Pdf", Menu<PlanSummaryViewModel>(12).DestinationDirectory);
        }

        [Fact]
        public void AskLicComposesTheSmsOfEachCommand()
        {
            var a = Menu<AskLicViewModel>(1460);
            a.DownloadPolicyCommand.Execute(null);
            Assert.Equal(new[] { "Enter Policy No" }, Messages(a));
            a.PolicyNo = "851234567";
            foreach (var c in new[] { a.DownloadPolicyCommand, a.DownloadNominationCommand, a.DownloadLoanCommand, a.DownloadBonusCommand, a.DownloadRevivalCommand })
                c.Execute(null);
            Assert.Equal(new[] { "prem", "nom", "loan", "bonus", "rev" }.Select(k => ("ASKLIC 851234567 " + k, "9222492224")),
                _heard.Cast<SelectedMessage>().Select(m => (m.Tag, m.StringValue)));
        }

        [Fact]
        public async Task HostJobsOpenTheirPagesCallAndMail()
        {
            var from = HostLog.Entries.Count;
            Menu<HomeViewModel>(1470);
            Menu<HomeViewModel>(1610);
            Menu<HomeViewModel>(1620);
            Assert.Equal(new[] { "[browser] http://youtu.be/F0mdY6koU8o", "[call] TalsaRo Support +910000000000", "[e-mail] to support@vendor.example cc support@vendor.example: Support Required for TalsaRo ULT\nGreeting..." },
                HostLog.Entries.Skip(from));
            Menu<HomeViewModel>(13);
            Assert.Equal("Upgrade", Assert.IsType<TextMessage>(Assert.Single(_heard)).Message);
            await ExampleApp.Navigation.Close(Menu<VersionHistoryViewModel>(1600));
            Menu<AboutUsViewModel>(1630);
        }

        [Fact]
        public async Task ImportFromTalsaRoFileAddsItsPoliciesToThePolicyRegister()
        {
            var import = Menu<DataImportNewViewModel>(531);
            Assert.True(import.FileDownloadVisible);
            const string header = "PolicyNo\tname\tDob\tFamilyName\tDoc\tPlanNo\tTerm\tPPT\tMode\tSumAssured\tPremium\tAgencyCode\tBranchNo\tFUP\tPolicyStatus\tFundName\tUnit";
            var lines = new[]
            {
                header,
                "760000001\tAsha Rao\t12/05/1985\tRao\t28/03/2015\t814\t20\t20\tY\t500000\t26350\tAG01\t951\t28/03/2025\tI\t\t",
                "760000002\tVijay Rao\t03/11/1982\tRao\t15/07/2019\t914\t21\t21\tH\t300000\t7420.50\tAG01\t951\t15/01/2025\tL\t\t",
            };
            await import.TalsaRo2MiniPolicyAsync(lines);
            Assert.Equal("Successfully Imported 2 Policies", Assert.IsType<TextMessage>(Assert.Single(_heard)).Message);
            Assert.IsType<HomeViewModel>(ExampleApp.Current);
            var register = Menu<MiniPolicyRegisterViewModel>(4);
            register.LoadMoreCommand.Execute(100); // as the list view loads when it shows
            var p = register.Items.Select(i => i.MiniPolicy).Single(m => m.PolicyNo == "760000002");
            Assert.Equal(("Vijay Rao", "914", Mode.Hly, 7420.50m, new DateTime(2025, 1, 15), PolicyStatus.Lapsed),
                (p.Name, p.PlanNo, p.Mode, p.Premium, p.Fup, p.PolicyStatus));
            Assert.Contains(register.Items, i => i.MiniPolicy.PolicyNo == "760000001");
        }
    }
}
