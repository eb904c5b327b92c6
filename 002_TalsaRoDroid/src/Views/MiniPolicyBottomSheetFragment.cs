using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// The policy register's sheet of actions for one policy; each action closes it.
    /// </summary>
    public class MiniPolicyBottomSheetFragment : MvxDialogFragment
    {
        public new MiniPolicyBottomSheetViewModel ViewModel
        {
            get { return (MiniPolicyBottomSheetViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.mini_policy_bottom_sheet, null);
        }
    }
}
