/*
 * Holds a route's travel time and distance text, defaulting to zero time and an empty string.
 */
using System;

namespace Torvotor.App.Android.Model
{
    public class MapRouteInfo
    {
        public MapRouteInfo()
        {
            TravelTime = TimeSpan.Zero;
            Distance = string.Empty;
        }

        public TimeSpan TravelTime { get; set; }

        public string Distance { get; set; }
    }
}
