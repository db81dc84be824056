// Stand-in for Xamarin.Android's Java.Lang, Java.IO, Java.Net, Java.Util and Java.Nio bindings:
// plain .NET objects; java.io.File works on the host file system.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Plain .NET classes replace the Java bindings: Object maps handles to weak wrapper references
	/// so GetObject finds an existing wrapper, File works on host paths, and org.json reads through
	/// System.Text.Json.
	/// </summary>
	public interface ICharSequence : IJavaObject { }

	public class Object : IJavaObject
	{
		static readonly ConcurrentDictionary<IntPtr, WeakReference<Object>> live = new ConcurrentDictionary<IntPtr, WeakReference<Object>>();
		IntPtr handle;

		public Object() { SetHandle(JNIEnv.NewHandle(), JniHandleOwnership.TransferLocalRef); }
		public Object(IntPtr handle, JniHandleOwnership transfer) { if (handle != IntPtr.Zero) SetHandle(handle, transfer); }

		public IntPtr Handle => handle;
		protected virtual IntPtr ThresholdClass => IntPtr.Zero;
		protected virtual Type ThresholdType => typeof(Object);

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			handle = value;
			if (value != IntPtr.Zero) live[value] = new WeakReference<Object>(this);
		}

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
			=> GetObject<T>(handle, transfer);

		// The wrapper already made for a handle, or a new wrapper through the (IntPtr, JniHandleOwnership) constructor.
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			if (handle == IntPtr.Zero) return null;
			if (live.TryGetValue(handle, out var w) && w.TryGetTarget(out var o) && o is T t) return t;
			// With no live wrapper, this stub gives null for an interface or abstract type, unlike
			// Xamarin.Android, which builds an invoker wrapper.
			if (typeof(T).IsInterface || typeof(T).IsAbstract) return null;
			return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, new object[] { handle, transfer }, null);
		}

		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		/// <summary>
		/// Disposing does nothing here: the handle and its table entry stay, unlike
		/// Xamarin.Android, which releases the handle.
		/// </summary>
		protected virtual void Dispose(bool disposing) { }

		public static implicit operator Object(string value) => value == null ? null : new String(value);
		public static implicit operator Object(int value) => new Boxed(value);
		public static explicit operator string(Object value) => value?.ToString();
		public static explicit operator int(Object value) => Convert.ToInt32(Boxed.Unbox(value), CultureInfo.InvariantCulture);
	}

	// java.lang.Integer, Long, Boolean and the like, as one box.
	sealed class Boxed : Object
	{
		public readonly object Value;
		public Boxed(object value) { Value = value; }
		public override string ToString() => Convert.ToString(Value, CultureInfo.InvariantCulture);
		public static object Unbox(Object o) => o is Boxed b ? b.Value : o?.ToString();
		public static Object Wrap(object v) => v == null ? null : v as Object ?? (v is string s ? new String(s) : new Boxed(v));
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String(string value) { this.value = value ?? ""; }
		public override string ToString() => value;
	}

	public class Enum : Object
	{
		protected Enum(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
	}
	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
	}
	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
	}
	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}

	public static class JavaSystem
	{
		/// <summary>
		/// An empty body loads nothing and never fails, unlike Java, which throws
		/// UnsatisfiedLinkError for a missing library.
		/// </summary>
		public static void LoadLibrary(string libname) { }
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string path;
		public File(string pathname) { path = pathname; }
		public File(File parent, string child) { path = parent.Path.TrimEnd('/') + "/" + child.TrimStart('/'); }

		public string Path => path;
		public string AbsolutePath => System.IO.Path.GetFullPath(path);
		public string Name => System.IO.Path.GetFileName(path.TrimEnd('/'));
		/// <summary>
		/// A directory gives 0 here, while Java returns its modification time too.
		/// </summary>
		public long LastModified() => System.IO.File.Exists(path) ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0;
		public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
		public bool Mkdir()
		{
			if (Exists() || !Directory.Exists(System.IO.Path.GetDirectoryName(AbsolutePath.TrimEnd('/')))) return false;
			Directory.CreateDirectory(path);
			return true;
		}
		public bool Delete()
		{
			if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
			else if (Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any()) Directory.Delete(path);
			else return false;
			return true;
		}
		public File[] ListFiles() => Directory.Exists(path)
			? Directory.EnumerateFileSystemEntries(path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new File(p)).ToArray()
			: null;
		public Java.Net.URI ToURI() => new Java.Net.URI("file:" + AbsolutePath + (Directory.Exists(path) ? "/" : ""));
		public override string ToString() => path;
	}
}

namespace Java.Net
{
	public class URI : Java.Lang.Object
	{
		readonly string text;
		public URI(string str) { text = str; }
		public override string ToString() => text;
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		readonly CultureInfo culture;
		Locale(CultureInfo culture) { this.culture = culture; }
		public static Locale Default => new Locale(CultureInfo.CurrentCulture);
		public static Locale[] GetAvailableLocales() =>
			CultureInfo.GetCultures(CultureTypes.AllCultures).Where(c => c.Name != "").Select(c => new Locale(c)).ToArray();
		public string Language => culture.TwoLetterISOLanguageName;
		public override string ToString() => culture.Name.Replace('-', '_');
	}

	// java.util.Properties: key=value lines, '#' and '!' comments.
	public class Properties : Java.Lang.Object
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public void Load(Stream inStream)
		{
			// Disposing the reader closes the given stream, while Java's load leaves it open.
			using var reader = new StreamReader(inStream);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line[0] == '#' || line[0] == '!') continue;
				// Only '=' or ':' separates key from value here; Java also splits at whitespace
				// and handles escapes and continued lines.
				int i = line.IndexOfAny(new[] { '=', ':' });
				if (i < 0) values[line] = "";
				else values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
			}
		}
		public string GetProperty(string key) => values.TryGetValue(key, out var v) ? v : null;
	}
}

namespace Java.Nio
{
	// java.nio.ByteBuffer: only named by the video binding's imports.
	public class ByteBuffer : Java.Lang.Object { }
}

namespace Org.Json
{
	public class JSONException : Java.Lang.Exception
	{
		public JSONException(string message) : base(message) { }
	}

	// org.json over System.Text.Json: values are read as Android reads them (numbers answer GetString too).
	public class JSONObject : Java.Lang.Object
	{
		readonly System.Text.Json.JsonElement e;
		internal JSONObject(System.Text.Json.JsonElement e) { this.e = e; }
		public JSONObject(string json)
		{
			try { e = System.Text.Json.JsonDocument.Parse(json).RootElement; }
			catch (System.Text.Json.JsonException x) { throw new JSONException(x.Message); }
			if (e.ValueKind != System.Text.Json.JsonValueKind.Object) throw new JSONException("Value is not a JSONObject");
		}
		System.Text.Json.JsonElement Get(string name) =>
			e.TryGetProperty(name, out var v) ? v : throw new JSONException("No value for " + name);
		public JSONObject GetJSONObject(string name) => Get(name) is var v && v.ValueKind == System.Text.Json.JsonValueKind.Object ? new JSONObject(v) : throw new JSONException(name + " is not a JSONObject");
		public JSONArray GetJSONArray(string name) => Get(name) is var v && v.ValueKind == System.Text.Json.JsonValueKind.Array ? new JSONArray(v) : throw new JSONException(name + " is not a JSONArray");
		public string GetString(string name) => Get(name) is var v && v.ValueKind == System.Text.Json.JsonValueKind.String ? v.GetString() : v.GetRawText();
	}

	public class JSONArray : Java.Lang.Object
	{
		readonly System.Text.Json.JsonElement e;
		internal JSONArray(System.Text.Json.JsonElement e) { this.e = e; }
		public JSONObject GetJSONObject(int index) => index >= 0 && index < e.GetArrayLength() && e[index].ValueKind == System.Text.Json.JsonValueKind.Object
			? new JSONObject(e[index]) : throw new JSONException("Index " + index + " is not a JSONObject");
	}
}
