/*
 * A ViewPager whose swipe paging can be switched off. When Swipe is false, both touch handling and
 * interception return false. Touches then reach the child views and the page cannot be dragged.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Torvotor.App.Android.Adapters.ViewPager
{
	public class TorvotorViewPager : global::Android.Support.V4.View.ViewPager
	{
		protected TorvotorViewPager(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public TorvotorViewPager(Context context) : base(context)
		{
		}

		public TorvotorViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			return Swipe && base.OnTouchEvent (e);
		}

		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			return Swipe && base.OnInterceptTouchEvent (ev);
		}

		/// <summary>
		/// Defaults to false, so swiping stays off until a caller sets Swipe to true.
		/// </summary>
		private bool swipe;
		public bool Swipe
		{
			get {return  swipe;}
			set { swipe = value;}
		}
}
}
