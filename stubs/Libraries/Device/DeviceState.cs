// Stand-in: the state of the phone that is not here. The library stand-ins (connectivity, geolocator,
// device info, user dialogs, the cache's data folder) read it; the Android stand-in's device console sets it
// and shows what is open on the screen.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace Stubs.Device
{
    public static class DeviceState
    {
        static bool _connected = true;

        static DeviceState()
        {
            HttpClient.DefaultProxy = new Network();
        }

        /// <summary>The app's own data folder (Android's files dir); the cache keeps its files here.</summary>
        public static string DataDirectory { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "producer-access-device");

        public static bool IsConnected
        {
            get => _connected;
            set
            {
                if (_connected == value) return;
                _connected = value;
                ConnectivityChanged?.Invoke(value);
            }
        }

        public static event Action<bool> ConnectivityChanged;

        /// <summary>The GPS fix the console set with `gps`; null while there is none.</summary>
        public static DevicePosition Position { get; set; }

        /// <summary>Dialogs open on the screen, the top one last.</summary>
        public static List<DeviceDialog> Dialogs { get; } = new List<DeviceDialog>();

        /// <summary>Short messages (toasts) shown since the console last printed the screen.</summary>
        public static List<string> Messages { get; } = new List<string>();
    }

    /// <summary>
    /// The phone's network: while it is offline, every request is sent to a closed local port and fails
    /// as it would with no connection.
    /// </summary>
    class Network : IWebProxy
    {
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri destination) => new Uri("http://127.0.0.1:9");
        public bool IsBypassed(Uri host) => DeviceState.IsConnected;
    }

    public class DevicePosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
    }

    /// <summary>
    /// A dialog on the screen. `yes` answers Positive, `no` Negative, `choose n` picks Options[n];
    /// answering closes it.
    /// </summary>
    public class DeviceDialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public List<string> Options { get; set; } = new List<string>();
        public string Positive { get; set; }
        public string Negative { get; set; }
        /// <summary>Called with -1 for Positive, -2 for Negative, or the option's index.</summary>
        public Action<int> Answered { get; set; }

        public void Answer(int which)
        {
            DeviceState.Dialogs.Remove(this);
            Answered?.Invoke(which);
        }
    }
}
