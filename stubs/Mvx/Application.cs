// Stand-in for MvvmCross's application class and app start (MvvmCross.ViewModels): the app registers its
// services in Initialize and names its first view model; the host calls IMvxAppStart.Start to show it.
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        void Start();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>().GetAwaiter().GetResult();
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
    }
}
