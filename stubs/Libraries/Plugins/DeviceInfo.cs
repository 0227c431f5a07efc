// Stand-in for Xam.Plugin.DeviceInfo (see README): the app runs as an Android app on the stand-in host;
// the app version is the running app's assembly version, the OS version this machine's.
using System;
using System.Reflection;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS
    }

    public interface IDeviceInfo
    {
        string AppVersion { get; }
        string Version { get; }
        Platform Platform { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        static readonly Lazy<IDeviceInfo> _current = new Lazy<IDeviceInfo>(() => new DeviceInfoImplementation());
        public static IDeviceInfo Current => _current.Value;
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        public string AppVersion => (Assembly.GetEntryAssembly() ?? typeof(DeviceInfoImplementation).Assembly).GetName().Version?.ToString();
        public string Version => Environment.OSVersion.Version.ToString();
        public Platform Platform => Platform.Android;
    }
}
