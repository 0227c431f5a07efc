// Replacement for MvvmCross 5's view model layer: MvxNotifyPropertyChanged, MvxViewModel(<TParam>),
// bundles, presentation hints, view model requests and loader, MvxObservableCollection, MvxApplication
// and app start (stand-in, see README).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Logging;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>PropertyChanged is raised on the main thread (through IMvxMainThreadDispatcher when registered).</summary>
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
            => InvokeOnMainThread(() => PropertyChanged?.Invoke(this, changedArgs));
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
        }

        public IDictionary<string, string> Data { get; }
    }

    public interface IMvxViewModel
    {
        void Prepare();
        Task Initialize();
        /// <summary>The running or finished Initialize(); null until someone started it.</summary>
        Task InitializeTask { get; set; }
        void SaveState(IMvxBundle state);
        void ReloadState(IMvxBundle state);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public Task InitializeTask { get; set; }

        public virtual void Prepare() { }

        public virtual Task Initialize() => Task.CompletedTask;

        public void SaveState(IMvxBundle state) => SaveStateToBundle(state);

        public void ReloadState(IMvxBundle state) => ReloadFromBundle(state);

        protected virtual void SaveStateToBundle(IMvxBundle bundle) { }

        protected virtual void ReloadFromBundle(IMvxBundle state) { }

        /// <summary>Sends the hint to the view dispatcher; false when none is registered.</summary>
        protected bool ChangePresentation(MvxPresentationHint hint)
            => Mvx.TryResolve(out IMvxViewDispatcher dispatcher) && dispatcher.ChangePresentation(hint);

        protected bool Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));

        /// <summary>Calls Initialize(), turning a synchronous throw into a faulted task.</summary>
        internal static Task StartInitialize(IMvxViewModel viewModel)
        {
            try { return viewModel.Initialize() ?? Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose) { ViewModelToClose = viewModelToClose; }

        public IMvxViewModel ViewModelToClose { get; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType) { ViewModelType = viewModelType; }

        public Type ViewModelType { get; set; }
    }

    /// <summary>A request for a view model that already exists (what navigation sends).</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    /// <summary>
    /// An instance request gives its instance. A type request builds the view model through the
    /// container, calls Prepare(), reloads the saved state if any, and starts Initialize().
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;

            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            viewModel.Prepare();
            if (savedState != null) viewModel.ReloadState(savedState);
            viewModel.InitializeTask = MvxViewModel.StartInitialize(viewModel);
            return viewModel;
        }
    }

    /// <summary>Change events are raised on the main thread; AddRange raises one Reset.</summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection() { }

        public MvxObservableCollection(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (var item in items) Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            => MainThread.Run(() => base.OnCollectionChanged(e));

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
            => MainThread.Run(() => base.OnPropertyChanged(e));
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        /// <summary>Registers the app's services and its start.</summary>
        public virtual void Initialize() { }

        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.RegisterSingleton(appStart);

        /// <summary>
        /// In this stub RegisterAppStart&lt;TViewModel&gt; registers the same navigation-service
        /// start as RegisterNavigationServiceAppStart. In MvvmCross 5, by contrast, it registers an
        /// app start that shows the view model through the older ShowViewModel path.
        /// </summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => RegisterAppStart(new MvxNavigationServiceAppStart<TViewModel>());

        protected void RegisterNavigationServiceAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => RegisterAppStart(new MvxNavigationServiceAppStart<TViewModel>());
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    /// <summary>Starts by navigating to TViewModel; a failure before the view is shown is thrown here.</summary>
    public class MvxNavigationServiceAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            var navigation = Mvx.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
            if (navigation.IsFaulted) navigation.GetAwaiter().GetResult();
            navigation.ContinueWith(t => MvxTraceLogProvider.Mvx.ErrorException("App start failed", t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
