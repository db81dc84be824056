/*
 * Image view that forces its measured height to equal its measured width, so it lays out as a
 * square whatever height the parent offers.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Torvotor.App.Android.Controls
{
	public class SquareImageView : ImageView
	{
		public SquareImageView(Context context) 
            : base(context) { }

		public SquareImageView(Context context, IAttributeSet attrs) 
            : base(context, attrs) { }

		public SquareImageView(Context context, IAttributeSet attrs, int defStyle) 
            : base(context, attrs, defStyle) { }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			// The base measure runs first to get the width the parent allows, and that width is
			// then reused as the height.
			base.SetMeasuredDimension(base.MeasuredWidth, base.MeasuredWidth);
		}
	}
}
