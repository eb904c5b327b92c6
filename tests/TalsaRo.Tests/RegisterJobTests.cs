using Android.Content;
using TalsaRo.Droid;

namespace TalsaRo.Tests
{
    /// <summary>
    /// The register jobs of the home menu (prospective clients, agencies, policy register, premium due,
    /// birthdays, promotional SMS), on records each test makes through the app's own screens.
    /// </summary>
    [Collection("App")]
    public class RegisterJobTests
    {
        static string Day(int days) => DateTime.Today.AddDays(days).ToString(Constants.DATEFORMAT);

        public RegisterJobTests()
        {
            FreshStart();
            Answer("Yes");
        }

        /// <summary>The open dialog's save button of the policy register (the policy editor's or the filter's).</summary>
        static void Dialog() => ((Droid.Views.MiniPolicyRegisterActivity)ExampleApp.View).Save();

        /// <summary>The policy register's filter dialog, closed with its save button after the filters are set.</summary>
        static void Customize()
        {
            Option(Resource.Id.menu_mini_policyregister_customize);
            Dialog();
        }

        static string Shared() => HostLog.Entries.LastOrDefault(e => e.StartsWith("[share] "))?.Substring(8);

        static void Signature(string signature)
        {
            var settings = Menu<GeneralSettingViewModel>(1670);
            settings.SmsSignature = signature;
            settings.SaveCommand.Execute(null);
        }

        /// <summary>A prospective client saved through the register's add screen.</summary>
        static ProspectiveClientRegisterViewModel AddClient(string name, string dob, string address = "12 MG Road")
        {
            var register = Menu<ProspectiveClientRegisterViewModel>(MenuService.PROSPECTIVE_CLIENT);
            register.AddCommand.Execute(null);
            var client = Shown<ProspectiveClientViewModel>();
            client.Name = name;
            client.Title = "Mr";
            client.GenderValue = client.GenderItems[0];
            client.Dob = dob;
            if (address != null)
            {
                client.AddressAddCommand.Execute(null);
                client.Address = address;
                client.Area = "Pune";
                client.DefaultAddress = true;
                client.AddressSaveCommand.Execute(null);
            }
            client.SaveCommand.Execute(null);
            Assert.Empty(client.Errors);
            return Shown<ProspectiveClientRegisterViewModel>();
        }

        /// <summary>A policy added through the policy register's add dialog, saved as the dialog's Save does.</summary>
        static MiniPolicyRegisterViewModel AddPolicy(string no, string name, string dob, string doc, string fup, string agency = "0123456A", Mode mode = Mode.Yly, int premium = 10000)
        {
            var register = ExampleApp.Current as MiniPolicyRegisterViewModel ?? Menu<MiniPolicyRegisterViewModel>(MenuService.POLICY_REGISTER);
            register.AddCommand.Execute(null);
            var policy = register.MiniPolicyViewModel;
            policy.PolicyNo = no;
            policy.HolderName = name;
            policy.FamilyName = "";
            policy.Doc = doc;
            policy.PlanNo = "814";
            policy.HolderDob = dob;
            policy.Term = "20";
            policy.Ppt = "20";
            policy.PlanMode = policy.Modes.Single(m => m.Id == mode);
            policy.Sa = "500000";
            policy.Premium = premium.ToString();
            policy.Fup = fup;
            policy.Agency = agency;
            Dialog();
            Assert.Empty(policy.Errors);
            return register;
        }

        [Fact]
        public void ProspectiveClientIsAddedWithAddressesAndContactsFoundEditedAndDeleted()
        {
            var register = AddClient("Ramesh Kumar", "12/05/1980");
            var row = Assert.Single(register.Items).ProspectiveClient;
            Assert.Equal(("Mr Ramesh Kumar", "12 MG Road"), (row.PrintName, row.Addresses.Single().Address));

            register.DoItemSelectCommand.Execute(register.Items[0]);
            var client = Shown<ProspectiveClientViewModel>();
            Assert.Equal(("Ramesh Kumar", "Mr", "12/05/1980", Gender.Male), (client.Name, client.Title, client.Dob, client.GenderValue.Id));
            client.Age = "40";
            Assert.Equal(DateTime.Today.AddYears(-40).ToString(Constants.DATEFORMAT), client.Dob);
            client.WeddingDate = "01/02/2005";
            client.AddressAddCommand.Execute(null);
            client.Address = "5 Station Road";
            client.DefaultAddress = true;
            client.AddressSaveCommand.Execute(null);
            Assert.Equal(new[] { false, true }, client.AddressItems.Select(a => a.DefaultAddress));
            Tick(client.AddressItems, a => a.Address != "5 Station Road");
            client.AddressDeleteCommand.Execute(null);
            client.AddContactCommand.Execute(null);
            client.ContactNo = "9876543210";
            client.DefaultForContactType = true;
            client.ContactSaveCommand.Execute(null);
            client.AddContactCommand.Execute(null);
            client.ContactTypeRecord = client.ContactTypeItems.Single(c => c.Id == ContactType.Email);
            client.ContactNo = "ramesh@mail.example";
            client.ContactSaveCommand.Execute(null);
            client.ContactItemSelectCommand.Execute(client.ContactItems[0]);
            client.ContactNo = "9000000001";
            client.ContactSaveCommand.Execute(null);
            Tick(client.ContactItems, c => c.ContactType == ContactType.Email);
            client.DeleteContactCommand.Execute(null);
            client.SaveCommand.Execute(null);

            register = Shown<ProspectiveClientRegisterViewModel>();
            var saved = Mvx.Resolve<IProspectiveClientService>().FindById(register.Items.Single().ProspectiveClient.Id);
            Assert.Equal("5 Station Road", saved.Addresses.Single().Address);
            Assert.Equal(("9000000001", ContactType.Mobile, true), (saved.Contacts.Single().No, saved.Contacts.Single().ContactType, saved.Contacts.Single().DefaultForContactType));
            Assert.Equal((new DateTime(2005, 2, 1), DateTime.Today.AddYears(-40)), (saved.WeddingDate, saved.Dob));

            register = AddClient("Suresh Patil", "01/01/1990");
            register.SearchValue = "sures";
            Assert.Equal("Suresh Patil", Assert.Single(register.Items).ProspectiveClient.Name);
            register.SearchValue = "";
            Tick(register.Items, i => i.ProspectiveClient.Name == "Suresh Patil");
            register.DeleteCommand.Execute(null);
            Assert.Equal("Ramesh Kumar", Assert.Single(register.Items).ProspectiveClient.Name);
        }

        [Fact]
        public void QuotationAndCombinationPickTheirHolderFromTheProspectiveClientRegister()
        {
            AddClient("Ramesh Kumar", "12/05/1980");
            var quotation = Menu<QuotationRegisterViewModel>(MenuService.PRESENTATION);
            quotation.AddCommand.Execute(null);
            var entry = Shown<QuotationViewModel>();
            entry.HolderNameSearchCommand.Execute(null);
            var pick = Shown<ProspectiveClientRegisterViewModel>();
            pick.DoItemSelectCommand.Execute(pick.Items.Single());
            Assert.Same(entry, ExampleApp.Current);
            Assert.Equal(("Ramesh Kumar", "12/05/1980"), (entry.HolderName, entry.HolderDob));
            entry.CreateProsectiveClientCommand.Execute(null);
            var created = Shown<ProspectiveClientViewModel>();
            (created.Name, created.Dob) = ("Suresh Patil", "01/01/1990");
            created.SaveCommand.Execute(null);
            Assert.Equal(("Suresh Patil", "01/01/1990"), (Shown<QuotationViewModel>().HolderName, entry.HolderDob));

            Menu<CombinationRegisterViewModel>(1100).AddCommand.Execute(null);
            var combination = Shown<RetirementViewModel>();
            combination.HolderNameSearchCommand.Execute(null);
            pick = Shown<ProspectiveClientRegisterViewModel>();
            pick.SearchValue = "Ramesh";
            pick.DoItemSelectCommand.Execute(pick.Items.Single());
            Assert.Equal(("Ramesh Kumar", "12/05/1980"), (combination.HolderName, combination.HolderDob));
        }

        [Fact]
        public void AgencyIsSavedReopenedAndDeletedAndSaveRefusesAMissingNameATakenCodeAndAnMPinWithoutKey()
        {
            var register = Menu<AgencyRegisterViewModel>(MenuService.AGENCY);
            register.AddCommand.Execute(null);
            var agency = Shown<AgencyViewModel>();
            agency.AgencyCode = "0123456A";
            agency.SaveCommand.Execute(null);
            Assert.Equal("Agency Name can not be empty", agency.ErrorMessage);
            agency.Name = "Pune Agency";
            agency.InUse = false;
            agency.NewPortalUserId = "agent1";
            agency.NewPortalPassword = "secret";
            agency.Dob = "01/01/1975";
            agency.MobileNo = "9999988888";
            agency.SaveCommand.Execute(null);

            register = Shown<AgencyRegisterViewModel>();
            register.DoItemSelectCommand.Execute(Assert.Single(register.Items));
            agency = Shown<AgencyViewModel>();
            Assert.Equal(("Pune Agency", "0123456A", false, "agent1", "secret", "01/01/1975", "9999988888"),
                (agency.Name, agency.AgencyCode, agency.InUse, agency.NewPortalUserId, agency.NewPortalPassword, agency.Dob, agency.MobileNo));
            agency.AgencyCode = "0123456B";
            agency.AgencyCode = "0123456A";
            Assert.Empty(agency.Errors);
            agency.MPin = "1234";
            agency.SaveCommand.Execute(null);
            Assert.Equal("You have not Set MPIN. Please Press Set MPIN Button.", agency.ErrorMessage);
            agency.MPin = "";
            agency.SaveCommand.Execute(null);

            register.AddCommand.Execute(null);
            agency = Shown<AgencyViewModel>();
            agency.Name = "Other Agency";
            agency.AgencyCode = "0123456A";
            Assert.Equal("Agency Code alread assigned to Pune Agency", agency.ErrorMessage);
            agency.AgencyCode = "7777777B";
            agency.SaveCommand.Execute(null);
            Assert.Equal(new[] { "0123456A", "7777777B" }, register.Items.Select(i => i.Agency.AgencyCode).OrderBy(c => c));
            // A taken code still refuses the save of an agency that already has a code.
            register.DoItemSelectCommand.Execute(register.Items.Single(i => i.Agency.Name == "Other Agency"));
            agency = Shown<AgencyViewModel>();
            agency.AgencyCode = "0123456A";
            agency.SaveCommand.Execute(null);
            Assert.Equal("Agency Code alread assigned to Pune Agency", agency.ErrorMessage);
            Assert.Same(agency, ExampleApp.Current);
            ExampleApp.Navigation.Close(agency).Wait();

            Tick(register.Items, i => i.Agency.Name == "Pune Agency");
            register.DeleteCommand.Execute(null);
            Assert.Equal("Other Agency", Assert.Single(register.Items).Agency.Name);
        }

        [Fact]
        public void PolicyRegisterAddsEditsSearchesSortsFiltersAndDeletesPolicies()
        {
            var register = AddPolicy("111111111", "Anil Joshi", "10/03/1985", "28/03/2015", Day(20));
            AddPolicy("222222222", "Bharat Rao", "15/07/1990", "15/07/2020", Day(40), "7777777B", Mode.Hly, 6000);
            AddPolicy("333333333", "Chitra Nair", "20/11/1975", "20/11/2010", "20/11/2011", mode: Mode.Qly, premium: 3000);
            Assert.Equal(new[] { "222222222", "111111111", "333333333" }, register.Items.Select(i => i.MiniPolicy.PolicyNo));
            Assert.Equal(new[] { PolicyStatus.Inforce, PolicyStatus.Inforce, PolicyStatus.Lapsed }, register.Items.Select(i => i.PolicyStatus));

            register.DoItemSelectCommand.Execute(register.Items[1]);
            var policy = register.MiniPolicyViewModel;
            Assert.Equal(("Anil Joshi", "28/03/2015", "814", "20", "30"), (policy.HolderName, policy.Doc, policy.PlanNo, policy.Term, policy.HolderAge));
            policy.Premium = "12000";
            policy.SelectedPolicyStatus = policy.PolicyStatus.Single(p => p.Id == PolicyStatus.Surrendered);
            Dialog();
            Assert.Equal((12000m, PolicyStatus.Surrendered), (register.Items[1].MiniPolicy.Premium, register.Items[1].PolicyStatus));
            Assert.Equal(3, Mvx.Resolve<IMiniPolicyService>().FindAll(0, int.MaxValue).Count);

            register = Menu<MiniPolicyRegisterViewModel>(MenuService.POLICY_REGISTER);
            Assert.Equal(new[] { "All", "0123456A", "7777777B" }, register.Agencies.Select(a => a.Caption));
            register.SearchValue = "chitra";
            Assert.Equal("333333333", Assert.Single(register.Items).MiniPolicy.PolicyNo);
            register.SearchValue = "";
            register.SortColumn = register.SortColumns[3];
            Customize();
            Assert.Equal(new[] { "Anil Joshi", "Bharat Rao", "Chitra Nair" }, register.Items.Select(i => i.MiniPolicy.Name));
            register.SelectedAgency = register.Agencies.Single(a => a.Caption == "7777777B");
            Customize();
            Assert.Equal("222222222", Assert.Single(register.Items).MiniPolicy.PolicyNo);
            register.SelectedAgency = register.Agencies[0];
            register.SelectedMode = register.Modes.Single(m => m.Id == Mode.Qly);
            Customize();
            Assert.Equal("333333333", Assert.Single(register.Items).MiniPolicy.PolicyNo);
            register.SelectedMode = register.Modes[0];
            register.FromDateString = "01/01/2012";
            register.ToDateString = "31/12/2016";
            Customize();
            Assert.Equal("111111111", Assert.Single(register.Items).MiniPolicy.PolicyNo);
            register.FromDateString = "01/01/2000";
            register.ToDateString = "31/12/2030";
            register.Inforce = false;
            register.Surrendered = false;
            Customize();
            Assert.Equal("333333333", Assert.Single(register.Items).MiniPolicy.PolicyNo);
            register.Inforce = register.Surrendered = true;
            Customize();

            Tick(register.Items, i => i.MiniPolicy.PolicyNo == "111111111");
            Answer("No");
            register.DeleteCommand.Execute(null);
            Assert.Equal(3, register.Items.Count);
            Answer("Yes");
            register.DeleteCommand.Execute(null);
            Assert.Equal(new[] { "Bharat Rao", "Chitra Nair" }, register.Items.Select(i => i.MiniPolicy.Name));
            // Delete-all takes only the rows the filter shows and the dialog counts.
            register.SelectedAgency = register.Agencies.Single(a => a.Caption == "7777777B");
            Customize();
            register.DeleteAllCommand.Execute(null);
            Assert.Equal("Chitra Nair", Assert.Single(Mvx.Resolve<IMiniPolicyService>().FindAll(0, int.MaxValue)).Name);
            register.SelectedAgency = register.Agencies[0];
            AddPolicy("444444444", "Dinesh Shah", "01/01/1980", "01/01/2020", Day(30));
            register.Inforce = false;
            Customize();
            Assert.Equal("Chitra Nair", Assert.Single(register.Items).MiniPolicy.Name);
            register.DeleteAllCommand.Execute(null);
            Assert.Equal("Dinesh Shah", Assert.Single(Mvx.Resolve<IMiniPolicyService>().FindAll(0, int.MaxValue)).Name);
            register.Inforce = true;
            Customize();
            register.DeleteAllCommand.Execute(null);
            Assert.Empty(register.Items);
            Assert.Empty(Mvx.Resolve<IMiniPolicyService>().FindAll(0, int.MaxValue));
        }

        [Fact]
        public void PolicyRegisterPutsSelectedPoliciesInAFamilyAndTheEditorPicksItToo()
        {
            var register = AddPolicy("111111111", "Anil Joshi", "10/03/1985", "28/03/2015", Day(20));
            AddPolicy("222222222", "Asha Joshi", "15/07/1990", "15/07/2020", Day(40));
            register.FamilySearchCommand.Execute(null);
            Assert.Same(register, ExampleApp.Current);
            Assert.Contains("[alert] : Please select atleast one policy", HostLog.Entries);

            Tick(register.Items, i => true);
            register.FamilySearchCommand.Execute(null);
            var family = Shown<FamilyRegisterViewModel>();
            family.SearchValue = "Joshi Family";
            Assert.Empty(family.Items);
            family.SaveCommand.Execute(null);
            Assert.Same(register, ExampleApp.Current);
            Assert.Equal(new[] { "Joshi Family", "Joshi Family" }, register.Items.Select(i => i.MiniPolicy.FamilyName));

            register.AddCommand.Execute(null);
            register.MiniPolicyViewModel.FamilySearchCommand.Execute(null);
            family = Shown<FamilyRegisterViewModel>();
            family.SearchValue = "Jos";
            Assert.Equal("Joshi Family", Assert.Single(family.Items).Caption);
            family.SearchValue = "Joshi Family";
            family.SaveCommand.Execute(null);
            Assert.Equal("Joshi Family", register.MiniPolicyViewModel.FamilyName);
        }

        [Fact]
        public void PolicyRegisterBottomSheetOpensSurrenderLateFeeVestedBonusStatusAndCertificate()
        {
            var fup = DateTime.Today.AddDays(-375);
            var register = AddPolicy("111111111", "Anil Joshi", Day(-375 - 40 * 365), fup.AddYears(-10).ToString(Constants.DATEFORMAT), fup.ToString(Constants.DATEFORMAT));
            var policy = register.Items.Single();
            register.DoShowBottomSheetCommand.Execute(policy);
            Shown<MiniPolicyBottomSheetViewModel>().SurrenderCommand.Execute(null);
            var surrender = Shown<SurrenderLoanCalculatorResultViewModel>();
            Assert.Equal(("Premium Paid (Yly) - 10", 250000m), (surrender.PremiumPaidCount, surrender.PaidupValue));
            Assert.True(surrender.SurrenderValue > 0 && surrender.VestedBonus > 0);
            ExampleApp.Navigation.Close(ExampleApp.Current);
            register.DoShowBottomSheetCommand.Execute(policy);
            Shown<MiniPolicyBottomSheetViewModel>().LateFeeCommand.Execute(null);
            var lateFee = Shown<CalculatorResultViewModel>().LateFeeCalculatorResultViewModel;
            Assert.Equal((20000m, 450m), (lateFee.TotalPremiumDue, lateFee.ServiceTaxAmount));
            Assert.True(lateFee.LateFeeAmount > 0);
            Assert.Equal(lateFee.TotalPremiumDue + lateFee.ServiceTaxAmount + lateFee.LateFeeAmount + lateFee.LateFeeGST, lateFee.TotalDue);
            ExampleApp.Navigation.Close(ExampleApp.Current);
            register.DoShowBottomSheetCommand.Execute(policy);
            Shown<MiniPolicyBottomSheetViewModel>().VestedBonusCommand.Execute(null);
            var bonus = Shown<CalculatorResultViewModel>().VestedBonusCalculatorResultViewModel;
            for (var i = 0; i < 200 && (bonus.IsBusy || !bonus.ShowLogo); i++)
                Thread.Sleep(50);
            Assert.Equal(surrender.VestedBonus, bonus.VestedBonus);
            ExampleApp.Navigation.Close(ExampleApp.Current);
            register.DoShowBottomSheetCommand.Execute(policy);
            Shown<MiniPolicyBottomSheetViewModel>().PolicyStatusCommand.Execute(null);
            Assert.Equal("111111111", Shown<PolicyStatusNewPortalViewModel>().PolicyNo);
            ExampleApp.Navigation.Close(ExampleApp.Current);
            register.DoShowBottomSheetCommand.Execute(policy);
            Shown<MiniPolicyBottomSheetViewModel>().PremiumCertificateCommand.Execute(null);
            Assert.Equal("111111111", Shown<PremiumCertificateNewPortalViewModel>().PolicyNo);
        }

        [Fact]
        public void PolicyRegisterExportsFixedWidthTextAndWritesThePdfAndSharesIt()
        {
            AddPolicy("111111111", "Anil Joshi", "10/03/1985", "28/03/2015", "28/03/2025");
            AddPolicy("222222222", "Bharat Rao", "15/07/1990", "15/07/2020", Day(40), "7777777B", Mode.Hly, 6000);
            AddPolicy("333333333", "Chitra Nair", "20/11/1980", "20/11/2012", Day(50), null);
            Option(Resource.Id.menu_mini_policyregister_export);
            var lines = File.ReadAllLines(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Constants.EXTERNAL_STORAGE_BIMITRA_FOLDER_NAME,
                "PolicyRegiter" + DateTime.Today.ToString("yyyyMMdd") + ".txt"));
            Assert.Equal(new[] { "111111111", "222222222", "333333333" }, lines.Select(l => l.Substring(5, 9)).OrderBy(n => n));
            Assert.EndsWith(new string(' ', 9 + 7), lines.Single(l => l.Contains("333333333")));
            var line = lines.Single(l => l.Contains("111111111"));
            Assert.Equal("O0000111111111" + new string(' ', 20) + "28032015814202000050000" + "0Y" + "0001000000" + "10031985" + "032025" + "30" + new string(' ', 4)
                + "Anil Joshi".PadRight(40) + new string(' ', 113) + "0123456A".PadLeft(9, '0') + new string(' ', 7), line);

            Option(Resource.Id.menu_mini_policyregister_pdf);
            Assert.Equal(Intent.ActionView, AndroidHost.Intents.Last().Action);
            var text = PdfText(Path.Combine(Shown<MiniPolicyRegisterViewModel>().DestinationDirectory, "PolicyRegister.pdf"));
            Assert.Contains("1 15/07/2020 Bharat Rao 15/07/1990 222222222 814/20/20 Hly 5,00,000 6,000 " + Day(40) + " 7777777B Inforce", text);
            Assert.Contains("2 28/03/2015 Anil Joshi", text);
            Option(Resource.Id.menu_mini_policyregister_share);
            Assert.Equal(Intent.ActionSend, AndroidHost.Intents.Last().Action);
        }

        [Fact]
        public void PremiumDueSortsPoliciesIntoOverdueMonthsAndTodayWithTotalsRemindsSavesItsSettingsAndPrints()
        {
            Signature("Agent Ravi");
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            string Due(string no, DateTime fup, string agency = "0123456A")
            {
                AddPolicy(no, "Holder " + no, fup.AddYears(-35).ToString(Constants.DATEFORMAT), fup.AddYears(-5).ToString(Constants.DATEFORMAT), fup.ToString(Constants.DATEFORMAT), agency);
                return no;
            }
            var overdue = Due("111111111", DateTime.Today.AddDays(-90));
            var today = Due("222222222", DateTime.Today);
            var next = Due("333333333", month.AddMonths(1), "7777777B");
            // A due date of the previous month is still in its grace period (30 days) on every day but the 31st.
            var previous = DateTime.Today.Day < 31 ? Due("444444444", month.AddDays(-1)) : null;

            var due = Menu<PremiumDueViewModel>(MenuService.PREMIUM_DUE);
            var activity = (Droid.Views.PremiumDueActivity)ExampleApp.View;
            var late = Assert.Single(due.OverdueItems);
            Assert.Equal((overdue, 225m), (late.MiniPolicy.PolicyNo, late.ServiceTax));
            Assert.True(late.LateFee > 0);
            Assert.Equal(10000 + late.LateFee + 225 + late.LateFeeServiceTax, late.TotalDue);
            Assert.Equal(today, Assert.Single(due.TodayItems).MiniPolicy.PolicyNo);
            Assert.Contains(today, due.CurrentMonthItems.Select(i => i.MiniPolicy.PolicyNo));
            Assert.Equal(next, Assert.Single(due.NextMonthItems).MiniPolicy.PolicyNo);
            Assert.Equal(previous, due.PreviousMonthItems.SingleOrDefault()?.MiniPolicy.PolicyNo);
            Assert.Equal(due.Items.Count, due.TotalPolicies);
            Assert.Equal(late.TotalDue + 3 * 10225 - (previous == null ? 10225 : 0), due.TotalDue);
            Assert.Equal((late.TotalDue, 10225m), (due.TotalOverdue, due.TotalNextMonthDue));

            due.DoItemSelectCommand.Execute(late);
            activity.Save();
            Assert.Equal($"Premium on Policy No. {overdue} Of Holder {overdue} Due on {Day(-90)}. Premium Amt : 10000, G.S.T. : 225, Late Fee + G.S.T : {late.LateFee + late.LateFeeServiceTax}, Total Due : {late.TotalDue}. Pls ignore if paid\n - Agent Ravi",
                Shared().Replace("\r", ""));

            activity.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tabs).GetTabAt(5).Select();
            Option(Resource.Id.menu_export_pdf);
            Assert.Equal(Intent.ActionView, AndroidHost.Intents.Last().Action);
            var text = PdfText(Path.Combine(due.DestinationDirectory, "PremiumDue.pdf"));
            Assert.Contains($"Due Date Wise Premium Due Report ({due.FromDateString} - {due.ToDateString})", text);
            Assert.Contains("Holder 333333333", text);

            Option(Resource.Id.menu_setting);
            due.SelectedAgency = due.Agencies.Single(a => a.Caption == "7777777B");
            due.IncludeMoreThan5Yeaers = true;
            activity.Save();
            Assert.Equal(next, Assert.Single(Shown<PremiumDueViewModel>().Items).MiniPolicy.PolicyNo);
            Option(Resource.Id.menu_setting);
            due.Yly = false;
            activity.Save();
            Assert.Empty(Shown<PremiumDueViewModel>().Items);
            var again = Menu<PremiumDueViewModel>(MenuService.PREMIUM_DUE);
            Assert.Equal((false, true, 0), (again.Yly, again.IncludeMoreThan5Yeaers, again.Items.Count));
        }

        [Fact]
        public void BirthdayListsHoldersAndProspectiveClientsInTheRangeByDateAndSharesTheWish()
        {
            Signature("Agent Ravi");
            AddPolicy("111111111", "Anil Joshi", DateTime.Today.AddDays(20).AddYears(-40).ToString(Constants.DATEFORMAT), "28/03/2015", "28/03/2025");
            AddPolicy("222222222", "Bharat Rao", DateTime.Today.AddDays(60).AddYears(-30).ToString(Constants.DATEFORMAT), "15/07/2020", "15/07/2025");
            AddClient("Chitra Nair", DateTime.Today.AddDays(5).AddYears(-25).ToString(Constants.DATEFORMAT));
            AddClient("Dinesh Shah", DateTime.Today.AddDays(20).AddYears(-50).ToString(Constants.DATEFORMAT));

            var birthdays = Menu<BirthdayReportViewModel>(1940);
            Assert.Equal(new[] { ("Chitra Nair", "Prospective Client", 5), ("Anil Joshi", "", 20), ("Dinesh Shah", "Prospective Client", 20) },
                birthdays.Items.Select(b => (b.Name, b.FamilyName, b.Days)));
            birthdays.ToDateString = Day(90);
            birthdays.Refresh();
            Shown<BirthdayReportViewModel>();
            Assert.Equal("Bharat Rao", birthdays.Items.Last().Name);
            birthdays.SortColumn = birthdays.SortColumns.Single(c => c.FullName == "Name");
            birthdays.Refresh();
            Shown<BirthdayReportViewModel>();
            Assert.Equal(new[] { "Anil Joshi", "Bharat Rao", "Chitra Nair", "Dinesh Shah" }, birthdays.Items.Select(b => b.Name));
            birthdays.SearchValue = "din";
            Assert.Equal("Dinesh Shah", Assert.Single(birthdays.Items).Name);

            birthdays.DoItemSelectCommand.Execute(birthdays.Items[0]);
            var wish = ((Droid.Views.BirthdayReportActivity)ExampleApp.View).SupportFragmentManager.Fragments.OfType<Droid.Views.BirthdayWishFragment>().Single();
            wish.View.FindViewById<Android.Widget.Button>(Resource.Id.share_button).PerformClick();
            Assert.Equal("Wishing you a day that is as special in every way as you are. Happy Birthday!!! - Agent Ravi", Shared());

            // A 29 February birthday falls on 28 February in a year that is not a leap year.
            AddClient("Esha Rao", "29/02/1988");
            var year = Enumerable.Range(DateTime.Today.Year + 1, 4).First(y => !DateTime.IsLeapYear(y));
            birthdays = Menu<BirthdayReportViewModel>(1940);
            birthdays.FromDateString = "01/02/" + year;
            birthdays.ToDateString = "31/03/" + year;
            birthdays.Refresh();
            Shown<BirthdayReportViewModel>();
            Assert.Equal(new DateTime(year, 2, 28), birthdays.Items.Single(b => b.Name == "Esha Rao").Date);
        }

        [Fact]
        public void PromotionalSmsGivesTheMessagesAndSharesThePickedOneWithTheSignature()
        {
            Signature("Agent Ravi");
            var sms = Menu<PromotionalSmsRegisterViewModel>(MenuService.PROMOTIONAL_SMS);
            Assert.Equal(8, sms.Items.Count);
            sms.SearchValue = "4 times";
            var pick = Assert.Single(sms.Items);
            sms.DoItemSelectCommand.Execute(pick);
            Assert.Equal(pick.PromotionalSms.Sms + " - Agent Ravi", sms.Sms);
            ((Droid.Views.PromotionalSms.PromotionalSmsRegisterActivity)ExampleApp.View).Save();
            Assert.Equal(pick.PromotionalSms.Sms + " - Agent Ravi", Shared());
        }
    }
}
