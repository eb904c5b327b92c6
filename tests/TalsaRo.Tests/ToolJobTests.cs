using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using TalsaRo.Droid;
using TalsaRo.Droid.Views;
using TalsaRo.Droid.Views.Tools;
using Xamarin.Essentials;

namespace TalsaRo.Tests
{
    /// <summary>The Tools menu, Upgrade and Import From TalsaRo, through the home menu and screens of the app as the example starts it.</summary>
    [Collection("App")]
    public class ToolJobTests
    {
        public ToolJobTests() => ExampleApp.Start();

        /// <summary>Waits for work a screen started without awaiting it to write its host entry.</summary>
        static string Logged(int from, params string[] starts)
        {
            for (var i = 0; i < 100; i++, Thread.Sleep(50))
                lock (HostLog.Entries)
                    if (HostLog.Entries.Skip(from).LastOrDefault(e => starts.Any(e.StartsWith)) is string e)
                        return e;
            return null;
        }

        static IMiniPolicyService Policies => Mvx.Resolve<IMiniPolicyService>();

        static void Save(string policyNo) => Policies.Save(new MiniPolicy { PolicyNo = policyNo, Name = "Holder " + policyNo, InUse = true });

        static string[] Messages(BaseEntryFormViewModel vm) => vm.Errors.Select(e => e.Message).ToArray();

        [Fact]
        public void BackupScreenThenRestoreScreenBringBackTheBackedUpRecords()
        {
            Save("700000001");
            var backup = Menu<BackupViewModel>(1400);
            backup.DestinationDirectory = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            var from = HostLog.Entries.Count;
            ((BackupActivity)ExampleApp.View).Save();
            Assert.Equal("[toast] Backup Successful", Logged(from, "[toast]"));
            ExampleApp.View.Finish();
            Save("700000002");

            var restore = Menu<BackupViewModel>(1410);
            restore.RestoreFilename = Path.Combine(backup.DestinationDirectory, backup.DestinationFileName);
            ((BackupActivity)ExampleApp.View).Save();
            Assert.Equal("[toast] Restore Successful", HostLog.Entries.Last());
            ExampleApp.Start();
            Assert.Equal(("Holder 700000001", null), (Policies.FindByPolicyNo("700000001")?.Name, Policies.FindByPolicyNo("700000002")));
        }

        [Fact]
        public void RestoreOfTheAppsOwnDatabaseFileKeepsItsRecords()
        {
            Save("700000005");
            var restore = Menu<BackupViewModel>(1410);
            restore.RestoreFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Constants.DBDATANAME);
            ((BackupActivity)ExampleApp.View).Save();
            Assert.Equal("[toast] Restore Successful", HostLog.Entries.Last());
            ExampleApp.Start();
            Assert.Equal("Holder 700000005", Policies.FindByPolicyNo("700000005")?.Name);
        }

        [Fact]
        public void AboveAndroid10BackupGoesToDownloadsAndRestoreTakesThePickedDocument()
        {
            DeviceInfo.Version = new Version(11, 0);
            try
            {
                Save("700000003");
                var from = HostLog.Entries.Count;
                Menu<HomeViewModel>(1400);
                var name = "BimaBackup" + DateTime.Today.ToString("yyyyMMdd");
                Assert.StartsWith($"[snackbar] Backup Successful. {name} generated in Download Folder", Logged(from, "[snackbar]"));
                Save("700000004");

                Menu<HomeViewModel>(1410);
                var home = AndroidHost.Activities.OfType<HomeView>().Single();
                Assert.Equal(Intent.ActionOpenDocument, AndroidHost.Intents.Last().Action);
                var file = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads, name);
                AndroidHost.DeliverResult(home, 2000, Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(file)) });
                Assert.Equal("[toast] Restore Successful", HostLog.Entries.Last());
                ExampleApp.Start();
                Assert.Equal(("Holder 700000003", null), (Policies.FindByPolicyNo("700000003")?.Name, Policies.FindByPolicyNo("700000004")));
            }
            finally
            {
                DeviceInfo.Version = new Version(10, 0);
            }
        }

        [Fact]
        public async Task RegistrationIsRefusedOnlineAndHandEnteredDetailsAreCheckedSavedAndLeftInDemo()
        {
            TestEnvironment.StartPortal();
            var r = Menu<RegistrationViewModel>(1420);
            Assert.Equal(Setup.UniquePsuedoID(), r.SystemId);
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
            Assert.Equal("[alert] : Invalid Registration Key", HostLog.Entries.Last());
            Assert.Same(r, ExampleApp.Current);
            Assert.Equal((ApplicationStatus.Demo, "S. Kulkarni", "951", new DateTime(2030, 3, 31)), (Setting.Status, Setting.RegName, Setting.Branch, Setting.NextAmcDue));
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
            ExampleApp.View.Finish();
            var birthday = Menu<BirthdayReportViewModel>(1940);
            birthday.GenerateSummary();
            Assert.EndsWith(" - Agent Ravi", birthday.Sms);
            ExampleApp.View.Finish();
            Assert.Equal("/sdcard/Pdf", Menu<PlanSummaryViewModel>(12).DestinationDirectory);
        }

        [Fact]
        public void AskLicOpensTheSmsAppWithTheTextOfEachCommand()
        {
            var a = Menu<AskLicViewModel>(1460);
            var from = AndroidHost.Intents.Count;
            a.DownloadPolicyCommand.Execute(null);
            Assert.Equal(new[] { "Enter Policy No" }, Messages(a));
            a.PolicyNo = "851234567";
            foreach (var c in new[] { a.DownloadPolicyCommand, a.DownloadNominationCommand, a.DownloadLoanCommand, a.DownloadBonusCommand, a.DownloadRevivalCommand })
                c.Execute(null);
            Assert.Equal(new[] { "prem", "nom", "loan", "bonus", "rev" }.Select(k => ("smsto:9222492224", "ASKLIC 851234567 " + k)),
                AndroidHost.Intents.Skip(from).Select(i => (i.Data.ToString(), i.GetStringExtra("sms_body"))));
        }

        [Fact]
        public void HostJobsOpenTheirPagesCallMailAndShowTheVersion()
        {
            var from = HostLog.Entries.Count;
            Menu<HomeViewModel>(1470);
            Menu<HomeViewModel>(1610);
            Menu<HomeViewModel>(1620);
            Assert.Equal(new[] { "[browser] http://youtu.be/F0mdY6koU8o", "[call] TalsaRo Support +910000000000", "[e-mail] to support@vendor.example cc support@vendor.example: Support Required for TalsaRo ULT\nGreeting..." },
                HostLog.Entries.Skip(from));
            Menu<HomeViewModel>(13);
            Assert.Equal((Intent.ActionView, TalsaRoConst.ProductPageUrl), (AndroidHost.Intents.Last().Action, AndroidHost.Intents.Last().Data.ToString()));
            Assert.Equal(AndroidHost.VersionName + " (01/07/2022)", Menu<VersionHistoryViewModel>(1600).AppVersionWithDate);
            ExampleApp.View.Finish();
            Menu<AboutUsViewModel>(1630);
        }

        const string Header = "PolicyNo\tname\tDob\tFamilyName\tDoc\tPlanNo\tTerm\tPPT\tMode\tSumAssured\tPremium\tAgencyCode\tBranchNo\tFUP\tPolicyStatus\tFundName\tUnit";

        /// <summary>Import From TalsaRo: the file is put on the device's storage, then picked through the file selector.</summary>
        static string Import(string fileName, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, fileName), lines);
            Menu<DataImportNewViewModel>(531);
            var from = HostLog.Entries.Count;
            ExampleApp.View.FindViewById<Button>(Droid.Resource.Id.btnImportFromTalsaRo).PerformClick();
            var selector = Assert.IsType<FileSelectorActivity>(AndroidHost.Current);
            var list = selector.FindViewById<ListView>(Droid.Resource.Id.fileList);
            list.PerformItemClick(((ArrayAdapter<string>)list.Adapter).Items.IndexOf(fileName));
            return Logged(from, "[toast]", "[snackbar]");
        }

        [Fact]
        public void ImportFromTalsaRoFileAddsItsPoliciesToThePolicyRegister()
        {
            Assert.Equal("[snackbar] Successfully Imported 2 Policies [Ok]", Import("policies.txt", Header,
                "760000001\tAsha Rao\t12/05/1985\tRao\t28/03/2015\t814\t20\t20\tY\t500000\t26350\tAG01\t951\t28/03/2025\tI\t\t",
                "760000002\tVijay Rao\t03/11/1982\tRao\t15/07/2019\t914\t21\t21\tH\t300000\t7420.50\tAG01\t951\t15/01/2025\tL\t\t"));
            Assert.IsType<HomeViewModel>(ExampleApp.Current);
            var register = Menu<MiniPolicyRegisterViewModel>(4);
            var p = register.Items.Select(i => i.MiniPolicy).Single(m => m.PolicyNo == "760000002");
            Assert.Equal(("Vijay Rao", "914", Mode.Hly, 7420.50m, new DateTime(2025, 1, 15), PolicyStatus.Lapsed),
                (p.Name, p.PlanNo, p.Mode, p.Premium, p.Fup, p.PolicyStatus));
            Assert.Contains(register.Items, i => i.MiniPolicy.PolicyNo == "760000001");
        }

        [Fact]
        public void ImportFromAFileWithAnotherHeaderIsRefused()
        {
            Assert.Equal("[toast] Invalid File Format", Import("other.txt", Header.Replace("name", "Name"),
                "760000009\tRavi Rao\t12/05/1985\tRao\t28/03/2015\t814\t20\t20\tY\t500000\t26350\tAG01\t951\t28/03/2025\tI\t\t"));
            Assert.Null(Policies.FindByPolicyNo("760000009"));
        }
    }
}
