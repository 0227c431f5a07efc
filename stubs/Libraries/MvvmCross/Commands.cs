// Replacement for MvvmCross 5's commands: MvxCommand, MvxAsyncCommand(<T>), IMvxCommand, IMvxAsyncCommand
// (stand-in, see README). CanExecuteChanged is raised on the main thread.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Logging;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => MainThread.Run(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();
        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) _execute();
        }

        public void Execute() => Execute(null);
    }

    /// <summary>
    /// Unless concurrent runs are allowed, CanExecute is false while a run is going.
    /// Execute() starts a run and logs its failure; ExecuteAsync() lets the caller await it.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase, IMvxAsyncCommand
    {
        readonly bool _allowConcurrentExecutions;
        int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        protected abstract bool CanExecuteImpl(object parameter);
        protected abstract Task ExecuteImpl(object parameter);

        public bool CanExecute(object parameter)
            => (_allowConcurrentExecutions || Volatile.Read(ref _running) == 0) && CanExecuteImpl(parameter);

        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            ExecuteAsync(parameter).ContinueWith(t => MvxTraceLogProvider.Mvx.ErrorException("Command failed", t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        public void Execute() => Execute(null);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter)) return;
            if (Interlocked.Increment(ref _running) == 1 && !_allowConcurrentExecutions) RaiseCanExecuteChanged();
            try
            {
                await ExecuteImpl(parameter);
            }
            finally
            {
                if (Interlocked.Decrement(ref _running) == 0 && !_allowConcurrentExecutions) RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// Unlike MvvmCross's async commands, these have no Cancel method, no IsRunning property and no
    /// constructor taking a CancellationToken-aware delegate, so a running command cannot be
    /// cancelled through the command.
    /// </summary>
    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        readonly Func<Task> _execute;
        readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute();
        protected override Task ExecuteImpl(object parameter) => _execute() ?? Task.CompletedTask;
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        readonly Func<T, Task> _execute;
        readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        static T Cast(object parameter) => parameter == null ? default : (T)parameter;

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute(Cast(parameter));
        protected override Task ExecuteImpl(object parameter) => _execute(Cast(parameter)) ?? Task.CompletedTask;
    }
}
