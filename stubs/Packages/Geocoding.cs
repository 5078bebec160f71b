// The address table shipped in addresses.txt (embedded), read once; it serves the geocoding
// stand-ins (GoogleApi's Geocode, PlaceServices' suggestions, Xamarin.Forms.GoogleMaps' Geocoder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace StubPackages
{
    internal sealed class AddressRow
    {
        public string Formatted;
        public double Latitude;
        public double Longitude;
        public string Number;
        public string Street;
        public string StreetShort;
        public string City;
        public string State;
        public string Zip;
        public string Country;

        /// <summary>The suggestion text, e.g. "1201 Maple Street, Springfield, IL, USA".</summary>
        public string Description => Number + " " + Street + ", " + City + ", " + State + ", " + Country;

        public string[] Words;
    }

    internal static class AddressTable
    {
        private static readonly char[] Separators = { ' ', ',', '\t', '\r', '\n' };
        private static readonly Lazy<List<AddressRow>> _rows = new Lazy<List<AddressRow>>(Load);

        public static List<AddressRow> Rows => _rows.Value;

        private static List<AddressRow> Load()
        {
            var assembly = typeof(AddressTable).Assembly;
            string name = assembly.GetManifestResourceNames().First(n => n.EndsWith("addresses.txt", StringComparison.Ordinal));
            var rows = new List<AddressRow>();
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim() == "" || line.StartsWith("#", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    string[] f = line.Split('|');
                    var row = new AddressRow
                    {
                        Formatted = f[0],
                        Latitude = double.Parse(f[1], CultureInfo.InvariantCulture),
                        Longitude = double.Parse(f[2], CultureInfo.InvariantCulture),
                        Number = f[3],
                        Street = f[4],
                        StreetShort = f[5],
                        City = f[6],
                        State = f[7],
                        Zip = f[8],
                        Country = f[9]
                    };
                    row.Words = Split(row.Formatted + " " + row.Description);
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static string[] Split(string text)
        {
            return (text ?? "").ToLowerInvariant().Split(Separators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Rows in which every typed word begins a word of the address (case-insensitive); none for empty text.</summary>
        public static List<AddressRow> Match(string text)
        {
            string[] typed = Split(text);
            if (typed.Length == 0)
            {
                return new List<AddressRow>();
            }
            return Rows.Where(r => typed.All(t => r.Words.Any(w => w.StartsWith(t, StringComparison.Ordinal)))).ToList();
        }

        /// <summary>The row nearest to the given point.</summary>
        public static AddressRow Nearest(double latitude, double longitude)
        {
            double scale = Math.Cos(latitude * Math.PI / 180);
            return Rows.OrderBy(r =>
            {
                double dy = r.Latitude - latitude;
                double dx = (r.Longitude - longitude) * scale;
                return dx * dx + dy * dy;
            }).First();
        }
    }
}
