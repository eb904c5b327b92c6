using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Acr.UserDialogs;
using Android.OS;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.Email;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Json;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.PhoneCall;
using MvvmCross.Plugin.Share;
using MvvmCross.Plugin.WebBrowser;
using TalsaRo.Core;
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Droid.Helpers;

namespace TalsaRo.Droid
{
    /// <summary>
    /// The MvvmCross setup: registers the platform services (the navigation with its Android presenter) and the SQLite
    /// connection factory, copies each database missing from the data folder out of the app (first run) and initializes App.
    /// </summary>
    public class Setup
    {
        public void Initialize()
        {
            var ioc = MvxIoCProvider.Initialize();
            var log = new MvxConsoleLog();
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService { Presenter = new MvxAndroidViewPresenter(GetType().Assembly) });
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

            CopyDatabase(Constants.DBNAME);
            CopyDatabase(Constants.DBDATANAME);

            new App().Initialize();
        }

        /// <summary>
        /// Copies the database shipped as TalsaRo.Droid.Data.&lt;name&gt; to the data folder, unless it is there.
        /// </summary>
        private static void CopyDatabase(string name)
        {
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
            var path = Path.Combine(folder, name);
            if (File.Exists(path))
                return;
            using (var from = typeof(Setup).Assembly.GetManifestResourceStream("TalsaRo.Droid.Data." + name))
            using (var to = File.Create(path))
                from.CopyTo(to);
        }

        /// <summary>
        /// The device's id: a hash of its build facts, the same on every run.
        /// </summary>
        public static string UniquePsuedoID()
        {
            var facts = string.Join("|", Build.Manufacturer, Build.Model, Build.Device, Build.Product);
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(facts)).Take(8).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The registration-key check. The real check is not in this source; this one accepts no key,
        /// so Setting.Status stays as it is.
        /// </summary>
        public static void abcxyz(string productId)
        {
        }
    }
}
