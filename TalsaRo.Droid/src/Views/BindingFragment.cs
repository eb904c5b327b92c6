using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// A fragment that shows its layout bound to the view model it is given (a tab of its activity's view model).
    /// </summary>
    public abstract class BindingFragment : MvxFragment
    {
        private readonly int _layoutId;

        protected BindingFragment(int layoutId) => _layoutId = layoutId;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(_layoutId, null);
        }
    }

    /// <summary>
    /// A fragment that shows its layout bound to its view model: the view of TViewModel.
    /// </summary>
    public abstract class BindingFragment<TViewModel> : BindingFragment where TViewModel : class, IMvxViewModel
    {
        protected BindingFragment(int layoutId) : base(layoutId)
        {
        }

        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }

    /// <summary>
    /// A dialog that shows its layout bound to its view model: the view of TViewModel.
    /// </summary>
    public abstract class BindingDialogFragment<TViewModel> : MvxDialogFragment where TViewModel : class, IMvxViewModel
    {
        private readonly int _layoutId;

        protected BindingDialogFragment(int layoutId) => _layoutId = layoutId;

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
