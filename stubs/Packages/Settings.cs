// The stand-ins' settings, read from environment variables:
// ZALMERO_STORAGE = the phone's storage folder, ZALMERO_POSITION = the device's position "lat,lng".
using System;
using System.Globalization;
using System.IO;

namespace StubPackages
{
    internal static class Settings
    {
        /// <summary>The phone's storage folder, created if missing.</summary>
        public static string StorageFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("ZALMERO_STORAGE");
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "zalmero-phone");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>The device's position; the first address of the table when unset or unreadable.</summary>
        public static void GetDevicePosition(out double latitude, out double longitude)
        {
            string[] parts = (Environment.GetEnvironmentVariable("ZALMERO_POSITION") ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
            {
                return;
            }
            AddressRow first = AddressTable.Rows[0];
            latitude = first.Latitude;
            longitude = first.Longitude;
        }
    }
}
