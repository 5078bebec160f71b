// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): the map draws nothing; it
// keeps its type, region, pins and shapes, and raises its events when the phone stand-in reports
// a tap (SendMapClicked, SendPinClicked). Geocoder answers from the address table.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using StubPackages;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }
    }

    public class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        /// <summary>
        /// Only the centre and radius are kept, whereas the package's MapSpan also works out
        /// latitude and longitude spans in degrees from them.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }

    public class BitmapDescriptor
    {
        internal BitmapDescriptor(Color color)
        {
            Color = color;
        }

        /// <summary>The marker's colour.</summary>
        public Color Color { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor DefaultMarker(Color color)
        {
            return new BitmapDescriptor(color);
        }
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public PinType Type { get; set; }
        public bool IsDraggable { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    public class Polyline
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public IList<Position> Positions { get; } = new List<Position>();
    }

    public class Polygon
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public Color FillColor { get; set; }
        public IList<Position> Positions { get; } = new List<Position>();
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    public class MapLongClickedEventArgs : EventArgs
    {
        public MapLongClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    public class InfoWindowClickedEventArgs : EventArgs
    {
        public InfoWindowClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }
        public bool Handled { get; set; }
    }

    public class PinDragEventArgs : EventArgs
    {
        public PinDragEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }
    }

    /// <summary>
    /// No native map is drawn. MapLongClicked, InfoWindowClicked and PinDragEnd are never raised
    /// here, and the flags below are only stored.
    /// </summary>
    public class Map : View
    {
        public MapType MapType { get; set; }
        public bool IsShowingUser { get; set; }
        public bool HasZoomEnabled { get; set; } = true;
        public bool HasScrollEnabled { get; set; } = true;
        public bool IsTrafficEnabled { get; set; }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();
        public IList<Polygon> Polygons { get; } = new ObservableCollection<Polygon>();

        /// <summary>The region last moved to; null before the first MoveToRegion.</summary>
        public MapSpan VisibleRegion { get; private set; }

        public event EventHandler<MapClickedEventArgs> MapClicked;
        public event EventHandler<MapLongClickedEventArgs> MapLongClicked;
        public event EventHandler<InfoWindowClickedEventArgs> InfoWindowClicked;
        public event EventHandler<PinClickedEventArgs> PinClicked;
        public event EventHandler<PinDragEventArgs> PinDragEnd;

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            // animate is ignored and VisibleRegion changes at once, whereas the package moves the
            // native camera first.
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }

        /// <summary>For the phone stand-in: the user tapped the map at the given point.</summary>
        public void SendMapClicked(Position point)
        {
            MapClicked?.Invoke(this, new MapClickedEventArgs(point));
        }

        /// <summary>For the phone stand-in: the user tapped a pin. Returns whether a handler marked it handled.</summary>
        public bool SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class Geocoder
    {
        /// <summary>The positions of the table's addresses that match the words of the given address.</summary>
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            // The platform geocoder is not asked, unlike in the package; the positions come from
            // table rows matching the typed words.
            IEnumerable<Position> positions = AddressTable.Match(address).Select(r => new Position(r.Latitude, r.Longitude)).ToList();
            return Task.FromResult(positions);
        }
    }
}
