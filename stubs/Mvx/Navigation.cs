// Stand-in for MvvmCross's navigation service (MvvmCross.Navigation) and view presenter (MvvmCross.Views):
// it builds the view model through the container, prepares it and hands it to the presenter the host sets.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Views
{
    public interface IMvxViewPresenter
    {
        void Show(IMvxViewModel viewModel);
        void Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>(CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task Navigate(Type viewModelType, CancellationToken cancellationToken = default);
        Task Navigate<TParameter>(Type viewModelType, TParameter param, CancellationToken cancellationToken = default);
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        public IMvxViewPresenter Presenter { get; set; }

        public Stack<IMvxViewModel> Shown { get; } = new Stack<IMvxViewModel>();

        public Task Navigate<TViewModel>(CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), cancellationToken);

        public Task Navigate<TViewModel, TParameter>(TParameter param, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
            => Navigate(typeof(TViewModel), param, cancellationToken);

        public Task Navigate(Type viewModelType, CancellationToken cancellationToken = default)
            => Show((IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType), vm => { });

        public Task Navigate<TParameter>(Type viewModelType, TParameter param, CancellationToken cancellationToken = default)
            // As in MvvmCross, a view model that does not take this parameter type fails here.
            => Show((IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType), vm => ((IMvxViewModel<TParameter>)vm).Prepare(param));

        private async Task Show(IMvxViewModel viewModel, Action<IMvxViewModel> prepare)
        {
            viewModel.Prepare();
            prepare(viewModel);
            await viewModel.Initialize();
            lock (Shown)
                Shown.Push(viewModel);
            Presenter?.Show(viewModel);
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            lock (Shown)
            {
                if (!Shown.Contains(viewModel))
                    return Task.FromResult(false);
                var rest = new List<IMvxViewModel>(Shown);
                rest.Remove(viewModel);
                Shown.Clear();
                for (var i = rest.Count - 1; i >= 0; i--)
                    Shown.Push(rest[i]);
            }
            Presenter?.Close(viewModel);
            viewModel.ViewDestroy(true);
            return Task.FromResult(true);
        }
    }
}
