// Stand-in for Google Play services Maps: a map that keeps its markers, ground overlays and camera, and
// lists them as the lines of its view, so the screen shows what the map would.
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
	/// <summary>
	/// Imitates the Maps API by keeping markers, ground overlays and the camera in fields. After
	/// each change, Show rebuilds the MapView's children as text lines. A marker with a title shows
	/// the info window view from the adapter instead, when the adapter gives one.
	/// </summary>
	public sealed class GoogleMap : Java.Lang.Object
	{
		readonly MapView view;
		readonly List<Marker> markers = new List<Marker>();
		readonly List<GroundOverlay> overlays = new List<GroundOverlay>();
		IInfoWindowAdapter infoWindowAdapter;
		LatLng target = new LatLng(0, 0);
		float zoom = 2;

		internal GoogleMap(MapView view) { this.view = view; Show(); }

		public Marker AddMarker(MarkerOptions options) { var m = new Marker(options); markers.Add(m); Show(); return m; }
		public GroundOverlay AddGroundOverlay(GroundOverlayOptions options) { var o = new GroundOverlay(options); overlays.Add(o); Show(); return o; }
		/// <summary>
		/// The camera jumps to the new target and zoom at once, with no animation, unlike the real
		/// map.
		/// </summary>
		public void AnimateCamera(CameraUpdate update) { target = update.Target; zoom = update.Zoom; Show(); }
		public void Clear() { markers.Clear(); overlays.Clear(); Show(); }
		public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) { infoWindowAdapter = adapter; Show(); }

		// The camera, then each overlay and marker; a titled marker shows its info window.
		void Show()
		{
			view.RemoveAllViews();
			view.AddView(new TextView(view.Context) { Text = $"camera {target} zoom {zoom.ToString(CultureInfo.InvariantCulture)}" });
			foreach (var o in overlays) view.AddView(new TextView(view.Context) { Text = $"overlay {o.Position} {o.Width}x{o.Height} m" });
			foreach (var m in markers)
			{
				var window = m.Title == null ? null : infoWindowAdapter?.GetInfoWindow(m) ?? infoWindowAdapter?.GetInfoContents(m);
				(window?.Parent as ViewGroup)?.RemoveView(window);
				view.AddView(window ?? new TextView(view.Context) { Text = $"marker {m.Position} {m.Title} {m.Snippet}".TrimEnd() });
			}
		}

		public interface IInfoWindowAdapter : IJavaObject
		{
			View GetInfoContents(Marker marker);
			View GetInfoWindow(Marker marker);
		}
	}

	// A map in a layout: its map is made in OnCreate, as the fragment or activity holding it calls.
	[Register("com/google/android/gms/maps/MapView")]
	public class MapView : LinearLayout
	{
		public MapView(Context context) : base(context) { }
		public MapView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
		public GoogleMap Map { get; private set; }
		public void OnCreate(Bundle savedInstanceState) => Map ??= new GoogleMap(this);
		public void OnResume() { }
		public void OnPause() { }
	}

	[Register("com/google/android/gms/maps/MapFragment")]
	public class MapFragment : Android.App.Fragment
	{
		MapView view;
		public GoogleMap Map => view?.Map;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = new MapView(Activity);
			view.OnCreate(savedInstanceState);
			return view;
		}
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal CameraUpdate(LatLng target, float zoom) { Target = target; Zoom = zoom; }
		internal LatLng Target { get; }
		internal float Zoom { get; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom);
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed class LatLng : Java.Lang.Object
	{
		public readonly double Latitude, Longitude;
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.######}, {1:0.######})", Latitude, Longitude);
	}

	public sealed class BitmapDescriptor : Java.Lang.Object { }

	public static class BitmapDescriptorFactory
	{
		/// <summary>
		/// Both factories ignore their argument and return an empty descriptor, so no image is
		/// kept, unlike the real factory.
		/// </summary>
		public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor();
		public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor();
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng position;
		internal string title, snippet;
		public MarkerOptions SetPosition(LatLng latlng) { position = latlng; return this; }
		public MarkerOptions SetTitle(string title) { this.title = title; return this; }
		public MarkerOptions SetSnippet(string snippet) { this.snippet = snippet; return this; }
		/// <summary>
		/// Draggable, InvokeIcon and Anchor ignore their arguments, so a marker here is never
		/// draggable and keeps no icon or anchor, unlike the real options.
		/// </summary>
		public MarkerOptions Draggable(bool draggable) => this;
		public MarkerOptions InvokeIcon(BitmapDescriptor icon) => this;
		public MarkerOptions Anchor(float u, float v) => this;
	}

	public sealed class Marker : Java.Lang.Object
	{
		internal Marker(MarkerOptions o) { Position = o.position; Title = o.title; Snippet = o.snippet; }
		public LatLng Position { get; }
		public string Title { get; }
		public string Snippet { get; }
	}

	public sealed class GroundOverlayOptions : Java.Lang.Object
	{
		internal LatLng position;
		internal float width, height;
		public GroundOverlayOptions Position(LatLng location, float width, float height) { position = location; this.width = width; this.height = height; return this; }
		public GroundOverlayOptions InvokeImage(BitmapDescriptor image) => this;
	}

	public sealed class GroundOverlay : Java.Lang.Object
	{
		internal GroundOverlay(GroundOverlayOptions o) { Position = o.position; Width = o.width; Height = o.height; }
		public LatLng Position { get; }
		public float Width { get; }
		public float Height { get; }
	}
}
