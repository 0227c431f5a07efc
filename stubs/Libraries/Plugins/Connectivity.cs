// Stand-in for Xam.Plugin.Connectivity (see README): reports Stubs.Device.DeviceState.IsConnected,
// which the device console's `offline` and `online` set.
using System;
using Plugin.Connectivity.Abstractions;
using Stubs.Device;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    /// <summary>
    /// Only IsConnected and ConnectivityChanged are declared here; the plugin's IConnectivity also
    /// offers connection types, bandwidths and reachability checks.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> _current = new Lazy<IConnectivity>(() => new ConnectivityImplementation());
        public static IConnectivity Current => _current.Value;
    }

    public class ConnectivityImplementation : IConnectivity
    {
        public ConnectivityImplementation()
        {
            DeviceState.ConnectivityChanged += connected =>
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }

        public bool IsConnected => DeviceState.IsConnected;
        public event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}
