/*
 * An ImageView that draws its picture as a circle. OnDraw copies the drawable's bitmap and scales
 * it to a square as wide as the view. getCroppedBitmap then draws a filled circle and paints the
 * bitmap over it with SrcIn, which keeps only the pixels inside the circle. base.OnDraw is never
 * called, so only this circular version appears.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Torvotor.App.Android.Controls
{
	public class RoundedImageView : ImageView
	{

		protected RoundedImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public RoundedImageView(Context context) : base(context)
		{
		}

		public RoundedImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public RoundedImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		protected override void OnDraw (Canvas canvas)
		{
		    try 
            {
                var drawable = this.Drawable;

                // A view with no size or no image has nothing to draw.
                if (drawable == null || this.Width == 0 || this.Height == 0) {
                    return;
                }

                // A drawable that is not a BitmapDrawable fails this cast; the catch below
                // swallows it, and nothing is drawn.
                var b = ((BitmapDrawable)drawable).Bitmap;
                var bitmap = b.Copy (Bitmap.Config.Argb8888, true);

                int w = Width;
                int h = Height;

                // Width alone sets the square's side, so in a view taller than wide the circle
                // fills only the top part.
                var roundBitmap = getCroppedBitmap (bitmap, w);
                canvas.DrawBitmap (roundBitmap, 0, 0, null);
            } catch (Exception ) {
            }
		}

		public static Bitmap getCroppedBitmap (Bitmap bmp, int radius)
		{
			Bitmap sbmp;

			if (bmp.Width != radius || bmp.Height != radius) {
				sbmp = Bitmap.CreateScaledBitmap(bmp, radius, radius, false);
			} else {
				sbmp = bmp;
			}

			Bitmap output = Bitmap.CreateBitmap (sbmp.Width,
                sbmp.Height, Bitmap.Config.Argb8888);
			Canvas canvas = new Canvas (output);

			Paint paint = new Paint ();
			Rect rect = new Rect (0, 0, sbmp.Width, sbmp.Height);

			paint.AntiAlias = true;
			paint.FilterBitmap = true;
			paint.Dither = true;
			// Starts fully transparent, so the area outside the circle stays clear.
			canvas.DrawARGB (0, 0, 0, 0);
			paint.Color = Color.ParseColor ("#BAB399");
			canvas.DrawCircle (sbmp.Width/2+0.7f, sbmp.Height/2+0.7f,
				sbmp.Width/2-0.8f, paint);
			// With SrcIn, the bitmap's pixels are kept only where the circle was painted, so the
			// circle's colour matters only through its alpha.
			paint.SetXfermode (new PorterDuffXfermode (PorterDuff.Mode.SrcIn));
			canvas.DrawBitmap (sbmp, rect, rect, paint);

			return output;
		}
}
}
