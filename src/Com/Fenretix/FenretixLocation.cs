using System;
using System.Collections.Generic;

namespace Com.Fenretix
{
    public class LatLng
    {
        public double latitude;
        public double longitude;

        public LatLng() { }

        public LatLng(double latitude, double longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }
    }

    public class FenretixLocation
    {
        public string address_full = "";
        public double latitude;
        public double longitude;
        public double radius_meters;

        /// <summary>
        /// The address as an identity key: trimmed, with one underscore for each run of spaces.
        /// </summary>
        public string GetSafeAddress()
        {
            return string.Join("_", (address_full ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    /// <summary>
    /// Areas on the earth's surface, from points given in degrees.
    /// </summary>
    public static class GeodeticCalculator
    {
        const double EarthRadiusMeters = 6378137.0;
        const double SquareFeetPerSquareMeter = 10.76391041670972;

        /// <summary>
        /// The area in square metres enclosed by the polygon (its points in order around it) on a
        /// spherical earth; fewer than three points enclose nothing.
        /// </summary>
        public static double ComputeConvexArea(List<LatLng> polygon)
        {
            if (polygon == null || polygon.Count < 3)
            {
                return 0;
            }
            double sum = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                LatLng p1 = polygon[i];
                LatLng p2 = polygon[(i + 1) % polygon.Count];
                sum += ToRadians(p2.longitude - p1.longitude) *
                    (2 + Math.Sin(ToRadians(p1.latitude)) + Math.Sin(ToRadians(p2.latitude)));
            }
            return Math.Abs(sum * EarthRadiusMeters * EarthRadiusMeters / 2.0);
        }

        public static double SquareMetersToSquareFeet(double squareMeters)
        {
            return squareMeters * SquareFeetPerSquareMeter;
        }

        static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
