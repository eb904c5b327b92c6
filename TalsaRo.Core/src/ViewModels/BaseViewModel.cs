/*
 * Root of the view model hierarchy. It resolves the MvvmCross messenger from the IoC container at
 * construction and exposes it. The generic variants add the MvvmCross Prepare parameter and
 * close-result handling, in the same way as the entry-form classes.
 */
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.ViewModels
{
    // All view models will derive from this class.
    public abstract class BaseViewModel : MvxViewModel
    {
        /// <summary>
        /// The IoC container must already hold an IMvxMessenger when any view model is constructed,
        /// or resolution fails.
        /// </summary>
        public BaseViewModel() : base()
        {
            Messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        }

        /// <summary>
        /// Messenger, used for message passing
        /// </summary>
        public IMvxMessenger Messenger { get; private set; }
    }

    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class BaseViewModelResult<TResult> : BaseViewModel, IMvxViewModelResult<TResult>
    {
        public System.Threading.Tasks.TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// Cancels a pending close result when the view finishes, so anything awaiting it finishes
        /// instead of waiting forever.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }
    }

    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        public abstract void Prepare(TParameter parameter);
    }
}
