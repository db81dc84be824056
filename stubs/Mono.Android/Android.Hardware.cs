// Stand-in for Xamarin.Android's device hardware namespaces (Android.Locations, Android.Hardware,
// Android.Nfc, Android.Media): a location, sensor readings and NFC tags that the user gives through DeviceHost,
// and a geocoder that reads its own address table.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
	public enum Availability { }

	public class Location : Java.Lang.Object, IParcelable
	{
		public Location(string provider) { Provider = provider; }
		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public float Speed { get; set; }
		public float Bearing { get; set; }
		public float Accuracy { get; set; }
		public long Time { get; set; }
		// Great-circle distance in metres on a sphere of the earth's mean radius.
		public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
		{
			// Android works on the WGS84 ellipsoid, and when results is long enough it also writes
			// the initial and final bearings into results[1] and results[2]. This sphere gives a
			// slightly different distance and fills only results[0].
			double rad = Math.PI / 180, dLat = (endLatitude - startLatitude) * rad, dLon = (endLongitude - startLongitude) * rad;
			double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(startLatitude * rad) * Math.Cos(endLatitude * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
			results[0] = (float)(2 * 6371009 * Math.Asin(Math.Sqrt(a)));
		}
	}

	public interface ILocationListener : IJavaObject
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		internal static readonly LocationManager Instance = new LocationManager();
		readonly List<(string provider, ILocationListener listener)> listeners = new List<(string, ILocationListener)>();
		Location last;

		/// <summary>
		/// Always true here, while on Android it depends on the device's settings.
		/// </summary>
		public bool IsProviderEnabled(string provider) => true;
		public Location GetLastKnownLocation(string provider) => last;
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			// minTime and minDistance are ignored, so every fix that Deliver gets reaches this
			// listener. Android holds back updates that come sooner or closer than these values.
			lock (listeners) listeners.Add((provider, listener));
		}
		public void RemoveUpdates(ILocationListener listener) { lock (listeners) listeners.RemoveAll(l => l.listener == listener); }

		// The fix the user sets reaches every listener, once per provider it listens on.
		internal void Deliver(double latitude, double longitude)
		{
			List<(string provider, ILocationListener listener)> targets;
			lock (listeners) targets = listeners.ToList();
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			last = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude, Accuracy = 10, Time = now };
			foreach (var t in targets)
			{
				var fix = new Location(t.provider) { Latitude = latitude, Longitude = longitude, Accuracy = 10, Time = now };
				DeviceHost.Post(() => t.listener.OnLocationChanged(fix));
			}
		}
	}

	public class Address : Java.Lang.Object
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	// Finds addresses in the table addresses.txt beside the device (from stubs/Mono.Android, which a user
	// can edit): "address | latitude | longitude" a line. An address not in it gives an empty list.
	// The lookup runs off the main thread, as Android's does.
	public class Geocoder : Java.Lang.Object
	{
		public Geocoder(Context context) { }
		public Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults) => Task.Run<IList<Address>>(() =>
			System.IO.File.ReadLines(System.IO.Path.Combine(DeviceHost.BaseDir, "addresses.txt")).Select(line => line.Split('|'))
				.Where(cells => cells.Length == 3 && string.Equals(cells[0].Trim(), locationName?.Trim(), StringComparison.OrdinalIgnoreCase))
				.Take(maxResults)
				.Select(cells => new Address { Latitude = double.Parse(cells[1], CultureInfo.InvariantCulture), Longitude = double.Parse(cells[2], CultureInfo.InvariantCulture) })
				.ToList());
	}
}

namespace Android.Hardware
{
	public enum SensorType { Accelerometer = 1, Gyroscope = 4 }
	public enum SensorDelay { Normal = 3 }
	public enum SensorStatus { }

	public class Sensor : Java.Lang.Object
	{
		internal Sensor(SensorType type) { Type = type; }
		public SensorType Type { get; }
	}

	public class SensorEvent : Java.Lang.Object
	{
		internal SensorEvent(Sensor sensor, float[] values) { Sensor = sensor; Values = values; Timestamp = System.Diagnostics.Stopwatch.GetTimestamp() * (1_000_000_000L / System.Diagnostics.Stopwatch.Frequency); }
		public Sensor Sensor { get; }
		public IList<float> Values { get; }
		public long Timestamp { get; }
	}

	public interface ISensorEventListener : IJavaObject
	{
		void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy);
		void OnSensorChanged(SensorEvent e);
	}

	// The device has an accelerometer only; its readings are what the user gives.
	public class SensorManager : Java.Lang.Object
	{
		internal static readonly SensorManager Instance = new SensorManager();
		readonly Sensor accelerometer = new Sensor(SensorType.Accelerometer);
		readonly List<(ISensorEventListener listener, Sensor sensor)> listeners = new List<(ISensorEventListener, Sensor)>();

		public Sensor GetDefaultSensor(SensorType type) => type == SensorType.Accelerometer ? accelerometer : null;
		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
		{
			if (sensor == null) return false;
			lock (listeners) listeners.Add((listener, sensor));
			return true;
		}
		public void UnregisterListener(ISensorEventListener listener) { lock (listeners) listeners.RemoveAll(l => l.listener == listener); }
		public void UnregisterListener(ISensorEventListener listener, Sensor sensor) { lock (listeners) listeners.RemoveAll(l => l.listener == listener && l.sensor == sensor); }

		internal void Deliver(float[] values)
		{
			List<ISensorEventListener> targets;
			lock (listeners) targets = listeners.Select(l => l.listener).ToList();
			var e = new SensorEvent(accelerometer, values);
			foreach (var l in targets) DeviceHost.Post(() => l.OnSensorChanged(e));
		}
	}
}

namespace Android.Nfc
{
	public sealed class Tag : Java.Lang.Object, IParcelable
	{
		readonly byte[] id;
		internal Tag(byte[] id) { this.id = id; }
		public byte[] GetId() => id;
		public override string ToString() => "TAG: Tech [android.nfc.tech.NfcA] id " + Convert.ToHexString(id);
	}

	// The device's reader: a tag the user types reaches the activity that enabled foreground dispatch.
	public sealed class NfcAdapter : Java.Lang.Object
	{
		public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
		public const string ExtraTag = "android.nfc.extra.TAG";
		public const string ExtraId = "android.nfc.extra.ID";
		static readonly NfcAdapter adapter = new NfcAdapter();
		internal static (Activity activity, Intent intent)? Dispatch;

		public static NfcAdapter GetDefaultAdapter(Context context) => adapter;
		public bool IsEnabled => true;
		public void EnableForegroundDispatch(Activity activity, PendingIntent intent, Android.Content.IntentFilter[] filters, string[][] techLists)
			=> Dispatch = (activity, intent.Intent);
		public void DisableForegroundDispatch(Activity activity) { if (Dispatch?.activity == activity) Dispatch = null; }
	}
}

namespace Android.Media
{
	public enum RingtoneType { Ringtone = 1 }

	public class Ringtone : Java.Lang.Object
	{
		bool playing;
		public void Play() { if (!playing) DeviceHost.Print("device: the ringtone plays"); playing = true; }
		public void Stop() { if (playing) DeviceHost.Print("device: the ringtone stops"); playing = false; }
	}

	public class RingtoneManager : Java.Lang.Object
	{
		public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/ringtone");
		public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => new Ringtone();
	}

	// No video decoder on the device: no thumbnail, as Android answers for a file it cannot read.
	public static class ThumbnailUtils
	{
		public static Android.Graphics.Bitmap CreateVideoThumbnail(string filePath, Android.Provider.ThumbnailKind kind) => null;
	}

	// Reads the orientation that a picture's EXIF holds (SkiaSharp's encoded origin, numbered as EXIF numbers it).
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		readonly int orientation;
		public ExifInterface(string filename)
		{
			using var codec = SkiaSharp.SKCodec.Create(filename);
			orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
		}
		/// <summary>
		/// Only the orientation tag is read, and any other tag gives defaultValue here; Android
		/// answers other tags from the file.
		/// </summary>
		public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && orientation != 0 ? orientation : defaultValue;
	}

	public enum Orientation { Normal = 1, Rotate180 = 3, Rotate90 = 6, Rotate270 = 8 }
}
