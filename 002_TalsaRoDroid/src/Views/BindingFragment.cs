using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// A fragment that shows its layout bound to its view model.
    /// </summary>
    public abstract class BindingFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        private readonly int _layoutId;

        protected BindingFragment(int layoutId) => _layoutId = layoutId;

        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(_layoutId, null);
        }
    }
}
