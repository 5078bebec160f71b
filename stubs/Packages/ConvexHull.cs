// Replacement for the ConvexHull package (not served here): the convex hull of a set of points by
// the monotone chain method.
using System.Collections.Generic;
using System.Linq;

namespace ConvexHull
{
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public static class ConvexHullAlgorithm
    {
        /// <summary>
        /// The corners of the hull in order around it (counter-clockwise in X, Y), each once.
        /// Points on an edge are left out, so collinear points give only the two ends.
        /// </summary>
        public static List<Point> MakeConvexHull(List<Point> points)
        {
            List<Point> sorted = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            if (sorted.Count < 3)
            {
                return sorted;
            }
            var hull = new List<Point>();
            // The lower chain left to right, then the upper chain right to left.
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (Point p in sorted)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);  // the chain's last point starts the other chain
                sorted.Reverse();
            }
            return hull;
        }

        private static double Cross(Point o, Point a, Point b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }
    }
}
