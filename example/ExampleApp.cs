using System;
using System.Linq;
using Android.App;
using Android.Content;
using MvvmCross;
using MvvmCross.Host;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid;

namespace TalsaRo.Example
{
    /// <summary>
    /// Starts the app as Android does: a new process runs MainApplication (Setup: the platform services, the presenter,
    /// the first-run copy of the databases, App), then the launcher activity, whose app start opens HomeView.
    /// </summary>
    public static class ExampleApp
    {
        public static MvxNavigationService Navigation { get; private set; }

        public static IMvxViewModel Current => Navigation.Shown.Count > 0 ? Navigation.Shown.Peek() : null;

        public static HomeViewModel Home => Navigation.Shown.OfType<HomeViewModel>().LastOrDefault();

        /// <summary>The activity showing the current view model, if it has one.</summary>
        public static Activity View => AndroidHost.Current is IMvxAndroidView view && Current != null && view.ViewModel == Current ? AndroidHost.Current : null;

        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        public static void Start()
        {
            // Every server address goes to the portal stand-in (stubs/Portal's default port) unless set otherwise.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TALSARO_SERVER")))
                Environment.SetEnvironmentVariable("TALSARO_SERVER", "127.0.0.1:5089");
            AndroidHost.Reset();
            new MainApplication().OnCreate();
            Navigation = (MvxNavigationService)Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            AndroidHost.Launch(new Intent(Application.Context, typeof(SplashScreen)));
        }
    }
}
