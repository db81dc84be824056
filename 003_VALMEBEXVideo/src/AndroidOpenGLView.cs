/*
 * Wraps a Java view that is both a GLSurfaceView and its own renderer, so managed code can create
 * it and call it over JNI. Managed calls look up a Java method ID once, cache it in a static field
 * and invoke the Java method on Handle. Java calls to onSurfaceCreated, onSurfaceChanged and
 * render come in through static n_ callbacks, which wrap the JNI handles and call the managed
 * virtual methods, so a managed subclass can override them. Every lookup resolves against the
 * class handle from class_ref. Two nested enum wrappers read and write Java enum constants through
 * cached static field IDs.
 */
using System;
using Android.Runtime;
using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;
using Android.Opengl;
using Android.Content;
using Java.Nio;

namespace VALMEBEX.Video
{
	// Metadata.xml XPath class reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView']"
	[global::Android.Runtime.Register ("fm/video/AndroidOpenGLView", DoNotGenerateAcw=true)]
	public class AndroidOpenGLView : global::Android.Opengl.GLSurfaceView, global::Android.Opengl.GLSurfaceView.IRenderer {
		/// <summary>
		/// Cached JNI class reference; zero until the first class_ref read fills it through the ref
		/// argument.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Looks up the Java class on first use and returns the cached handle after that; every
		/// method and constructor ID below is resolved against it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("fm/video/AndroidOpenGLView", ref java_class_handle);
			}
		}

		/// <summary>
		/// Together with ThresholdType, tells the virtual wrappers whether this instance is exactly
		/// this class or a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AndroidOpenGLView); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java object; transfer says whether the wrapper
		/// takes over the given JNI reference.
		/// </summary>
		protected AndroidOpenGLView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Zero means the method ID has not been looked up yet; after the first call it holds the
		/// ID for the rest of the process.
		/// </summary>
		static IntPtr id_onDrawFrame_Ljavax_microedition_khronos_opengles_GL10_;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView']/method[@name='onDrawFrame' and count(parameter)=1 and parameter[1][@type='javax.microedition.khronos.opengles.GL10']]"
		[Register ("onDrawFrame", "(Ljavax/microedition/khronos/opengles/GL10;)V", "")]
		public unsafe void OnDrawFrame (global::Javax.Microedition.Khronos.Opengles.IGL10 p0)
		{
			// The lookup runs only once; later calls reuse the cached ID.
			if (id_onDrawFrame_Ljavax_microedition_khronos_opengles_GL10_ == IntPtr.Zero)
				id_onDrawFrame_Ljavax_microedition_khronos_opengles_GL10_ = JNIEnv.GetMethodID (class_ref, "onDrawFrame", "(Ljavax/microedition/khronos/opengles/GL10;)V");
			// Always a virtual call, and the Register attribute names no callback handler, so a
			// Java-side onDrawFrame is not routed back into managed code, unlike the three virtual
			// methods below.
			JNIEnv.CallVoidMethod  (Handle, id_onDrawFrame_Ljavax_microedition_khronos_opengles_GL10_, new JValue (p0));
		}

		/// <summary>
		/// Holds the callback delegate once it is built, so each later registration reuses the same
		/// instance.
		/// </summary>
		static Delegate cb_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II;
#pragma warning disable 0169
		/// <summary>
		/// The runtime finds this method by the name given in the Register attribute on
		/// OnSurfaceChanged and uses the delegate it returns as the native body that Java calls.
		/// </summary>
		static Delegate GetOnSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_IIHandler ()
		{
			// The delegate is built only on first request; JNINativeWrapper.CreateDelegate wraps
			// n_OnSurfaceChanged so Java can call it through JNI.
			if (cb_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II == null)
				cb_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, int>) n_OnSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II);
			return cb_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II;
		}

		/// <summary>
		/// Entry point for calls from Java: jnienv and native__this identify the calling thread's
		/// environment and the Java object, p1 and p2 pass through as plain ints.
		/// </summary>
		static void n_OnSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			// DoNotTransfer because the Java caller still owns these references; the wrapper must
			// not delete them when it is done.
			AndroidOpenGLView __this = global::Java.Lang.Object.GetObject<AndroidOpenGLView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Javax.Microedition.Khronos.Opengles.IGL10 p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer);
			// A virtual dispatch, so a managed override of OnSurfaceChanged runs instead of the
			// base body.
			__this.OnSurfaceChanged (p0, p1, p2);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache for the virtual path only; the nonvirtual branch looks its ID up again
		/// on every call.
		/// </summary>
		static IntPtr id_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView']/method[@name='onSurfaceChanged' and count(parameter)=3 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("onSurfaceChanged", "(Ljavax/microedition/khronos/opengles/GL10;II)V", "GetOnSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_IIHandler")]
		public virtual unsafe void OnSurfaceChanged (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, int p1, int p2)
		{
			if (id_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II == IntPtr.Zero)
				id_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II = JNIEnv.GetMethodID (class_ref, "onSurfaceChanged", "(Ljavax/microedition/khronos/opengles/GL10;II)V");
			// When the object is exactly this class, a normal virtual call is enough. For a
			// managed subclass, its Java peer routes onSurfaceChanged back to managed code, so a
			// virtual call from a base call would re-enter the override and recurse; the
			// nonvirtual call runs this class's Java body instead.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onSurfaceChanged_Ljavax_microedition_khronos_opengles_GL10_II, new JValue (p0), new JValue (p1), new JValue (p2));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onSurfaceChanged", "(Ljavax/microedition/khronos/opengles/GL10;II)V"), new JValue (p0), new JValue (p1), new JValue (p2));
		}

		/// <summary>
		/// Same caching pattern as the onSurfaceChanged handler, for the two-argument
		/// surface-created callback.
		/// </summary>
		static Delegate cb_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_;
#pragma warning disable 0169
		static Delegate GetOnSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_Handler ()
		{
			if (cb_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_ == null)
				cb_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_);
			return cb_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_;
		}

		/// <summary>
		/// Wraps the GL and EGLConfig handles without taking ownership and forwards them to the
		/// managed OnSurfaceCreated override.
		/// </summary>
		static void n_OnSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			AndroidOpenGLView __this = global::Java.Lang.Object.GetObject<AndroidOpenGLView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Javax.Microedition.Khronos.Opengles.IGL10 p0 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Opengles.IGL10> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Javax.Microedition.Khronos.Egl.EGLConfig p1 = global::Java.Lang.Object.GetObject<global::Javax.Microedition.Khronos.Egl.EGLConfig> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnSurfaceCreated (p0, p1);
		}
#pragma warning restore 0169

		static IntPtr id_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView']/method[@name='onSurfaceCreated' and count(parameter)=2 and parameter[1][@type='javax.microedition.khronos.opengles.GL10'] and parameter[2][@type='javax.microedition.khronos.egl.EGLConfig']]"
		[Register ("onSurfaceCreated", "(Ljavax/microedition/khronos/opengles/GL10;Ljavax/microedition/khronos/egl/EGLConfig;)V", "GetOnSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_Handler")]
		public virtual unsafe void OnSurfaceCreated (global::Javax.Microedition.Khronos.Opengles.IGL10 p0, global::Javax.Microedition.Khronos.Egl.EGLConfig p1)
		{
			if (id_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_ == IntPtr.Zero)
				id_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_ = JNIEnv.GetMethodID (class_ref, "onSurfaceCreated", "(Ljavax/microedition/khronos/opengles/GL10;Ljavax/microedition/khronos/egl/EGLConfig;)V");
			// Picks a virtual or nonvirtual call for the same reason as in OnSurfaceChanged:
			// calling the Java method from a managed subclass must not loop back into the
			// override.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onSurfaceCreated_Ljavax_microedition_khronos_opengles_GL10_Ljavax_microedition_khronos_egl_EGLConfig_, new JValue (p0), new JValue (p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onSurfaceCreated", "(Ljavax/microedition/khronos/opengles/GL10;Ljavax/microedition/khronos/egl/EGLConfig;)V"), new JValue (p0), new JValue (p1));
		}

		/// <summary>
		/// Callback delegate for render, kept once built so it can be reused.
		/// </summary>
		static Delegate cb_render_Lfm_video_Buffer_;
#pragma warning disable 0169
		static Delegate GetRender_Lfm_video_Buffer_Handler ()
		{
			if (cb_render_Lfm_video_Buffer_ == null)
				cb_render_Lfm_video_Buffer_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Render_Lfm_video_Buffer_);
			return cb_render_Lfm_video_Buffer_;
		}

		/// <summary>
		/// Java calls render with a Buffer handle; it is wrapped as the managed Buffer type and
		/// passed to the virtual Render.
		/// </summary>
		static void n_Render_Lfm_video_Buffer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			AndroidOpenGLView __this = global::Java.Lang.Object.GetObject<AndroidOpenGLView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::VALMEBEX.Video.Buffer p0 = global::Java.Lang.Object.GetObject<global::VALMEBEX.Video.Buffer> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Render (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// ID of the Java render method, filled on first use by Render.
		/// </summary>
		static IntPtr id_render_Lfm_video_Buffer_;
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView']/method[@name='render' and count(parameter)=1 and parameter[1][@type='fm.video.Buffer']]"
		[Register ("render", "(Lfm/video/Buffer;)V", "GetRender_Lfm_video_Buffer_Handler")]
		public virtual unsafe void Render (global::VALMEBEX.Video.Buffer p0)
		{
			if (id_render_Lfm_video_Buffer_ == IntPtr.Zero)
				id_render_Lfm_video_Buffer_ = JNIEnv.GetMethodID (class_ref, "render", "(Lfm/video/Buffer;)V");
			// Exact type takes the virtual call; a subclass takes the nonvirtual call so its
			// override is not reached again from Java.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_render_Lfm_video_Buffer_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "render", "(Lfm/video/Buffer;)V"), new JValue (p0));
		}

		/// <summary>
		/// Cached ID of the Java constructor that takes a Context and a Scale.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Lfm_video_Scale_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView']/constructor[@name='AndroidOpenGLView' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='fm.video.Scale']]"
		[Register (".ctor", "(Landroid/content/Context;Lfm/video/Scale;)V", "")]
		public unsafe AndroidOpenGLView (global::Android.Content.Context p0, global::VALMEBEX.Video.Scale p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when a Java-side construction has attached this wrapper first;
			// returning avoids creating a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, the Java object must be an instance of the subclass's own
			// Java type so its overrides are reachable from Java; the constructor is found by
			// signature on that type instead of through the cached ID.
			if (GetType () != typeof (AndroidOpenGLView)) {
				// TransferLocalRef hands the new local reference to this wrapper, which takes it
				// over as its Handle.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Lfm/video/Scale;)V", new JValue (p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				// The Java constructor body runs only after the handle is attached, so callbacks
				// made during construction can find this managed object.
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Lfm/video/Scale;)V", new JValue (p0), new JValue (p1));
				return;
			}

			// The exact-type path reuses the cached constructor ID, looking it up only the first
			// time.
			if (id_ctor_Landroid_content_Context_Lfm_video_Scale_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Lfm_video_Scale_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Lfm/video/Scale;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Lfm_video_Scale_, new JValue (p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
			// Same two-step sequence as the subclass path, with the class and constructor IDs
			// given directly.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Lfm_video_Scale_, new JValue (p0), new JValue (p1));
		}
		// Metadata.xml XPath class reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView$ATTRIB']"
		[global::Android.Runtime.Register ("fm/video/AndroidOpenGLView$ATTRIB", DoNotGenerateAcw=true)]
		public sealed class ATTRIB : global::Java.Lang.Enum {
		// Metadata.xml XPath field reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView$ATTRIB']/field[@name='TEXCOORD']"
			[Register ("TEXCOORD")]
			public static global::VALMEBEX.Video.AndroidOpenGLView.ATTRIB Texcoord {
				// Each read fetches the current value of the static field from Java; only the
				// field ID is cached.
				get {
					if (TEXCOORD_jfieldId == IntPtr.Zero)
						TEXCOORD_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TEXCOORD", "Lfm/video/AndroidOpenGLView$ATTRIB;");
					// GetStaticObjectField returns a new local reference, which the next line
					// takes over.
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TEXCOORD_jfieldId);
					// TransferLocalRef lets the returned wrapper take the local reference, so it
					// is not left to pile up in the local reference table.
					return global::Java.Lang.Object.GetObject<global::VALMEBEX.Video.AndroidOpenGLView.ATTRIB> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// The setter resolves the same field ID as the getter, so whichever runs first
				// caches it.
				set {
					if (TEXCOORD_jfieldId == IntPtr.Zero)
						TEXCOORD_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TEXCOORD", "Lfm/video/AndroidOpenGLView$ATTRIB;");
					// The managed value is turned into a local JNI reference for the call.
					IntPtr value_ = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TEXCOORD_jfieldId, value_);
					// The local reference is released right after the write; the Java field keeps
					// its own reference to the object.
					JNIEnv.DeleteLocalRef (value_);
				}
			}

			/// <summary>
			/// Zero until TEXCOORD is first read or written.
			/// </summary>
			static IntPtr TEXCOORD_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView$ATTRIB']/field[@name='VERTEX']"
			[Register ("VERTEX")]
			public static global::VALMEBEX.Video.AndroidOpenGLView.ATTRIB Vertex {
				// Same pattern as Texcoord, for the VERTEX constant.
				get {
					if (VERTEX_jfieldId == IntPtr.Zero)
						VERTEX_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "VERTEX", "Lfm/video/AndroidOpenGLView$ATTRIB;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, VERTEX_jfieldId);
					return global::Java.Lang.Object.GetObject<global::VALMEBEX.Video.AndroidOpenGLView.ATTRIB> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (VERTEX_jfieldId == IntPtr.Zero)
						VERTEX_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "VERTEX", "Lfm/video/AndroidOpenGLView$ATTRIB;");
					IntPtr value_ = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, VERTEX_jfieldId, value_);
					JNIEnv.DeleteLocalRef (value_);
				}
			}

			/// <summary>
			/// Zero until VERTEX is first read or written.
			/// </summary>
			static IntPtr VERTEX_jfieldId;

			/// <summary>
			/// Separate cache for the nested enum's own Java class; within ATTRIB, class_ref refers
			/// to this member, so field lookups run on the enum class and not on the outer view
			/// class.
			/// </summary>
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("fm/video/AndroidOpenGLView$ATTRIB", ref java_class_handle);
				}
			}

			/// <summary>
			/// Reports the enum class as the threshold, matching ThresholdType below.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ATTRIB); }
			}

			/// <summary>
			/// Internal, so only the runtime creates wrappers, for example when a getter above
			/// converts a returned Java enum constant.
			/// </summary>
			internal ATTRIB (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView$UNIFORM']"
		[global::Android.Runtime.Register ("fm/video/AndroidOpenGLView$UNIFORM", DoNotGenerateAcw=true)]
		public sealed class UNIFORM : global::Java.Lang.Enum {
		// Metadata.xml XPath field reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView$UNIFORM']/field[@name='U']"
			[Register ("U")]
			public static global::VALMEBEX.Video.AndroidOpenGLView.UNIFORM U {
				// Reads the U constant from the Java enum class each time, with the field ID
				// cached after the first access.
				get {
					if (U_jfieldId == IntPtr.Zero)
						U_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "U", "Lfm/video/AndroidOpenGLView$UNIFORM;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, U_jfieldId);
					return global::Java.Lang.Object.GetObject<global::VALMEBEX.Video.AndroidOpenGLView.UNIFORM> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// Writes through a temporary local reference that is deleted once the field is
				// set.
				set {
					if (U_jfieldId == IntPtr.Zero)
						U_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "U", "Lfm/video/AndroidOpenGLView$UNIFORM;");
					IntPtr value_ = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, U_jfieldId, value_);
					JNIEnv.DeleteLocalRef (value_);
				}
			}

			/// <summary>
			/// Zero until U is first read or written.
			/// </summary>
			static IntPtr U_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView$UNIFORM']/field[@name='V']"
			[Register ("V")]
			public static global::VALMEBEX.Video.AndroidOpenGLView.UNIFORM V {
				// Same getter pattern as U, for the V constant.
				get {
					if (V_jfieldId == IntPtr.Zero)
						V_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "V", "Lfm/video/AndroidOpenGLView$UNIFORM;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, V_jfieldId);
					return global::Java.Lang.Object.GetObject<global::VALMEBEX.Video.AndroidOpenGLView.UNIFORM> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (V_jfieldId == IntPtr.Zero)
						V_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "V", "Lfm/video/AndroidOpenGLView$UNIFORM;");
					IntPtr value_ = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, V_jfieldId, value_);
					JNIEnv.DeleteLocalRef (value_);
				}
			}

			/// <summary>
			/// Zero until V is first read or written.
			/// </summary>
			static IntPtr V_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='fm.video']/class[@name='AndroidOpenGLView$UNIFORM']/field[@name='Y']"
			[Register ("Y")]
			public static global::VALMEBEX.Video.AndroidOpenGLView.UNIFORM Y {
				// Same getter pattern as U, for the Y constant.
				get {
					if (Y_jfieldId == IntPtr.Zero)
						Y_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Y", "Lfm/video/AndroidOpenGLView$UNIFORM;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, Y_jfieldId);
					return global::Java.Lang.Object.GetObject<global::VALMEBEX.Video.AndroidOpenGLView.UNIFORM> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (Y_jfieldId == IntPtr.Zero)
						Y_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "Y", "Lfm/video/AndroidOpenGLView$UNIFORM;");
					IntPtr value_ = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, Y_jfieldId, value_);
					JNIEnv.DeleteLocalRef (value_);
				}
			}

			/// <summary>
			/// Zero until Y is first read or written.
			/// </summary>
			static IntPtr Y_jfieldId;

			/// <summary>
			/// Class handle cache for UNIFORM, kept apart from the outer view's and from ATTRIB's.
			/// </summary>
			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("fm/video/AndroidOpenGLView$UNIFORM", ref java_class_handle);
				}
			}

			/// <summary>
			/// Points at the UNIFORM Java class, paired with ThresholdType returning
			/// typeof(UNIFORM).
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (UNIFORM); }
			}

			/// <summary>
			/// Only the runtime creates these wrappers, when it converts a Java UNIFORM reference
			/// into a managed object.
			/// </summary>
			internal UNIFORM (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}

	}
}
