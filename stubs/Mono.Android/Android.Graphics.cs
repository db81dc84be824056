// Stand-in for Xamarin.Android's Android.Graphics (and Drawables): bitmaps, canvas and paint hand on
// to SkiaSharp. Also Android.Opengl and javax.microedition.khronos (GL10, EGL): plain, no GPU work.
using System;
using System.Globalization;
using System.IO;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
	public struct Color
	{
		readonly uint argb;
		public Color(int argb) { this.argb = (uint)argb; }
		public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
		internal SKColor Sk => new SKColor(argb);

		// #RGB, #ARGB, #RRGGBB or #AARRGGBB.
		public static Color ParseColor(string colorString)
		{
			// Unlike Android's parseColor, the leading # is optional here, three- and four-digit
			// forms are expanded (#ABC becomes FFAABBCC), and colour names such as red are not
			// known, so they throw.
			var hex = colorString?.Trim().TrimStart('#') ?? "";
			if (hex.Length is 3 or 4) hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
			if (hex.Length == 6) hex = "FF" + hex;
			if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
				throw new Java.Lang.IllegalArgumentException("Unknown color: " + colorString);
			return new Color((int)v);
		}
		public override string ToString() => "#" + argb.ToString("X8");
	}

	public class Bitmap : Java.Lang.Object
	{
		internal readonly SKBitmap Sk;
		internal Bitmap(SKBitmap sk) { Sk = sk; }
		public int Width => Sk.Width;
		public int Height => Sk.Height;

		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
		// The part of the source that x, y, width and height name, drawn through the matrix.
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			// filter is ignored here, and the source is drawn with SkiaSharp's default sampling;
			// Android filters the source when the matrix does more than translate.
			var bounds = m.Sk.MapRect(SKRect.Create(width, height));
			var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), SKColorType.Rgba8888, SKAlphaType.Premul);
			using (var canvas = new SKCanvas(result))
			{
				canvas.Translate(-bounds.Left, -bounds.Top);
				canvas.Concat(m.Sk);
				canvas.DrawBitmap(source.Sk, SKRect.Create(x, y, width, height), SKRect.Create(width, height));
			}
			return new Bitmap(result);
		}
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
			new Bitmap(src.Sk.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest)));
		/// <summary>
		/// config and isMutable are ignored here, so the copy can always be written to; Android
		/// makes an immutable copy when isMutable is false.
		/// </summary>
		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Sk.Copy());
		public void EraseColor(Color c) => Sk.Erase(c.Sk);
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			using var data = Sk.Encode(format.Sk, quality);
			if (data == null) return false;
			data.SaveTo(stream);
			return true;
		}
		protected override void Dispose(bool disposing) { if (disposing) Sk.Dispose(); }

		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			internal readonly SKEncodedImageFormat Sk;
			CompressFormat(SKEncodedImageFormat f) { Sk = f; }
			public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
			public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
		}
	}

	public static class BitmapFactory
	{
		static Bitmap Of(SKBitmap sk) => sk == null ? null : new Bitmap(sk);
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Of(SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length)));
		public static Bitmap DecodeStream(Stream stream) => Of(SKBitmap.Decode(stream));
	}

	public class Matrix : Java.Lang.Object
	{
		internal SKMatrix Sk = SKMatrix.Identity;
		public bool PostRotate(float degrees) { Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
	}

	public class Rect : Java.Lang.Object
	{
		internal readonly SKRect Sk;
		public Rect(int left, int top, int right, int bottom) { Sk = new SKRect(left, top, right, bottom); }
	}

	public class Xfermode : Java.Lang.Object
	{
		internal SKBlendMode Mode;
	}

	public class PorterDuffXfermode : Xfermode
	{
		public PorterDuffXfermode(PorterDuff.Mode mode) { Mode = mode.Sk; }
	}

	public class PorterDuff : Java.Lang.Object
	{
		public sealed class Mode : Java.Lang.Object
		{
			internal readonly SKBlendMode Sk;
			Mode(SKBlendMode m) { Sk = m; }
			public static readonly Mode SrcIn = new Mode(SKBlendMode.SrcIn);
		}
	}

	public class Paint : Java.Lang.Object
	{
		internal readonly SKPaint Sk = new SKPaint();
		public bool AntiAlias { get => Sk.IsAntialias; set => Sk.IsAntialias = value; }
		public bool FilterBitmap { get; set; }
		public bool Dither { get; set; }
		public Color Color { get => new Color((int)(uint)Sk.Color); set => Sk.Color = value.Sk; }
		public int Alpha { get => Sk.Color.Alpha; set => Sk.Color = Sk.Color.WithAlpha((byte)value); }
		public float StrokeWidth { get => Sk.StrokeWidth; set => Sk.StrokeWidth = value; }
		public void SetStyle(Style style) => Sk.Style = style.Sk;
		public Xfermode SetXfermode(Xfermode xfermode) { Sk.BlendMode = xfermode?.Mode ?? SKBlendMode.SrcOver; return xfermode; }
		protected override void Dispose(bool disposing) { if (disposing) Sk.Dispose(); }

		public sealed class Style : Java.Lang.Object
		{
			internal readonly SKPaintStyle Sk;
			Style(SKPaintStyle s) { Sk = s; }
			public static readonly Style Stroke = new Style(SKPaintStyle.Stroke);
		}
	}

	public class Canvas : Java.Lang.Object
	{
		readonly SKCanvas sk;
		public Canvas(Bitmap bitmap) { sk = new SKCanvas(bitmap.Sk); }
		static SKSamplingOptions Sampling(Paint p) => p != null && p.FilterBitmap ? new SKSamplingOptions(SKFilterMode.Linear) : SKSamplingOptions.Default;
		public void DrawARGB(int a, int r, int g, int b) => sk.DrawColor(new SKColor((byte)r, (byte)g, (byte)b, (byte)a), SKBlendMode.SrcOver);
		public void DrawCircle(float cx, float cy, float radius, Paint paint) => sk.DrawCircle(cx, cy, radius, paint.Sk);
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			using var image = SKImage.FromBitmap(bitmap.Sk);
			sk.DrawImage(image, left, top, Sampling(paint), paint?.Sk);
		}
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
			using var image = SKImage.FromBitmap(bitmap.Sk);
			sk.DrawImage(image, src.Sk, dst.Sk, Sampling(paint), paint?.Sk);
		}
		protected override void Dispose(bool disposing) { if (disposing) sk.Dispose(); }
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		internal int ResourceId;
	}

	public class BitmapDrawable : Drawable
	{
		internal BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
	}

	public class ColorDrawable : Drawable
	{
		internal ColorDrawable(Color color) { Color = color; }
		public Color Color { get; }
	}
}

namespace Android.Opengl
{
	// A GL surface with no GPU: the renderer is never called.
	public class GLSurfaceView : Android.Views.View
	{
		protected GLSurfaceView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public interface IRenderer : IJavaObject
		{
			void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10 gl);
			void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height);
			void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config);
		}
	}
}

namespace Javax.Microedition.Khronos.Opengles
{
	public interface IGL10 : IJavaObject { }
}

namespace Javax.Microedition.Khronos.Egl
{
	public class EGLConfig : Java.Lang.Object
	{
		protected EGLConfig(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}
