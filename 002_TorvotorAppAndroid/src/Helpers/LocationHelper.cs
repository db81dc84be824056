using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Maps.Model;
using Android.Locations;
using Torvotor.Common.Logging;

namespace Torvotor.App.Android.Helpers
{
    public static class LocationHelper
    {
        /// <summary>
        /// Within the coordinate ranges and not the 0,0 of an unset position.
        /// </summary>
        public static bool IsValid(double latitude, double longitude)
        {
            return Math.Abs(latitude) <= 90 && Math.Abs(longitude) <= 180 && (latitude != 0 || longitude != 0);
        }

        /// <summary>
        /// The first place the geocoder finds for the address; null when it finds none or fails.
        /// </summary>
        public static async Task<LatLng> GeocodeLocationFaster(string address)
        {
            if (string.IsNullOrEmpty(address))
                return null;
            try
            {
                var addresses = await new Geocoder(global::Android.App.Application.Context).GetFromLocationNameAsync(address, 1);
                var found = addresses.FirstOrDefault();
                return found == null ? null : new LatLng(found.Latitude, found.Longitude);
            }
            catch (Exception e)
            {
                ApplicationLogging.LogWarning("LocationHelper :: Error geocoding " + address, e);
                return null;
            }
        }
    }
}
