using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// The policy register's sheet of actions for one policy; each action closes it.
    /// </summary>
    public class MiniPolicyBottomSheetFragment : BindingDialogFragment<MiniPolicyBottomSheetViewModel>
    {
        public MiniPolicyBottomSheetFragment() : base(Resource.Layout.mini_policy_bottom_sheet) { }
    }
}
