// Stand-in for Xamarin.Android's Android.Runtime (JNI bridge): no JVM; handles are dummy numbers and
// JNI lookups answer non-zero dummy ids. A Java class with a plain managed stand-in (the .NET type of
// the same full name, such as fm.video.AndroidOpenGLView in stubs/IceLink) gets its objects made,
// its static fields read and its methods called there; other Call* methods do nothing.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public struct JValue
	{
		public readonly object Value;
		public JValue(int value) { Value = value; }
		public JValue(IJavaObject value) { Value = value; }
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// Returns the delegate itself, unlike Xamarin.Android, which wraps it so that managed
		/// exceptions are passed on to the Java side.
		/// </summary>
		public static Delegate CreateDelegate(Delegate dlg) => dlg;
	}

	public static class JNIEnv
	{
		static long last = 0x10000;
		static readonly ConcurrentDictionary<string, IntPtr> ids = new ConcurrentDictionary<string, IntPtr>();
		// The name of each class, method and field id; the Java objects of the managed stand-ins by handle.
		static readonly ConcurrentDictionary<IntPtr, string> names = new ConcurrentDictionary<IntPtr, string>();
		static readonly ConcurrentDictionary<IntPtr, object> objects = new ConcurrentDictionary<IntPtr, object>();
		internal static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref last);
		static IntPtr Id(string key, string name = null)
		{
			var id = ids.GetOrAdd(key, _ => NewHandle());
			if (name != null) names[id] = name;
			return id;
		}

		// The Java object behind a handle, when its class has a managed stand-in.
		internal static object Target(IntPtr handle) => objects.TryGetValue(handle, out var o) ? o : null;
		static Type Class(IntPtr jclass) => names.TryGetValue(jclass, out var name)
			? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name.Replace('/', '.'))).FirstOrDefault(t => t != null) : null;
		static object[] Args(JValue[] args) => args.Select(a => a.Value is IJavaObject o && Target(o.Handle) is object java ? java : a.Value).ToArray();
		static void Call(IntPtr jobject, IntPtr jmethod, JValue[] args)
		{
			var target = Target(jobject);
			target?.GetType().GetMethod(names[jmethod], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.Invoke(target, Args(args));
		}

		public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero) cachedJniClassHandle = Id("class:" + classname, classname);
			return cachedJniClassHandle;
		}
		public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => Id($"m:{kls}:{name}{signature}", name);
		public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) => Id($"sf:{kls}:{name}{signature}", name);
		public static IntPtr GetStaticObjectField(IntPtr kls, IntPtr fieldId)
		{
			var handle = Id($"sv:{kls}:{fieldId}");
			var field = Class(kls)?.GetField(names[fieldId], BindingFlags.Public | BindingFlags.Static);
			if (field != null) objects.TryAdd(handle, field.GetValue(null));
			return handle;
		}
		/// <summary>
		/// Does nothing in this stub; Xamarin.Android writes the value into the Java static field.
		/// </summary>
		public static void SetStaticField(IntPtr kls, IntPtr fieldId, IntPtr value) { }
		public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
		/// <summary>
		/// Frees nothing here; Xamarin.Android deletes the JNI local reference.
		/// </summary>
		public static void DeleteLocalRef(IntPtr handle) { }
		public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] args) => Call(jobject, jmethod, args);
		public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] args) => Call(jobject, jmethod, args);
		public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params JValue[] args)
		{
			var type = Class(jclass);
			var handle = NewHandle();
			if (type != null) objects[handle] = Activator.CreateInstance(type, Args(args));
			return handle;
		}
		/// <summary>
		/// Gives a fresh handle and makes no object, unlike Xamarin.Android, which allocates the
		/// Java instance.
		/// </summary>
		public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] args) => NewHandle();
		public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] args) => NewObject(jclass, constructorId, args);
		/// <summary>
		/// Empty here: Xamarin.Android runs the Java constructor on the instance at this step.
		/// </summary>
		public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] args) { }
		public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] args) { }
	}
}
