// Stand-in for the GoogleApi package's geocoding (its server can't be had here): requests are
// answered from the address table in addresses.txt. The key is taken but not used.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GoogleApi.Entities.Common;
using GoogleApi.Entities.Maps.Geocode.Request;
using GoogleApi.Entities.Maps.Geocode.Response;
using StubPackages;

namespace GoogleApi
{
    public static class GoogleMaps
    {
        public static GeocodeEngine Geocode { get; } = new GeocodeEngine();

        public sealed class GeocodeEngine
        {
            /// <summary>
            /// A forward look-up (Address set) gives the rows matching the typed words; a reverse
            /// look-up (Location set) gives the nearest row.
            /// </summary>
            public Task<GeocodingResponse> QueryAsync(GeocodingRequest request)
            {
                List<AddressRow> rows;
                // The answer comes from the address table with no web request. Key is ignored and
                // no status is set, whereas the package calls the Geocoding web service and
                // reports its status.
                if (!string.IsNullOrWhiteSpace(request.Address))
                {
                    rows = AddressTable.Match(request.Address);
                }
                else if (request.Location != null)
                {
                    rows = new List<AddressRow> { AddressTable.Nearest(request.Location.Latitude, request.Location.Longitude) };
                }
                else
                {
                    rows = new List<AddressRow>();
                }
                return Task.FromResult(new GeocodingResponse { Results = rows.Select(ToResult).ToList() });
            }

            private static Result ToResult(AddressRow row)
            {
                return new Result
                {
                    FormattedAddress = row.Formatted,
                    AddressComponents = new List<AddressComponent>
                    {
                        new AddressComponent(row.Number, row.Number),
                        new AddressComponent(row.StreetShort, row.Street),
                        new AddressComponent(row.City, row.City),
                        new AddressComponent(row.State, row.State),
                        new AddressComponent(row.Zip, row.Zip),
                        new AddressComponent(row.Country, row.Country)
                    },
                    Geometry = new Geometry { Location = new Location(row.Latitude, row.Longitude) }
                };
            }
        }
    }
}

namespace GoogleApi.Entities.Common
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class AddressComponent
    {
        public AddressComponent(string shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public string ShortName { get; }
        public string LongName { get; }
    }

    public class Geometry
    {
        public Location Location { get; set; }
    }
}

namespace GoogleApi.Entities.Maps.Geocode.Request
{
    public class GeocodingRequest
    {
        public string Address { get; set; }
        public Location Location { get; set; }
        public string Key { get; set; }
    }
}

namespace GoogleApi.Entities.Maps.Geocode.Response
{
    public class GeocodingResponse
    {
        public List<Result> Results { get; set; }
    }

    public class Result
    {
        public string FormattedAddress { get; set; }
        public IEnumerable<AddressComponent> AddressComponents { get; set; }
        public Geometry Geometry { get; set; }
    }
}
