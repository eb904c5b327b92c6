using Android.Views;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// Base of the app's screens: the messenger, and the options menu named by MenuId (none while it is 0).
    /// </summary>
    public class BaseActivity : MvxAppCompatActivity
    {
        private IMvxMessenger _messenger;

        public IMvxMessenger Messenger => _messenger ?? (_messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>());

        public int MenuId { get; set; }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (MenuId != 0)
                MenuInflater.Inflate(MenuId, menu);
            return base.OnCreateOptionsMenu(menu);
        }
    }
}
