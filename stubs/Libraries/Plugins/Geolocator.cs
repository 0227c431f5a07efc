// Stand-in for Xam.Plugin.Geolocator (see README): the position is Stubs.Device.DeviceState.Position,
// which the device console's `gps` sets. With no fix the result is null, as a timed-out request gives.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Stubs.Device;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> _current = new Lazy<IGeolocator>(() => new GeolocatorImplementation());
        public static IGeolocator Current => _current.Value;
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;

        /// <summary>
        /// The timeout and token are ignored and DesiredAccuracy is never read, so the answer comes
        /// at once; the plugin waits up to the timeout for a fix and honours cancellation.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null)
        {
            var fix = DeviceState.Position;
            return Task.FromResult(fix == null ? null : new Position
            {
                Latitude = fix.Latitude,
                Longitude = fix.Longitude,
                Accuracy = fix.Accuracy
            });
        }
    }
}
