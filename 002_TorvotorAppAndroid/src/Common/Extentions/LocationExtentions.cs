using Android.Gms.Maps.Model;
using Android.Locations;

namespace Torvotor.Common.Extentions
{
    public static class LocationExtentions
    {
        /// <summary>
        /// The fix's position, as TorvotorApp.Location keeps it.
        /// </summary>
        public static LatLng ToCoordinade(this Location location)
        {
            return new LatLng(location.Latitude, location.Longitude);
        }
    }
}
