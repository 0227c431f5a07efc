// Replacement for MvvmCross 5's navigation service, view dispatcher/presenter contracts and
// main-thread dispatcher contract (stand-in, see README).
// Navigate: build the view model through the container, Prepare(parameter), start Initialize(),
// hand an MvxViewModelInstanceRequest to the IMvxViewDispatcher, then await Initialize().
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Logging;

namespace MvvmCross.Core.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxView<TViewModel> : IMvxView where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }

    /// <summary>Takes requests from the core to the platform's presenter, on the main thread.</summary>
    public interface IMvxViewDispatcher : MvvmCross.Platform.Core.IMvxMainThreadDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);
        bool ChangePresentation(MvxPresentationHint hint);
    }

    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void ChangePresentation(MvxPresentationHint hint);
        bool Close(IMvxViewModel toClose);
    }
}

namespace MvvmCross.Core.Navigation
{
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>;
        Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null);
        Task Navigate(string path, IMvxBundle presentationBundle = null);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        static IMvxViewDispatcher ViewDispatcher => Mvx.Resolve<IMvxViewDispatcher>();

        public Task Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle);

        public Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            viewModel.Prepare();
            return Show(viewModel);
        }

        public Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Mvx.IocConstruct(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);
            return Show(viewModel);
        }

        /// <summary>Routes come from registered url patterns; this app registers none, so nothing is shown.</summary>
        public Task Navigate(string path, IMvxBundle presentationBundle = null)
        {
            MvxTraceLogProvider.Mvx.Warn("No navigation route registered for {0}", path);
            return Task.CompletedTask;
        }

        async Task Show(IMvxViewModel viewModel)
        {
            viewModel.InitializeTask = MvxViewModel.StartInitialize(viewModel);
            ViewDispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel));
            try
            {
                await viewModel.InitializeTask;
            }
            catch (Exception e)
            {
                MvxTraceLogProvider.Mvx.ErrorException("Initialize of {0} failed", e, viewModel.GetType().Name);
            }
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Task.FromResult(ViewDispatcher.ChangePresentation(hint));

        public Task<bool> Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));
    }
}

namespace MvvmCross.Platform.Core
{
    /// <summary>Runs actions on the UI thread; the platform registers one.</summary>
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maybeAsync = true);
    }

    /// <summary>Base of objects that raise their events on the main thread.</summary>
    public abstract class MvxMainThreadDispatchingObject
    {
        protected void InvokeOnMainThread(Action action, bool maybeAsync = true) => MainThread.Run(action, maybeAsync);
    }

    /// <summary>Through the registered IMvxMainThreadDispatcher if there is one, inline otherwise.</summary>
    internal static class MainThread
    {
        public static void Run(Action action, bool maybeAsync = true)
        {
            if (Mvx.TryResolve(out IMvxMainThreadDispatcher dispatcher))
                dispatcher.RequestMainThreadAction(action, maybeAsync);
            else if (Mvx.TryResolve(out MvvmCross.Core.Views.IMvxViewDispatcher viewDispatcher))
                viewDispatcher.RequestMainThreadAction(action, maybeAsync);
            else
                action();
        }
    }
}
