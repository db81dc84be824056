using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Torvotor.App.Android.Helpers
{
    public static class PolyUtil
    {
        private const double EarthRadius = 6371009;
        private const double DefaultTolerance = 0.1;

        /// <summary>
        /// Whether the point lies within the tolerance (metres) of one of the path's segments.
        /// </summary>
        public static bool IsLocationOnPath(LatLng point, IList<LatLng> path, double tolerance = DefaultTolerance)
        {
            for (int i = 0; i < path.Count; i++)
            {
                if (distanceToSegment(point, path[i], path[Math.Min(i + 1, path.Count - 1)]) <= tolerance)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The points of an encoded polyline (a directions route's overview_polyline).
        /// </summary>
        public static List<LatLng> Decode(string encodedPath)
        {
            var path = new List<LatLng>();
            int index = 0;
            long lat = 0, lng = 0;
            while (index < encodedPath.Length)
            {
                lat += next(encodedPath, ref index);
                lng += next(encodedPath, ref index);
                path.Add(new LatLng(lat * 1e-5, lng * 1e-5));
            }
            return path;
        }

        /// <summary>
        /// The next coordinate change of the polyline, in 1e-5 degrees.
        /// </summary>
        private static long next(string encodedPath, ref int index)
        {
            long result = 0;
            int shift = 0, b;
            do
            {
                b = encodedPath[index++] - 63;
                result |= (long)(b & 0x1f) << shift;
                shift += 5;
            } while (b >= 0x20);
            return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
        }

        /// <summary>
        /// Metres from p to the segment a-b, on the plane that touches the earth at p (exact enough
        /// for the lengths of a route).
        /// </summary>
        private static double distanceToSegment(LatLng p, LatLng a, LatLng b)
        {
            double k = Math.PI / 180 * EarthRadius, c = Math.Cos(p.Latitude * Math.PI / 180);
            double ax = (a.Longitude - p.Longitude) * k * c, ay = (a.Latitude - p.Latitude) * k;
            double dx = (b.Longitude - a.Longitude) * k * c, dy = (b.Latitude - a.Latitude) * k;
            double length = dx * dx + dy * dy;
            double t = length == 0 ? 0 : Math.Max(0, Math.Min(1, -(ax * dx + ay * dy) / length));
            double x = ax + t * dx, y = ay + t * dy;
            return Math.Sqrt(x * x + y * y);
        }
    }
}
