// Binding of IceLink's Java enum fm.video.Scale (how video fills its view): only the wrapper that
// the AndroidOpenGLView constructor takes and the constant the app gives it.
using System;
using Android.Runtime;

namespace VALMEBEX.Video
{
	// Metadata.xml XPath class reference: path="/api/package[@name='fm.video']/class[@name='Scale']"
	[global::Android.Runtime.Register ("fm/video/Scale", DoNotGenerateAcw=true)]
	public sealed class Scale : global::Java.Lang.Enum {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("fm/video/Scale", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Scale); }
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='fm.video']/class[@name='Scale']/field[@name='Contain']"
		[Register ("Contain")]
		public static global::VALMEBEX.Video.Scale Contain {
			get {
				if (Contain_jfieldId == IntPtr.Zero)
					Contain_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Contain", "Lfm/video/Scale;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, Contain_jfieldId);
				return global::Java.Lang.Object.GetObject<global::VALMEBEX.Video.Scale> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr Contain_jfieldId;

		internal Scale (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
