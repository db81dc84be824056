// Stand-in for the Android Support Library v4: support fragments hosted by a FragmentActivity, which
// runs their lifecycle and options menus with its own; the ViewPager that shows the current page's
// fragment as its child; SwipeRefreshLayout, whose tap is the user's pull.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class Fragment : Java.Lang.Object
	{
		public Fragment() { }

		public FragmentActivity Activity { get; internal set; }
		public View View { get; internal set; }
		public bool HasOptionsMenu { get; set; }
		public Android.Content.Res.Resources Resources => Activity.Resources;
		public string GetString(int resId) => Activity.GetString(resId);
		public void StartActivity(Intent intent) => Activity.StartActivity(intent);

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		// Resumed from just before OnResume until just after OnPause, as the support library keeps it.
		public bool IsResumed { get; private set; }
		internal void Resume() { IsResumed = true; OnResume(); }
		internal void Pause() { OnPause(); IsResumed = false; }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
	}

	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager fragments;
		internal bool Resumed;
		public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this);

		protected override void OnPostResume()
		{
			base.OnPostResume();
			Resumed = true;
			fragments?.Each(f => f.Resume());
		}

		protected override void OnPause()
		{
			if (Resumed) fragments?.Each(f => f.Pause());
			Resumed = false;
			base.OnPause();
		}

		// The activity's menu, then the items of its fragments that have one.
		public override bool OnCreatePanelMenu(int featureId, IMenu menu)
		{
			bool show = base.OnCreatePanelMenu(featureId, menu);
			fragments?.Each(f => { if (f.HasOptionsMenu) { f.OnCreateOptionsMenu(menu, MenuInflater); show = true; } });
			return show;
		}

		public override bool OnMenuItemSelected(int featureId, IMenuItem item)
			=> base.OnMenuItemSelected(featureId, item) || fragments != null && fragments.Added.Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item));
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity activity;
		internal readonly List<Fragment> Added = new List<Fragment>();
		internal FragmentManager(FragmentActivity activity) { this.activity = activity; }
		internal void Each(Action<Fragment> action) { foreach (var f in Added.ToList()) action(f); }

		// The fragment's view (made once, with the activity's inflater) goes into the container; it resumes if the activity is resumed.
		internal void Attach(Fragment fragment, ViewGroup container)
		{
			if (fragment.View == null)
			{
				fragment.Activity = activity;
				fragment.View = fragment.OnCreateView(activity.LayoutInflater, container, null) ?? new FrameLayout(activity);
			}
			Added.Add(fragment);
			container.AddView(fragment.View);
			if (activity.Resumed) fragment.Resume();
			activity.InvalidateOptionsMenu();
		}

		internal void Detach(Fragment fragment, ViewGroup container)
		{
			if (!Added.Remove(fragment)) return;
			if (activity.Resumed) fragment.Pause();
			container.RemoveView(fragment.View);
			activity.InvalidateOptionsMenu();
		}
	}

	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager fm;
		protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public FragmentPagerAdapter(FragmentManager fm) { this.fm = fm; }

		public abstract Fragment GetItem(int position);

		internal override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			// GetItem is called each time a page is shown here, whereas the support library's
			// FragmentPagerAdapter reuses the fragment it already made for that position.
			var fragment = GetItem(position);
			fm.Attach(fragment, container);
			return fragment;
		}

		internal override void DestroyItem(ViewGroup container, int position, Java.Lang.Object item) => fm.Detach((Fragment)item, container);
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		protected PagerAdapter() { }
		protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract int Count { get; }
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
		internal abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
		internal abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object item);
	}

	// Shows one page at a time: the current item's page is its only child.
	public class ViewPager : ViewGroup
	{
		PagerAdapter adapter;
		Java.Lang.Object page;
		int current, shown = -1;

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public event EventHandler<PageSelectedEventArgs> PageSelected;
		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}

		public PagerAdapter Adapter
		{
			get => adapter;
			set
			{
				Hide();
				adapter = value;
				current = 0;
				Populate();
			}
		}

		public int CurrentItem { get => current; set => SetCurrentItem(value, true); }

		/// <summary>
		/// The smoothScroll argument is ignored here: the page is swapped at once, where the
		/// support library animates the scroll when it is true.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count == 0) return;
			item = Math.Max(0, Math.Min(item, adapter.Count - 1));
			if (item == current && shown == item) return;
			current = item;
			Populate();
			PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
		}

		/// <summary>
		/// This stub takes every touch and never intercepts one, so a swipe does not change the
		/// page, unlike the support library's ViewPager, which pages on a drag.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e) => true;
		public override bool OnInterceptTouchEvent(MotionEvent ev) => false;

		/// <summary>
		/// Only the current page is instantiated in this stub, unlike the support library, which by
		/// default also keeps the page on each side of it.
		/// </summary>
		void Populate()
		{
			if (page != null && shown == current) return;
			Hide();
			if (adapter == null || current >= adapter.Count) return;
			page = adapter.InstantiateItem(this, current);
			shown = current;
		}

		void Hide()
		{
			if (page != null) adapter.DestroyItem(this, shown, page);
			page = null;
			shown = -1;
		}
	}
}

namespace Android.Support.V4.Widget
{
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler Refresh;
		public bool Refreshing { get; set; }
		/// <summary>
		/// An empty body: the colours are dropped, unlike the support library, which uses them for
		/// the refresh spinner.
		/// </summary>
		public void SetColorScheme(int colorRes1, int colorRes2, int colorRes3, int colorRes4) { }

		// A tap stands for the pull: the spinner shows and Refresh is raised.
		public override bool PerformClick()
		{
			if (!Enabled || Refresh == null) return base.PerformClick();
			Refreshing = true;
			Refresh(this, EventArgs.Empty);
			return true;
		}
	}
}
