// Stand-in for Xamarin.Android's Android.Runtime (JNI bridge): no JVM; handles are dummy numbers,
// JNI lookups answer non-zero dummy ids and Call* methods do nothing.
using System;
using System.Collections.Concurrent;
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
		public static Delegate CreateDelegate(Delegate dlg) => dlg;
	}

	public static class JNIEnv
	{
		static long last = 0x10000;
		static readonly ConcurrentDictionary<string, IntPtr> ids = new ConcurrentDictionary<string, IntPtr>();
		internal static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref last);
		static IntPtr Id(string key) => ids.GetOrAdd(key, _ => NewHandle());

				public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero) cachedJniClassHandle = Id("class:" + classname);
			return cachedJniClassHandle;
		}
		public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => Id($"m:{kls}:{name}{signature}");
		public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) => Id($"sf:{kls}:{name}{signature}");
		public static IntPtr GetStaticObjectField(IntPtr kls, IntPtr fieldId) => Id($"sv:{kls}:{fieldId}");
		public static void SetStaticField(IntPtr kls, IntPtr fieldId, IntPtr value) { }
		public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
		public static void DeleteLocalRef(IntPtr handle) { }
		public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] args) { }
		public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] args) { }
		public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] args) => NewHandle();
		public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] args) => NewHandle();
		public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] args) { }
		public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] args) { }
	}
}
