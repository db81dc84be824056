using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// A site marker's info window: the site's name over its address, in the default frame.
    /// </summary>
    public class CustomMarkerWindowAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {
        private readonly Context context;

        public CustomMarkerWindowAdapter(Context context)
        {
            this.context = context;
        }

        public View GetInfoContents(Marker marker)
        {
            return new TextView(context) { Text = marker.Title + "\n" + marker.Snippet };
        }

        public View GetInfoWindow(Marker marker)
        {
            return null;
        }
    }
}
