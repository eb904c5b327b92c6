using Android.App;
using Android.OS;
using MvvmCross;
using MvvmCross.ViewModels;

namespace TalsaRo.Droid
{
    /// <summary>
    /// The launcher: runs the app start (the home menu) and closes.
    /// </summary>
    [Activity(Label = "TalsaRo", MainLauncher = true)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
            Finish();
        }
    }
}
