// Stand-in for Xamarin.Android's Android.OS, Android.Util, Android.Net, Android.Provider, Android.Database
// and the generated Android.Resource: bundles, the main-thread Handler, storage under the device data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Runtime;

namespace Android
{
	// The framework's own resource ids (android.R), values as on Android.
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Button1 = 0x01020019, Button2 = 0x0102001a, Button3 = 0x0102001b;
			public const int Content = 0x01020002, Edit = 0x01020003, Home = 0x0102002c, List = 0x0102000a, Message = 0x0102000b;
			public const int Text1 = 0x01020014, Title = 0x01020016;
		}
		public sealed class Layout
		{
			public const int SimpleListItem1 = 0x01090003, SimpleSpinnerItem = 0x01090008, SimpleSpinnerDropDownItem = 0x01090009;
		}
	}
}

namespace Android.OS
{
	public interface IParcelable : IJavaObject { }
	public interface IBinder : IJavaObject { }

	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> map;
		public Bundle() { map = new Dictionary<string, object>(); }
		public Bundle(Bundle b) { map = new Dictionary<string, object>(b.map); }

		internal void Put(string key, object value) => map[key] = value;
		// As Android: a missing key or a value of another kind answers the default (text that parses is taken).
		T Typed<T>(string key, T def)
		{
			if (!map.TryGetValue(key, out var v) || v == null) return def;
			if (v is T t) return t;
			try { return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture); } catch (Exception) { return def; }
		}
		public string GetString(string key) => map.TryGetValue(key, out var v) ? v?.ToString() : null;
		public int GetInt(string key) => Typed(key, 0);
		public Java.Lang.Object Get(string key) => map.TryGetValue(key, out var v) ? Java.Lang.Boxed.Wrap(v) : null;
		public override string ToString() => "Bundle[{" + string.Join(", ", map.Select(e => e.Key + "=" + (e.Value is byte[] b ? Convert.ToHexString(b) : e.Value))) + "}]";
	}

	public class Handler : Java.Lang.Object
	{
		public bool PostDelayed(Action action, long delayMillis) { DeviceHost.PostDelayed(action, delayMillis); return true; }
	}

	public static class Environment
	{
		public const string MediaMounted = "mounted";
		/// <summary>
		/// Always mounted here, whatever the host, while Android reports the real state of its
		/// storage.
		/// </summary>
		public static string ExternalStorageState => MediaMounted;
		public static Java.IO.File ExternalStorageDirectory => Android.Content.Context.Dir("sdcard");
	}
}

namespace Android.Util
{
	public interface IAttributeSet : IJavaObject { }

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// A fixed 2 unless set, while Android fills in the screen's real density.
		/// </summary>
		public float Density { get; set; } = 2f;
	}

	public static class FloatMath
	{
		public static float Sqrt(float value) => MathF.Sqrt(value);
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		public static Uri Parse(string uriString) => new Text(uriString);
		public static Uri FromFile(Java.IO.File file) => new Text("file://" + file.AbsolutePath);
		public abstract string Path { get; }

		sealed class Text : Uri
		{
			readonly string s;
			public Text(string s) { this.s = s; }
			public override string Path => s.StartsWith("file:") ? System.Uri.UnescapeDataString(s.Substring(5).TrimStart('/').Insert(0, "/"))
				: System.Uri.TryCreate(s, UriKind.Absolute, out var u) ? u.AbsolutePath : null;
			public override string ToString() => s;
		}
	}
}

namespace Android.Provider
{
	public enum ThumbnailKind { MiniKind = 1 }

	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";
		public static class Images
		{
			public static class ImageColumns { public const string Data = "_data"; }
		}
	}
}

namespace Android.Database
{
	public interface ICursor : IJavaObject
	{
		int GetColumnIndexOrThrow(string columnName);
		bool MoveToFirst();
		string GetString(int columnIndex);
	}
}
