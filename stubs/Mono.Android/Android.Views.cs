// Stand-in for Xamarin.Android's Android.Views and Android.Views.InputMethods: views keep their state in
// memory and raise the events Android raises; LayoutInflater and MenuInflater read the app's
// Resources/layout and Resources/menu XML. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum WindowFeatures { NoTitle = 1, ActionBar = 8 }
	[Flags] public enum WindowManagerFlags { KeepScreenOn = 0x80, ShowWhenLocked = 0x80000, TurnScreenOn = 0x200000, DismissKeyguard = 0x400000 }
	[Flags] public enum SoftInput { StateHidden = 2, AdjustPan = 0x20 }

	public interface IViewParent : IJavaObject { }

	// A touch: the finger goes down or up at a time (milliseconds).
	public class MotionEvent : Java.Lang.Object
	{
		internal MotionEvent(bool up, long eventTime) { Up = up; EventTime = eventTime; }
		internal bool Up { get; }
		internal long EventTime { get; }
	}
	public class KeyEvent : Java.Lang.Object { }

	public class View : Java.Lang.Object
	{
		internal static View Focused;
		Dictionary<int, Java.Lang.Object> keyedTags;
		ViewStates visibility;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { if (attrs is XmlAttributes a) Apply(a); }
		public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context Context { get; }
		public int Id { get; set; } = -1;
		public Java.Lang.Object Tag { get; set; }
		public IViewParent Parent { get; internal set; }
		public virtual ViewStates Visibility { get => visibility; set => visibility = value; }
		public virtual bool Enabled { get; set; } = true;
		/// <summary>
		/// Top, Width and Height stay 0 here, whereas Android reports the laid-out position and
		/// size.
		/// </summary>
		public int Top => 0;
		public int Width => 0;
		public int Height => 0;
		public int MeasuredWidth { get; private set; }
		Drawable background;
		public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		/// <summary>
		/// A new token object is made on every read, and the only check is whether the view has a
		/// parent; Android hands back the token of the window the view is attached to, and null
		/// when it is detached.
		/// </summary>
		public IBinder WindowToken => Parent == null ? null : new Token();
		sealed class Token : Java.Lang.Object, IBinder { }

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public virtual bool PerformClick()
		{
			if (Click == null) return false;
			Click(this, EventArgs.Empty);
			return true;
		}
		public virtual bool PerformLongClick()
		{
			if (LongClick == null) return false;
			var e = new LongClickEventArgs(true);
			LongClick(this, e);
			return e.Handled;
		}

		public void SetTag(int key, Java.Lang.Object tag) => (keyedTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
		public Java.Lang.Object GetTag(int key) => keyedTags != null && keyedTags.TryGetValue(key, out var t) ? t : null;

		public View FindViewById(int id) => id == -1 ? null : Find(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		internal virtual View Find(int id) => Id == id ? this : null;

		public bool Post(Action action) { DeviceHost.Post(action); return true; }
		/// <summary>
		/// Always succeeds and only records the view in Focused; Android refuses views that cannot
		/// take focus.
		/// </summary>
		public bool RequestFocus() { Focused = this; return true; }
		public bool CanScrollVertically(int direction) => false;

		public void SetBackgroundColor(Color color) => background = new ColorDrawable(color);
		public void SetBackgroundResource(int resid) => background = Android.Content.Res.Resources.Instance.GetDrawable(resid);
		public void SetBackgroundDrawable(Drawable d) => background = d;
		/// <summary>
		/// Padding is ignored in this stub.
		/// </summary>
		public void SetPadding(int left, int top, int right, int bottom) { }

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
		/// <summary>
		/// Only the width is kept; Android records both measured dimensions.
		/// </summary>
		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) => MeasuredWidth = measuredWidth;
		protected virtual void OnDraw(Canvas canvas) { }
		public virtual bool OnTouchEvent(MotionEvent e) => false;

		internal View Root => Parent is View p ? p.Root : this;

		// The attributes every view reads: id, visibility, enabled.
		internal virtual void Apply(XmlAttributes a)
		{
			if (a["id"] is string id) Id = XmlAttributes.IdOf(id);
			Visibility = a["visibility"] switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
			if (a["enabled"] == "false") Enabled = false;
		}
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();
		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual int ChildCount => children.Count;
		public virtual View GetChildAt(int index) => index >= 0 && index < ChildCount ? children[index] : null;
		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
			children.Insert(index < 0 ? children.Count : index, child);
			child.Parent = this;
		}
		public virtual void RemoveView(View view) { if (children.Remove(view)) view.Parent = null; }
		public virtual void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); }
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		internal override View Find(int id)
		{
			if (Id == id) return this;
			for (int i = 0; i < ChildCount; i++)
				if (GetChildAt(i)?.Find(id) is View v) return v;
			return null;
		}
	}

	public class Window : Java.Lang.Object
	{
		internal Window(Context context) { DecorView = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content }; }
		public View DecorView { get; }
		/// <summary>
		/// Always true here, with no check; AddFlags below is ignored.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId) => true;
		public void AddFlags(WindowManagerFlags flags) { }
		internal void SetContent(View view)
		{
			var decor = (ViewGroup)DecorView;
			decor.RemoveAllViews();
			decor.AddView(view);
		}
	}

	// A down soon after the last up is a double tap, which the listener hears of.
	public class GestureDetector : Java.Lang.Object
	{
		const long DoubleTapTimeout = 300;
		readonly IOnGestureListener listener;
		MotionEvent lastUp;
		public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }
		public bool OnTouchEvent(MotionEvent e)
		{
			if (e.Up) { lastUp = e; return false; }
			bool doubleTap = lastUp != null && e.EventTime - lastUp.EventTime <= DoubleTapTimeout;
			lastUp = null;
			// Only double taps reach the listener, and only when it is a SimpleOnGestureListener;
			// Android's detector also reports single taps, long presses, scrolls and flings.
			return doubleTap && listener is SimpleOnGestureListener s && s.OnDoubleTap(e);
		}
		public interface IOnGestureListener : IJavaObject { }
		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDoubleTap(MotionEvent e) => false;
		}
	}

	// The attributes of one layout element, as the constructors of views receive them.
	sealed class XmlAttributes : Java.Lang.Object, IAttributeSet
	{
		internal const string Ns = "http://schemas.android.com/apk/res/android";
		readonly XElement element;
		public XmlAttributes(XElement element) { this.element = element; }
		public string GetAttributeValue(string namespaceURI, string name) => (string)element.Attribute(XName.Get(name, namespaceURI ?? ""));
		public string this[string name] => GetAttributeValue(Ns, name);
		public string Text(string name) => Android.Content.Res.Resources.Instance.Resolve(this[name]);

		// "@+id/name" -> Resource.Id.name; "@android:id/list" -> Android.Resource.Id.List.
		internal static int IdOf(string reference)
		{
			var name = reference.Substring(reference.IndexOf('/') + 1);
			return reference.Contains("android:")
				? Android.Content.Res.Resources.IdOf("Id", "android:" + string.Concat(name.Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1))))
				: Android.Content.Res.Resources.IdOf("Id", name);
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();
		readonly Context context;
		LayoutInflater(Context context) { this.context = context; }
		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			View view;
			// Any framework layout id (package 0x01) yields a bare TextView with id text1 instead
			// of the framework's own layout.
			if (resource >> 24 == 0x01)
				view = new Android.Widget.TextView(context) { Id = Android.Resource.Id.Text1 };
			else
			{
				var file = Android.Content.Res.Resources.FileOf("Layout", resource)
					?? throw new Android.Content.Res.Resources.NotFoundException("Layout resource ID #0x" + resource.ToString("x"));
				var top = XDocument.Load(file).Root;
				if (top.Name.LocalName == "merge")
				{
					foreach (var child in top.Elements()) if (Create(child, root) is View c) root.AddView(c);
					return root;
				}
				view = Create(top, root);
			}
			if (root != null && attachToRoot) { root.AddView(view); return root; }
			return view;
		}

		View Create(XElement e, ViewGroup parent)
		{
			var name = e.Name.LocalName;
			// Dropped here; on Android a requestFocus element gives its parent view focus.
			if (name == "requestFocus") return null;
			var attrs = new XmlAttributes(e);
			if (name == "include")
			{
				var layout = (string)e.Attribute("layout");
				var included = Inflate(Android.Content.Res.Resources.IdOf("Layout", layout.Substring(layout.IndexOf('/') + 1)), parent, false);
				if (included == parent) return null; // a <merge> layout: its views went into the parent
				if (attrs["id"] is string id) included.Id = XmlAttributes.IdOf(id);
				if (attrs["visibility"] != null) included.Visibility = attrs["visibility"] == "gone" ? ViewStates.Gone : attrs["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
				return included;
			}
			var view = (context as Activity)?.OnCreateView(parent, name, context, attrs) ?? Instantiate(name, attrs);
			if (view is ViewGroup group)
				foreach (var child in e.Elements())
					if (Create(child, group) is View c) group.AddView(c);
			return view;
		}

		View Instantiate(string name, XmlAttributes attrs)
		{
			var type = FindType(name, typeof(View));
			// Android throws an InflateException for an element with no view class; this stub logs
			// it and puts a FrameLayout in its place.
			if (type == null)
			{
				DeviceHost.Print($"device: no view class for layout element <{name}>: a FrameLayout stands in");
				return new Android.Widget.FrameLayout(context, attrs);
			}
			return (View)Activator.CreateInstance(type, context, attrs);
		}

		// Framework classes by short name, others by full name (C# or Java, as [Register] names it).
		internal static Type FindType(string name, Type baseType) => types.GetOrAdd(baseType.Name + ":" + name, key =>
		{
			var n = key.Substring(key.IndexOf(':') + 1);
			var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException x) { return x.Types.Where(t => t != null); } })
				.Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
			if (!n.Contains('.'))
				return all.FirstOrDefault(t => t.Assembly == typeof(View).Assembly && t.Name == n && t.Namespace is "Android.Widget" or "Android.Views");
			return all.FirstOrDefault(t => string.Equals(t.FullName, n, StringComparison.OrdinalIgnoreCase)
				|| t.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.').Replace('$', '.') == n);
		});
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		View ActionView { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		IMenuItem SetVisible(bool visible);
	}

	public interface IMenu : IJavaObject
	{
		void Clear();
		IMenuItem FindItem(int id);
		int Size();
		IMenuItem GetItem(int index);
	}

	sealed class Menu : Java.Lang.Object, IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		public void Clear() => Items.Clear();
		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
		public int Size() => Items.Count;
		public IMenuItem GetItem(int index) => Items[index];
	}

	sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		public int ItemId { get; set; }
		public View ActionView { get; set; }
		public Java.Lang.ICharSequence TitleFormatted { get; set; }
		public bool IsVisible { get; set; } = true;
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context context;
		internal MenuInflater(Context context) { this.context = context; }

		public void Inflate(int menuRes, IMenu menu)
		{
			var file = Android.Content.Res.Resources.FileOf("Menu", menuRes)
				?? throw new Android.Content.Res.Resources.NotFoundException("Menu resource ID #0x" + menuRes.ToString("x"));
			foreach (var e in XDocument.Load(file).Root.Descendants().Where(d => d.Name.LocalName == "item"))
			{
				var a = new XmlAttributes(e);
				var item = new MenuItem { ItemId = a["id"] is string id ? XmlAttributes.IdOf(id) : 0, IsVisible = a["visible"] != "false" };
				if (a.Text("title") is string title) item.TitleFormatted = new Java.Lang.String(title);
				var layout = a["actionLayout"] ?? e.Attributes().FirstOrDefault(x => x.Name.LocalName == "actionLayout")?.Value;
				if (layout != null)
					item.ActionView = LayoutInflater.From(context).Inflate(Android.Content.Res.Resources.IdOf("Layout", layout.Substring(layout.IndexOf('/') + 1)), null);
				((Menu)menu).Items.Add(item);
			}
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction { Go = 2, Next = 5, Done = 6 }
	[Flags] public enum HideSoftInputFlags { }

	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>
		/// Nothing is hidden here, unlike Android, which closes the soft keyboard; the answer only
		/// says whether a token was given.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
	}
}
