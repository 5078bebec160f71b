// Stand-in for the PlaceServices address-suggestion service (its server can't be had here):
// suggestions come from the address table in addresses.txt.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StubPackages;

namespace PlaceServices
{
    public class PredicPlaces
    {
        public string description { get; set; }
    }

    public class TextPlaceWebService
    {
        /// <summary>"" when the last call had no error.</summary>
        public string LastErrorMessage { get; private set; } = "";

        /// <summary>The addresses whose text holds every typed word.</summary>
        public Task<List<PredicPlaces>> GetLocationAsync(string input)
        {
            LastErrorMessage = "";
            List<PredicPlaces> places = AddressTable.Match(input).Select(r => new PredicPlaces { description = r.Description }).ToList();
            return Task.FromResult(places);
        }
    }
}
