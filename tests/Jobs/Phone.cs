using System;
using System.IO;
using Stubs.Android;
using Stubs.Server;

namespace ProducerAccessApp.Tests.Jobs
{
    /// <summary>
    /// A test's phone: the server from stubs/ on a free port, the app pointed at it, and a device with
    /// an empty data folder. Commands go through the device console, as a person's do.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public RunningServer Server { get; } = StubServer.Start(0);
        public DeviceConsole Device { get; }
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "pa-phone-" + Guid.NewGuid().ToString("N"));

        public Phone()
        {
            Environment.SetEnvironmentVariable("PRODUCER_ACCESS_API", Server.ApiBase);
            Environment.SetEnvironmentVariable("PRODUCER_ACCESS_AUTHORITY", Server.Authority);
            Directory.CreateDirectory(_dataFolder);
            Device = new DeviceConsole(typeof(ProducerAccessApp.Droid.Setup).Assembly, _dataFolder);
        }

        /// <summary>From the launcher icon through the login screen to the home screen.</summary>
        public string SignIn()
        {
            Device.Launch();
            return Device.Tap("login_button");
        }

        public void Dispose()
        {
            Device.Quit();
            Server.Dispose();
            try { Directory.Delete(_dataFolder, true); } catch (IOException) { }
        }
    }
}
