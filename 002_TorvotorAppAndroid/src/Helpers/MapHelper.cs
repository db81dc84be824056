/*
 * Places site markers, a current-location marker or a circular overlay on a Google map, and asks a
 * directions web service for route time, distance and path. Site coordinates come from getSiteLng,
 * which parses the site's stored GeoX/GeoY strings or, when either is empty, geocodes the
 * assembled address; FocusSite and ShowMarkers build on it and draw nothing for sites that resolve
 * to null. getMapRouteInfo uses the static request field so only one of its own directions calls
 * runs at a time, while GetRouteInfo does not touch that field. Lookup and parsing errors are
 * logged or swallowed, so callers get null or default results instead of exceptions.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Torvotor.App.Android.Model;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.Impl;
using Org.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Locations;

namespace Torvotor.App.Android.Helpers
{
    public class MapHelper
    {
        /// <summary>
        /// Set while getMapRouteInfo awaits its response and reset to null in its finally block;
        /// while non-null, later getMapRouteInfo calls return an empty result at once.
        /// </summary>
        static HttpWebRequest request;

        /// <summary>
        /// Builds a fixed, non-draggable site marker with the site icon, the description as title
        /// and the assembled address as snippet; shared by FocusSite and ShowMarkers.
        /// </summary>
        static MarkerOptions createMarker(LatLng latLng, Site site)
        {
            MarkerOptions optionsMarker = new MarkerOptions();
            optionsMarker.SetPosition(latLng);
            optionsMarker.Draggable(false);
            optionsMarker.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.map_site_loc));
            optionsMarker.SetTitle(site.Description);

            //assemble site 'complete' address, removing empty fields
            var siteAddress = StringHelper.GetCompleteAddress(site);

            optionsMarker.SetSnippet(siteAddress);            
            return optionsMarker;
        }

        public static MarkerOptions createMyLocationMarker(LatLng latLng)
        {
            MarkerOptions optionsMarker = new MarkerOptions();
            optionsMarker.SetPosition(latLng);
            optionsMarker.Draggable(false);
            optionsMarker.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.map_my_loc));
            // Centres the icon on the coordinate instead of pinning its bottom edge there, so the
            // location dot sits on the exact point.
            optionsMarker.Anchor(0.5f, 0.5f);
            return optionsMarker; 
        }

        /// <summary>
        /// Returns null when the stored coordinates do not parse, when the geocoder finds no match,
        /// or when it throws. If both stored strings are present but unparseable, no address lookup
        /// is tried.
        /// </summary>
        public static async Task<LatLng> getSiteLng(Context context, Site site)
        {
            LatLng latLng = null;
            if (!string.IsNullOrEmpty(site.GeoX) && !string.IsNullOrEmpty(site.GeoY))
            {
                ApplicationLogging.LogInfo("MapHelper :: Using target site coordinates...");
                double lat, lon;
                // Commas become dots so decimal-comma values parse under the invariant culture,
                // e.g. "41,15" gives 41.15. GeoX is used as latitude and GeoY as longitude.
                if (double.TryParse(site.GeoX.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out lat) && double.TryParse(site.GeoY.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out lon))
                    latLng = new LatLng(lat, lon);
            }
            //otherwise lookup by address
            else
            {
                ApplicationLogging.LogInfo("MapHelper :: Getting address coordinates grom Geocoder service...");
                var siteAddress = StringHelper.GetCompleteAddress(site);
                var geoCoder = new Geocoder(context);
                
                try
                {
                    // At most one match is requested; the loop takes the first and stops, and an
                    // empty result leaves latLng null.
                    var addresses = await geoCoder.GetFromLocationNameAsync(siteAddress, 1);
                    foreach (Address address in addresses)
                    {
                        latLng = new LatLng(address.Latitude, address.Longitude);
                        break;
                    }
                }
                catch (Exception e)
                {
                    ApplicationLogging.LogWarning("MapHelper :: Error getting coordinates from Geocoder: ", e);
                }
            }
            return latLng;
        }
        /// <summary>
        /// Passing newMarker false lets a caller re-centre on a site that already has a marker
        /// without adding a duplicate; the zoom level is 13.
        /// </summary>
        public static async Task<LatLng> FocusSite(Context context, GoogleMap map, Site site, bool newMarker)
        {
            LatLng latLng = await getSiteLng(context, site);
            if (latLng != null)
            {
                if (newMarker)
                {
                    MarkerOptions optionsMarker = createMarker(latLng, site);
                    map.AddMarker(optionsMarker);
                }
                CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(latLng, 13);
                map.AnimateCamera(cameraUpdate);
            }
            return latLng;
        }

        public static async Task<Dictionary<string, LatLng>> ShowMarkers(Context context, GoogleMap map, List<Site> sites)
        {
            Dictionary<string, LatLng> siteLatLng = new Dictionary<string, LatLng>();
            // Clearing first removes every previous marker and overlay, including any
            // current-location marker, so the caller must redraw those afterwards.
            map.Clear();

            // Sites are resolved one after another, so each geocoder lookup waits for the previous
            // one.
            foreach (var site in sites)
            {
                LatLng latLng = await getSiteLng(context, site);
                // Unresolved sites still get an entry with a null value; a repeated BizId
                // overwrites the earlier entry, though both markers are drawn.
                siteLatLng[site.BizId] = latLng;
                if (latLng != null)
                {                    
                    MarkerOptions optionsMarker = createMarker(latLng, site);
                    map.AddMarker(optionsMarker);
                }
            }
            return siteLatLng;
        }

        //My Location marker
        public static async Task<Marker> ShowCurrentLocationMarkers(Activity activity, GoogleMap map, global::Android.Locations.Location location)
        {
            LatLng latLng = new LatLng(location.Latitude, location.Longitude);
            MarkerOptions optionMyOptions = createMyLocationMarker(latLng);
            Marker currentMarker = map.AddMarker(optionMyOptions);
            return currentMarker;
        }

        //My Location overlay. 
        //overlay is similar to marker, except that overlay are images (circles, rectangles, etc) that can be easily anchored to specific geographic coordinates.
        public static async Task<GroundOverlay> AddMyLocationOverlayToMap(Activity activity, GoogleMap map, global::Android.Locations.Location location)
        {
            GroundOverlay overlay = null;

            LatLng latLng = new LatLng(location.Latitude, location.Longitude);
            
            // The same numbers set the bitmap size in pixels and, through Position, the overlay's
            // width and height on the ground in metres, so the circle spans 300 m around the
            // location.
            int width = 300;
            int height = 300;
            // The bitmap and descriptor are disposed once AddGroundOverlay has consumed them.
            using (Bitmap overlayBitmap = GenerateMyCustomDrawnOverlay(activity, width, height))
            {
                using (var descriptor = BitmapDescriptorFactory.FromBitmap(overlayBitmap))
                {
                    GroundOverlayOptions groundOverlayOptions = new GroundOverlayOptions()
                        .Position(latLng, width, height)
                        .InvokeImage(descriptor); 
                    overlay = map.AddGroundOverlay(groundOverlayOptions);

                }
            }            
            return overlay;
        }

        /// <summary>
        /// Draws a translucent filled disc with an opaque outline. For 300x300 the centre is
        /// (150,150), the fill radius 146 and the outline radius 148 with stroke width 3, so the
        /// ring stays inside the bitmap edge. Radii come from the height, so a non-square size is
        /// fitted to the height.
        /// </summary>
        static Bitmap GenerateMyCustomDrawnOverlay(Context context, int pintWidth, int pintHeight)
        {
            Paint paint = new Paint()
            {
                AntiAlias = true,
                Color = context.Resources.GetColor(Resource.Color.Blue),
                StrokeWidth = 3
            };
            paint.SetStyle(Paint.Style.Stroke);
            paint.Alpha = 255;

            // Alpha is assigned after Color, overriding the copied colour's alpha so the fill is
            // about 40% opaque (100 of 255).
            Paint paintFill = new Paint()
            {
                AntiAlias = true,
                Color = paint.Color,
                Alpha = 100
            };

            Bitmap backingBitmap = Bitmap.CreateBitmap(pintWidth, pintHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(backingBitmap);

            int centerX = pintWidth / 2;
            int centerY = pintHeight / 2;

            canvas.DrawCircle(centerX, centerY, centerY - 4, paintFill);

            canvas.DrawCircle(centerX, centerY, centerY - 2, paint);

            return backingBitmap;
        }

        /// <summary>
        /// The route from origin to the point as the directions service at the setting
        /// directions.url gives it: the leg's duration and the overview polyline's points. Without
        /// an answer the time stays null.
        /// </summary>
        public static async Task<RouteInfo> GetRouteInfo(LatLng origin, double latitude, double longitude)
        {
            var routeInfo = new RouteInfo { RouteSegments = new List<LatLng>() };
            // The invariant culture keeps the coordinates written with dots. Without the
            // directions.url setting the URL starts with "?", the request fails and the failure is
            // caught below.
            var url = string.Format(CultureInfo.InvariantCulture, "{0}?origin={1},{2}&destination={3},{4}&mode=driving&sensor=false",
                AppSettingsService.Instance.GetSafeSetting("directions.url", string.Empty), origin.Latitude, origin.Longitude, latitude, longitude);
            try
            {
                string response;
                using (WebResponse wr = await WebRequest.Create(url).GetResponseAsync())
                using (StreamReader streamReader = new StreamReader(wr.GetResponseStream(), Encoding.UTF8))
                {
                    response = streamReader.ReadToEnd();
                }
                // Only the first route and its first leg are read; a missing key throws and is
                // logged. Because the polyline is stored before the duration is parsed, a bad
                // duration leaves the segments filled and the time null.
                var route = new JSONObject(response).GetJSONArray("routes").GetJSONObject(0);
                var duration = route.GetJSONArray("legs").GetJSONObject(0).GetJSONObject("duration");
                routeInfo.RouteSegments = PolyUtil.Decode(route.GetJSONObject("overview_polyline").GetString("points"));
                routeInfo.RouteTimeSpan = TimeSpan.FromSeconds(int.Parse(duration.GetString("value")));
            }
            catch (Exception e)
            {
                ApplicationLogging.LogWarning("MapHelper :: Error getting the route from the directions service: ", e);
            }
            return routeInfo;
        }

        /// <summary>
        /// The origin is given as coordinates and the destination as a free-text address, which is
        /// URL-encoded before being placed in the query.
        /// </summary>
        public static async Task<MapRouteInfo> getMapRouteInfo(double lat1, double lng1, string destinationAddress)
        {
            MapRouteInfo mapInfo = new MapRouteInfo();

            //only one pending request at a time; while one is running, empty info is returned
            if (request != null)
                return mapInfo;

            string response = string.Empty;
            destinationAddress = StringHelper.UrlEncode(destinationAddress);
            string lat1Str = lat1.ToString(CultureInfo.InvariantCulture).Replace(",", ".");
            string lng1Str = lng1.ToString(CultureInfo.InvariantCulture).Replace(",", ".");
            var url = string.Format("http://maps.googleapis.com/maps/api/directions/json?origin={0},{1}&destination={2}&mode=driving&sensor=false", lat1Str, lng1Str, destinationAddress);

            request = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                WebResponse wr = await request.GetResponseAsync();
                var stream = wr.GetResponseStream();
                using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                {
                    response = streamReader.ReadToEnd();
                }
            }
            catch (IOException) { } //possibly canceled request
            catch (WebException) { } //no answer, or an error status
            finally
            {
                request = null;
            }

            try
            {
                var json = new JSONObject(response);
                var array = json.GetJSONArray("routes");
                var route = array.GetJSONObject(0);
                var legs = route.GetJSONArray("legs");
                var leg = legs.GetJSONObject(0);
                var distance = leg.GetJSONObject("distance");
                var duration = leg.GetJSONObject("duration");

                int durationSeconds = int.Parse(duration.GetString("value"));

                // A zero-second duration is reported as 60 seconds, e.g. origin and destination at
                // the same point give one minute.
                mapInfo.TravelTime = TimeSpan.FromSeconds(durationSeconds == 0 ? 60 : durationSeconds);
                // Distance keeps the service's raw "value" string unconverted.
                mapInfo.Distance = distance.GetString("value");
            }
            catch (JSONException) { }
            return mapInfo;
        }
    }
}
