// Stand-in for Acr.UserDialogs (see README): each dialog is put on the device's screen as a
// Stubs.Device.DeviceDialog and ends when the device console answers it; a toast is a device message.
using System;
using System.Threading;
using System.Threading.Tasks;
using Stubs.Device;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        /// <summary>Called with true when the positive button is pressed, false otherwise.</summary>
        public Action<bool> OnAction { get; set; }
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
    }

    public class UserDialogsImpl : IUserDialogs
    {
        public IDisposable Confirm(ConfirmConfig config)
        {
            return Show(new DeviceDialog
            {
                Title = config.Title,
                Message = config.Message,
                Positive = config.OkText,
                Negative = config.CancelText,
                Answered = which => config.OnAction?.Invoke(which == -1)
            });
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>();
            var dialog = Confirm(new ConfirmConfig
            {
                Title = title,
                Message = message,
                OkText = okText ?? "Ok",
                CancelText = cancelText ?? "Cancel",
                OnAction = ok => done.TrySetResult(ok)
            });
            cancelToken?.Register(() => { dialog.Dispose(); done.TrySetCanceled(); });
            return done.Task;
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>();
            var dialog = Show(new DeviceDialog
            {
                Title = title,
                Message = message,
                Positive = okText ?? "Ok",
                Answered = _ => done.TrySetResult(true)
            });
            cancelToken?.Register(() => { dialog.Dispose(); done.TrySetCanceled(); });
            return done.Task;
        }

        /// <summary>
        /// In this stub the toast only goes into DeviceState.Messages, dismissTimer is ignored and
        /// disposing the returned handle does nothing; in Acr.UserDialogs the toast disappears
        /// after the timer or when the handle is disposed.
        /// </summary>
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            lock (DeviceState.Messages) DeviceState.Messages.Add(title);
            return new Closer(() => { });
        }

        static IDisposable Show(DeviceDialog dialog)
        {
            lock (DeviceState.Dialogs) DeviceState.Dialogs.Add(dialog);
            return new Closer(() => { lock (DeviceState.Dialogs) DeviceState.Dialogs.Remove(dialog); });
        }

        class Closer : IDisposable
        {
            readonly Action _close;
            public Closer(Action close) => _close = close;
            public void Dispose() => _close();
        }
    }
}
