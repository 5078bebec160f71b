// Stand-in for the Plugin.Geolocator package (not served here): the device's position is the
// ZALMERO_POSITION setting ("lat,lng"), by default the first address of the address table.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using StubPackages;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public interface IGeolocator
    {
        /// <summary>In metres.</summary>
        double DesiredAccuracy { get; set; }

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new SettingGeolocator();

        private sealed class SettingGeolocator : IGeolocator
        {
            public double DesiredAccuracy { get; set; } = 100;

            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                // Timeout, token, includeHeading and DesiredAccuracy are ignored and no location
                // service is asked, unlike the plugin; the setting gives the position.
                Settings.GetDevicePosition(out double latitude, out double longitude);
                return Task.FromResult(new Position(latitude, longitude));
            }
        }
    }
}
