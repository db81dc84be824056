// Stand-in for Xamarin.Android's Android.Content, Android.Content.PM and Android.Content.Res:
// contexts, intents, receivers, shared preferences (kept in files under the device data folder) and
// resources read from the app's Resources folder by the names in its Resource class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public const string InputMethodService = "input_method";
		public const string LocationService = "location";
		public const string SensorService = "sensor";
		public const string NotificationService = "notification";

		protected Context() { }
		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
		public virtual Context ApplicationContext => Application.Context;
		public virtual Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
		public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
		public virtual Java.IO.File FilesDir => Dir("files");
		internal static Java.IO.File Dir(string name)
		{
			var path = Path.Combine(DeviceHost.DataDir, name);
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public string GetString(int resId) => Resources.GetString(resId);
		public virtual void StartActivity(Intent intent) => DeviceHost.StartActivity(this, intent, -1);
		public virtual void SendBroadcast(Intent intent) => DeviceHost.SendBroadcast(this, intent);
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (DeviceHost.Receivers) DeviceHost.Receivers.Add((receiver, filter));
			// Always null here; Android returns the current sticky broadcast that matches the
			// filter, if there is one.
			return null;
		}
		public virtual void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (DeviceHost.Receivers)
				if (DeviceHost.Receivers.RemoveAll(r => r.receiver == receiver) == 0)
					throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
		}
		/// <summary>
		/// An empty component name is returned here; Android returns the name of the service it
		/// started, or null if none matched.
		/// </summary>
		public virtual ComponentName StartService(Intent service) { DeviceHost.StartService(service); return new ComponentName(); }

		public virtual Java.Lang.Object GetSystemService(string name) => name switch
		{
			InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
			LocationService => Android.Locations.LocationManager.Instance,
			SensorService => Android.Hardware.SensorManager.Instance,
			NotificationService => new Android.App.NotificationManager(),
			_ => null
		};
	}

	public sealed class ComponentName : Java.Lang.Object { }

	public class ActivityNotFoundException : Java.Lang.RuntimeException { }

	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>
		/// Only the uri's path is opened as a file here; Android also resolves content: uris
		/// through their providers.
		/// </summary>
		public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);

		// A file: uri answers its path in the _data column.
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
			=> uri.ToString().StartsWith("file:") ? new PathCursor(uri.Path) : null;

		sealed class PathCursor : Java.Lang.Object, Android.Database.ICursor
		{
			readonly string path;
			public PathCursor(string path) { this.path = path; }
			public int GetColumnIndexOrThrow(string columnName) => columnName == "_data" ? 0 : throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
			public bool MoveToFirst() => true;
			public string GetString(int columnIndex) => path;
		}
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1, NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000,
		ClearTop = 0x4000000, ReorderToFront = 0x20000, ClearTask = 0x8000
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ActionChooser = "android.intent.action.CHOOSER";

		Bundle extras;
		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Target = type; }
		public Intent(Intent o)
		{
			Action = o.Action; Data = o.Data; Type = o.Type; Target = o.Target; Flags = o.Flags;
			if (o.extras != null) extras = new Bundle(o.extras);
		}

		internal Type Target { get; }
		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		internal string Type { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public Bundle Extras => extras == null ? null : new Bundle(extras);

		Intent Put(string name, object value) { (extras ??= new Bundle()).Put(name, value); return this; }
		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, int value) => Put(name, value);
		public Intent PutExtra(string name, long value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, byte[] value) => Put(name, value);
		public Intent PutExtra(string name, IParcelable value) => Put(name, value);
		public string GetStringExtra(string name) => extras?.GetString(name);
		public long GetLongExtra(string name, long defaultValue) => extras?.Get(name) is Java.Lang.Boxed { Value: long v } ? v : defaultValue;

		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetType(string type) { Type = type; Data = null; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

		/// <summary>
		/// The title is dropped here; Android stores it as the chooser's title extra.
		/// </summary>
		public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put("android.intent.extra.INTENT", target);

		public override string ToString() =>
			"Intent {" + (Action != null ? " act=" + Action : "") + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "")
			+ (Target != null ? " cmp=" + Target.Name : "") + (Flags != 0 ? " flg=" + Flags : "") + (extras != null ? " " + extras : "") + " }";
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly string action;
		public IntentFilter(string action) { this.action = action; }
		/// <summary>
		/// Only the action is compared here; Android also checks categories, and a filter with no
		/// data rejects intents that carry data or a type.
		/// </summary>
		internal bool Matches(Intent intent) => intent.Action == action;
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public interface IDialogInterface : IJavaObject { }

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public interface ISharedPreferences : IJavaObject
	{
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		void Apply();
	}

	// Android's own format: <device data>/shared_prefs/<name>.xml, a <map> of typed entries.
	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
		readonly string file;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		SharedPreferences(string file)
		{
			this.file = file;
			if (!File.Exists(file)) return;
			foreach (var e in XDocument.Load(file).Root.Elements())
			{
				string key = (string)e.Attribute("name"), v = (string)e.Attribute("value");
				values[key] = e.Name.LocalName switch
				{
					"boolean" => bool.Parse(v), "int" => int.Parse(v, CultureInfo.InvariantCulture),
					"long" => long.Parse(v, CultureInfo.InvariantCulture), "float" => float.Parse(v, CultureInfo.InvariantCulture),
					_ => e.Value
				};
			}
		}

		internal static SharedPreferences Open(string name)
		{
			lock (open)
			{
				if (!open.TryGetValue(name, out var p))
					open[name] = p = new SharedPreferences(Path.Combine(Context.Dir("shared_prefs").Path, name + ".xml"));
				return p;
			}
		}

		internal object Get(string key) { lock (values) return values.TryGetValue(key, out var v) ? v : null; }
		/// <summary>
		/// A stored value of another type gives the default here and in GetBoolean; Android throws
		/// ClassCastException.
		/// </summary>
		public string GetString(string key, string defValue) => Get(key) as string ?? defValue;
		public bool GetBoolean(string key, bool defValue) => Get(key) is bool b ? b : defValue;
		public ISharedPreferencesEditor Edit() => new Editor(this);

		internal void Commit(Dictionary<string, object> changes)
		{
			lock (values)
			{
				foreach (var c in changes) if (c.Value == null) values.Remove(c.Key); else values[c.Key] = c.Value;
				new XDocument(new XElement("map", values.Select(v => v.Value switch
				{
					string s => new XElement("string", new XAttribute("name", v.Key), s),
					bool b => new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", b ? "true" : "false")),
					_ => new XElement(v.Value is int ? "int" : v.Value is long ? "long" : "float", new XAttribute("name", v.Key),
						new XAttribute("value", Convert.ToString(v.Value, CultureInfo.InvariantCulture)))
				}))).Save(file);
			}
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();
			public Editor(SharedPreferences owner) { this.owner = owner; }
			public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }
			/// <summary>
			/// The file is written synchronously here; Android updates memory at once and writes
			/// the file in the background.
			/// </summary>
			public void Apply() => Commit();
			/// <summary>
			/// Always true here, and a failed write throws instead; Android returns false when the
			/// write fails.
			/// </summary>
			public bool Commit() { owner.Commit(changes); return true; }
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }
	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
	[Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content.Res
{
	public class AssetManager : Java.Lang.Object
	{
		public Stream Open(string fileName) => File.OpenRead(Path.Combine(DeviceHost.BaseDir, "Assets", fileName));
	}

	public class Configuration : Java.Lang.Object
	{
		public Java.Util.Locale Locale { get; set; }
	}

	// Reads Resources/<kind>/<name>.xml and Resources/values*/*.xml; names come from the app's Resource class.
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();
		static readonly Dictionary<(string kind, int id), string> names = new Dictionary<(string, int), string>();
		static readonly Dictionary<(string kind, string name), int> ids = new Dictionary<(string, string), int>();
		static Dictionary<string, XElement> values;

		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
		public Configuration Configuration { get; private set; } = new Configuration();

		internal static void Load(Assembly app)
		{
			var resource = app.GetTypes().Where(t => t.Name == "Resource" && !t.IsNested).OrderBy(t => t.GetNestedType("Layout") == null).FirstOrDefault();
			foreach (var kind in new[] { resource, typeof(Android.Resource) }.Where(t => t != null).SelectMany(t => t.GetNestedTypes()))
				foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
				{
					var name = (kind.DeclaringType == typeof(Android.Resource) ? "android:" : "") + f.Name;
					int id = (int)f.GetValue(null);
					names[(kind.Name, id)] = name;
					ids[(kind.Name, name)] = id;
				}
			values = null;
		}

		internal static string NameOf(string kind, int id) => names.TryGetValue((kind, id), out var n) ? n : null;
		internal static int IdOf(string kind, string name) => ids.TryGetValue((kind, name), out var i) ? i : 0;

		// The file of a layout, menu or xml resource id, or null.
		internal static string FileOf(string kind, int id)
		{
			var name = NameOf(kind, id);
			var dir = Path.Combine(DeviceHost.BaseDir, "Resources", kind == "Xml" ? "xml" : kind.ToLowerInvariant());
			if (name == null || !Directory.Exists(dir)) return null;
			return Directory.EnumerateFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
		}

		// A values entry (<string>, <color>, <string-array>, ...) by its name, the user's language first.
		internal XElement Value(string name)
		{
			if (values == null)
			{
				var all = new Dictionary<string, XElement>();
				var dir = Path.Combine(DeviceHost.BaseDir, "Resources");
				var lang = Configuration.Locale?.Language;
				var folders = new[] { "values", lang == null ? null : "values-" + lang }.Where(f => f != null && Directory.Exists(Path.Combine(dir, f)));
				foreach (var folder in folders)
					foreach (var file in Directory.EnumerateFiles(Path.Combine(dir, folder), "*.xml"))
						foreach (var e in XDocument.Load(file).Root.Elements())
							if (e.Attribute("name") != null) all[((string)e.Attribute("name")).Replace('.', '_')] = e;
				values = all;
			}
			return name != null && values.TryGetValue(name, out var v) ? v : null;
		}

		// Resolves "@string/x", "@color/x" and literal text the way aapt does.
		internal string Resolve(string text)
		{
			if (text == null) return null;
			var m = Regex.Match(text, @"^@(\+?android:)?(\w+)/(\w+)$");
			if (m.Success && m.Groups[2].Value != "id") return Resolve(Value(m.Groups[3].Value)?.Value ?? text);
			return Regex.Replace(text.Trim('"'), @"\\(.)", x => x.Groups[1].Value == "n" ? "\n" : x.Groups[1].Value == "t" ? "\t" : x.Groups[1].Value);
		}

		static System.Exception NotFound(int id) => new NotFoundException("Resource ID #0x" + id.ToString("x"));

		public string GetString(int id) => Resolve(Value(NameOf("String", id))?.Value) ?? throw NotFound(id);
		public string[] GetStringArray(int id) => Array(NameOf("Array", id)) ?? throw NotFound(id);
		internal string[] Array(string name) =>
			Value(name?.Substring(name.IndexOf('/') + 1))?.Elements("item").Select(i => Resolve(i.Value)).ToArray();
		public Android.Graphics.Color GetColor(int id) =>
			Android.Graphics.Color.ParseColor(Resolve(Value(NameOf("Color", id))?.Value) ?? throw NotFound(id));
		/// <summary>
		/// Any id gives a drawable here; Android throws NotFoundException for an id it does not
		/// know.
		/// </summary>
		public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable { ResourceId = id };

		public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics)
		{
			// The display metrics are ignored in this stub; Android applies them along with the
			// configuration.
			Configuration = config;
			values = null;
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string name) : base(name) { }
		}
	}
}
