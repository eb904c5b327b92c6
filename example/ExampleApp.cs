using System;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Host;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Email;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Json;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.PhoneCall;
using MvvmCross.Plugin.Share;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Core.Repositories.Upgrade;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid.Helpers;

namespace TalsaRo.Example
{
    /// <summary>
    /// Starts the app as Android does: the platform services (Setup's part), the first-run copy of the
    /// databases, App, and the app start; the presenter does HomeView's part when the home menu shows.
    /// </summary>
    public static class ExampleApp
    {
        public static MvxNavigationService Navigation { get; private set; }

        public static IMvxViewModel Current => Navigation.Shown.Count > 0 ? Navigation.Shown.Peek() : null;

        public static HomeViewModel Home => Navigation.Shown.OfType<HomeViewModel>().LastOrDefault();

        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        public static void Start()
        {
            // Every server address goes to the portal stand-in (stubs/Portal's default port) unless set otherwise.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TALSARO_SERVER")))
                Environment.SetEnvironmentVariable("TALSARO_SERVER", "127.0.0.1:5089");
            var ioc = MvxIoCProvider.Initialize();
            Navigation = new MvxNavigationService { Presenter = new Presenter() };
            var log = new MvxConsoleLog();
            ioc.RegisterSingleton<IMvxNavigationService>(Navigation);
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
            ioc.RegisterSingleton<IMvxFileStore>(new MvxFileStore());
            ioc.RegisterSingleton<IMvxShareTask>(new MvxShareTask());
            ioc.RegisterSingleton<IMvxComposeEmailTask>(new MvxComposeEmailTask());
            ioc.RegisterSingleton<IMvxPhoneCallTask>(new MvxPhoneCallTask());
            ioc.RegisterSingleton<IMvxWebBrowserTask>(new MvxWebBrowserTask());
            ioc.RegisterSingleton<IMvxLog>(log);
            ioc.RegisterSingleton<IMvxLogProvider>(log);
            ioc.RegisterSingleton<IUserDialogs>(UserDialogs.Instance);
            ioc.RegisterSingleton<IMvxSqliteConnectionFactory>(new SqliteConnectionFactory());

            // First run: a database missing from the data folder comes out of its embedded file.
            CopyDatabase(Constants.DBNAME, false);
            CopyDatabase(Constants.DBDATANAME, false);

            new App().Initialize();
            ExampleLogin.Start();
            ioc.Resolve<IMvxAppStart>().Start();
        }

        /// <summary>HomeView's CopySystemDatabase, for either database.</summary>
        public static void CopyDatabase(string name, bool replace)
        {
            var path = Path.Combine(DataFolder, name);
            if (File.Exists(path) && !replace)
                return;
            File.Delete(path);
            using (var from = typeof(ExampleApp).Assembly.GetManifestResourceStream("TalsaRo.Droid.Data." + name))
            using (var to = File.Create(path))
                from.CopyTo(to);
        }

        class Presenter : IMvxViewPresenter
        {
            public void Show(IMvxViewModel viewModel)
            {
                HostLog.Write("[screen] " + viewModel.GetType().Name);
                if (viewModel is HomeViewModel home)
                    HomeViewSet(home);
            }

            public void Close(IMvxViewModel viewModel) => HostLog.Write("[close] " + viewModel.GetType().Name);

            /// <summary>What HomeView.OnViewModelSet does with the core.</summary>
            static void HomeViewSet(HomeViewModel home)
            {
                if (home.SystemDatabaseVersion() != Constants.SystemDatabaseVersion)
                    CopyDatabase(Constants.DBNAME, true);
                try
                {
                    new DbUpgrade().Upgrade();
                }
                catch (Exception ex)
                {
                    Mvx.Resolve<IUserDialogs>().Alert(ex.Message);
                }
                if (Setting.Status == ApplicationStatus.Demo)
                    HostLog.Write(Setting.InstallationDate.AddDays(Constants.DemoExpiryPeriod) > DateTime.Today
                        ? "[snackbar] Demo period will expire on " + Setting.InstallationDate.AddDays(Constants.DemoExpiryPeriod).ToString("dd/MM/yyyy")
                        : "[snackbar] Demo period expired");
            }
        }
    }
}
