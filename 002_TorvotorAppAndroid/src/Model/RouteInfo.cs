using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Torvotor.App.Android.Model
{
    /// <summary>
    /// A route of MapHelper.GetRouteInfo: its travel time (null when unknown) and the points it
    /// passes, in order.
    /// </summary>
    public class RouteInfo
    {
        public TimeSpan? RouteTimeSpan { get; set; }

        public List<LatLng> RouteSegments { get; set; }
    }
}
