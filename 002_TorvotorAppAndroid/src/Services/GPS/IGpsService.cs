/*
 * Declares a callback type that receives one Android Location object.
 */
using Android.Locations;

namespace Torvotor.App.Android.Services.GPS
{
    public delegate void OnLocationChanged(Location location);
}
