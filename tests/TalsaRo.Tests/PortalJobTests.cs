using System.Text;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using TalsaRo.Droid;

namespace TalsaRo.Tests
{
    /// <summary>
    /// The portal jobs (data import, policy status, premium certificate, MPIN, the policy register's old-portal
    /// download) against the portal stand-in, each from the home menu on a fresh install. The screens' login goes
    /// through Droid's LoginActivity, the OTP typed into its dialog from the test's answer. The new-portal jobs use the
    /// stand-in's second agent (one policy, 861234570), so that PortalTests' logins of the first don't race them.
    /// </summary>
    [Collection("App")]
    public class PortalJobTests
    {
        const string Code = "0765432C", User = "AG0765432C", Otp = "135790", Policy = "861234570";
        readonly List<string> _messages = new List<string>();

        public PortalJobTests()
        {
            TestEnvironment.StartPortal();
            FreshStart();
            Answer(Otp);
            Mvx.Resolve<IMvxMessenger>().Subscribe<TextMessage>(m => { lock (_messages) _messages.Add(m.Message); }, MvxReference.Strong);
        }

        /// <summary>Waits (typing the OTP into LoginActivity's dialog when it asks) until done.</summary>
        static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 400 && (ExampleLogin.LoggingIn() || !done()); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        string Message()
        {
            WaitFor(() => { lock (_messages) return _messages.Count > 0; });
            lock (_messages)
            {
                var m = _messages[0];
                _messages.RemoveAt(0);
                return m;
            }
        }

        static string Logged(int from, string kind)
        {
            lock (HostLog.Entries)
                return HostLog.Entries.Skip(from).LastOrDefault(e => e.StartsWith(kind));
        }

        static Agency Agency() => Mvx.Resolve<IAgencyService>().FindByAgencyCode(Code);

        /// <summary>The agency saved through the Agency screen, with its new-portal login.</summary>
        static void AddAgency()
        {
            Menu<AgencyRegisterViewModel>(MenuService.AGENCY).AddCommand.Execute(null);
            var agency = Assert.IsType<AgencyViewModel>(ExampleApp.Current);
            (agency.Name, agency.AgencyCode, agency.NewPortalUserId, agency.NewPortalPassword, agency.Dob) = ("Sunita Rao", Code, User, "New@Pass2", "01/01/1975");
            agency.SaveCommand.Execute(null);
        }

        static DataImportNewViewModel Import(int menu)
        {
            var import = Menu<DataImportNewViewModel>(menu);
            import.DownloadCommand.Execute(null);
            return import;
        }

        [Fact]
        public void NewPolicyImportSavesTheAgencysPoliciesAndASecondRunFindsNoneNew()
        {
            AddAgency();
            Import(541);
            Assert.Equal("Successfully Saved 1 Policies", Message());
            WaitFor(() => ExampleApp.Current is MiniPolicyRegisterViewModel);
            var p = Mvx.Resolve<IMiniPolicyService>().FindByPolicyNo(Policy);
            Assert.Equal(("Farida Shaikh", "936", 16, 10, Mode.Mly, 3300m, new DateTime(2025, 2, 1), Code), (p.Name, p.PlanNo, p.Term, p.Ppt, p.Mode, p.Premium, p.Fup, p.Agency));
            Assert.False(string.IsNullOrEmpty(Agency().PortalToken));
            Assert.Equal(1, Asked);

            ExampleApp.Navigation.Close(ExampleApp.Current);
            Import(541);
            Assert.Equal("No New Policies Found...", Message());
            Assert.Equal(1, Asked);
        }

        [Fact]
        public void FupImportUpdatesTheFupAndStatusOfStoredPolicies()
        {
            AddAgency();
            Import(541);
            Message();
            ExampleApp.Navigation.Close(ExampleApp.Current);
            var policies = Mvx.Resolve<IMiniPolicyService>();
            var p = policies.FindByPolicyNo(Policy);
            (p.Fup, p.PolicyStatus) = (new DateTime(2024, 2, 1), PolicyStatus.Lapsed);
            policies.Save(p);

            var fup = Import(551);
            Assert.Equal("Successfully Updated 1 Policies", Message());
            p = policies.FindByPolicyNo(Policy);
            Assert.Equal((new DateTime(2025, 2, 1), PolicyStatus.Inforce), (p.Fup, p.PolicyStatus));
            Assert.Contains("FUP: 01/02/2024 -> 01/02/2025", Assert.Single(fup.ChangedPolicies).Remark);
        }

        [Fact]
        public void AWrongOtpFailsWithThePortalsMessageAndKeepsNoToken()
        {
            AddAgency();
            Answer("000000");
            var import = Import(541);
            WaitFor(() => import.Errors.Any());
            Assert.Equal("Invalid OTP", import.Errors.First().Message);
            Assert.True(string.IsNullOrEmpty(Agency().PortalToken));
            Assert.Equal(0, Mvx.Resolve<IMiniPolicyService>().TotalPolicies(string.Empty));
        }

        [Fact]
        public void MPinIsSetUpOnTheAgencyAfterAnOtpLoginAndThenLogsIn()
        {
            AddAgency();
            var register = Menu<AgencyRegisterViewModel>(MenuService.AGENCY);
            register.DoItemSelectCommand.Execute(Assert.Single(register.Items));
            var agency = Assert.IsType<AgencyViewModel>(ExampleApp.Current);
            (agency.MobileNo, agency.MPin) = ("9000000002", "4321");
            var mark = HostLog.Entries.Count;
            agency.SetMPinCommand.Execute(null);
            Assert.Equal("MPIN Generated & Agency Saved Successfully", Message());
            WaitFor(() => Logged(mark, "[snackbar]") == "[snackbar] MPIN Generated & Agency Saved Successfully [Ok]");
            Assert.Equal(2, Asked);
            Assert.True(Agency().UseMPin && !string.IsNullOrEmpty(Agency().MPinKey));
            ExampleApp.Navigation.Close(agency);

            var saved = Agency();
            (saved.PortalToken, saved.PortalTokenDate) = (null, null);
            Mvx.Resolve<IAgencyService>().Save(saved);
            Import(541);
            Assert.Equal("Successfully Saved 1 Policies", Message());
            Assert.Equal(2, Asked);
        }

        [Fact]
        public void PolicyStatusShowsDetailsAndDuesAndIsSavedAndShared()
        {
            AddAgency();
            var status = Menu<PolicyStatusNewPortalViewModel>(7);
            status.PolicyNo = Policy;
            status.DownloadCommand.Execute(null);
            WaitFor(() => status.DownloadSuccessful && !status.ProgressVisible);
            Assert.Equal(("Farida Shaikh", "01/02/2025", "Inforce", "16 / 10"), (status.Holder, status.Fup, status.PolicyStatus, status.Term));
            Assert.True(status.InstallmentsPending > 0 && status.LateFee > 0);
            Assert.Equal(status.InstallmentsPending * 3300m, status.TotalPremiumDue);
            Assert.Equal(status.TotalPremiumDue + status.LateFee + status.ServiceTax + status.LateFeeServiceTax, status.TotalRevivalAmount);

            status.PolicySaveCommand.Execute(null);
            WaitFor(() => Mvx.Resolve<IMiniPolicyService>().FindByPolicyNo(Policy) != null);
            Assert.Equal(Code, Mvx.Resolve<IMiniPolicyService>().FindByPolicyNo(Policy).Agency);
            var mark = HostLog.Entries.Count;
            Option(Resource.Id.menu_share);
            Assert.Contains("Net Premium Due: ", Logged(mark, "[share] "));
            Option(Resource.Id.menu_print);
            var pdf = PdfText(Path.Combine(status.DestinationDirectory, "PolicyStatus" + Policy + ".pdf"));
            Assert.Contains("Holder Name Farida Shaikh", pdf);
        }

        [Fact]
        public void PremiumCertificateComesAsThePdfOfTheChosenYear()
        {
            AddAgency();
            Import(541);
            Message();
            ExampleApp.Navigation.Close(ExampleApp.Current);
            string file = null;
            Mvx.Resolve<IMvxMessenger>().Subscribe<PolicyDownloadSuccessMessage>(m => file = m.Content, MvxReference.Strong);
            var certificate = Menu<PremiumCertificateNewPortalViewModel>(1501);
            certificate.PolicyNo = Policy;
            certificate.Date = certificate.Dates[1];
            certificate.DownloadCommand.Execute(null);
            // PremiumCertificateNewPortalActivity moves the download to the screen's destination folder and opens it there.
            WaitFor(() => file != null && !File.Exists(file));
            var pdf = Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(certificate.DestinationDirectory, Path.GetFileName(file))));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Financial Year: " + certificate.Dates[1].Caption, pdf);
            Assert.Contains("Policy No: " + Policy, pdf);
        }

        [Fact]
        public void PolicyRegisterDownloadsTheSelectedPoliciesFromTheOldPortal()
        {
            Mvx.Resolve<IAgencyService>().Save(new Agency { Name = "Ramesh Kulkarni", AgencyCode = "0123456K", UserName = "0123456K", Password = "Old@Pass1", InUse = true });
            Mvx.Resolve<IMiniPolicyService>().Save(new MiniPolicy { PolicyNo = "851234568", Name = "K Joshi", Agency = "0123456K", InUse = true });
            var register = Menu<MiniPolicyRegisterViewModel>(4);
            Tick(register.Items, i => i.MiniPolicy.PolicyNo == "851234568");
            var mark = HostLog.Entries.Count;
            register.DownloadPolicyCommand.Execute(null);
            WaitFor(() => Logged(mark, "[alert]") != null);
            Assert.Equal("[alert] : Successfully downloaded 1 policy", Logged(mark, "[alert]"));
            var p = Mvx.Resolve<IMiniPolicyService>().FindByPolicyNo("851234568");
            Assert.Equal(("Kavita Joshi", "914", 21, Mode.Hly, 7420.50m, new DateTime(2025, 1, 15)), (p.Name, p.PlanNo, p.Term, p.Mode, p.Premium, p.Fup));
        }
    }
}
