// Binding of IceLink's Java class fm.video.Buffer (a video frame buffer): only the wrapper that
// AndroidOpenGLView.Render receives from Java.
using System;
using Android.Runtime;

namespace VALMEBEX.Video
{
	// Metadata.xml XPath class reference: path="/api/package[@name='fm.video']/class[@name='Buffer']"
	[global::Android.Runtime.Register ("fm/video/Buffer", DoNotGenerateAcw=true)]
	public class Buffer : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("fm/video/Buffer", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Buffer); }
		}

		protected Buffer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
