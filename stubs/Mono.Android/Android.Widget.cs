// Stand-in for Xamarin.Android's Android.Widget, Android.Text and Android.Database.DataSetObserver:
// widgets keep their state in memory and raise Android's events (Text raises TextChanged, a click
// raises Click, Check raises CheckedChange, a list tap raises ItemClick). Lists make a row view for
// every item through their adapter; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
		}
		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}
}

namespace Android.Database
{
	public class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }
	public enum ScrollState { Idle = 0 }

	public class Toast : Java.Lang.Object
	{
		readonly string text;
		Toast(string text) { this.text = text; }
		/// <summary>
		/// The duration is ignored and Show only prints the text; Android shows it on screen for a
		/// short or long time.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId));
		public void Show() => DeviceHost.Print("toast: " + text);
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int Year { get; private set; }
		public int Month { get; private set; }
		public int DayOfMonth { get; private set; }
		internal void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int Hour { get; internal set; }
		public int Minute { get; internal set; }
	}

	public class TextView : View
	{
		string text = "";
		IOnEditorActionListener editorListener;

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string Text
		{
			get => text;
			set
			{
				int before = text.Length;
				text = value ?? "";
				TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
			}
		}
		public string Hint { get; set; }
		public string Error { get; set; }
		// The keyboard's action key: the one that imeOptions names (actionGo, actionNext), else Done.
		public ImeAction ImeOptions { get; set; } = ImeAction.Done;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public int Length() => text.Length;
		public void SetText(int resid) => Text = Android.Content.Res.Resources.Instance.GetString(resid);
		/// <summary>
		/// Ignored here; Android applies the text style resource.
		/// </summary>
		public void SetTextAppearance(Context context, int resId) { }
		public void SetOnEditorActionListener(IOnEditorActionListener l) => editorListener = l;

		// The user pressed the action key: the editor listener hears of it, then EditorAction unless the listener handled it.
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			if (editorListener != null && editorListener.OnEditorAction(this, actionCode, null)) return;
			EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode));
		}

		internal override void Apply(XmlAttributes a)
		{
			base.Apply(a);
			if (a.Text("text") is string t) text = t;
			Hint = a.Text("hint");
			if (Enum.TryParse(a["imeOptions"]?.Replace("action", ""), true, out ImeAction action)) ImeOptions = action;
		}

		public interface IOnEditorActionListener : IJavaObject
		{
			bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e);
		}

		public class EditorActionEventArgs : EventArgs
		{
			internal EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
			public ImeAction ActionId { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Moves no cursor, unlike Android's EditText.
		/// </summary>
		public void SetSelection(int start, int stop) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class CompoundButton : Button
	{
		bool isChecked;
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value) return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				if (value && Parent is RadioGroup group) group.Checked(this);
			}
		}
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		internal virtual void Toggle() => Checked = !Checked;
		/// <summary>
		/// Answers true even when no Click handler is attached; Android's CompoundButton returns
		/// whether a click listener ran.
		/// </summary>
		public override bool PerformClick() { Toggle(); base.PerformClick(); return true; }
		internal override void Apply(XmlAttributes a) { base.Apply(a); isChecked = a["checked"] == "true"; }

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override void Toggle() { if (!Checked) Checked = true; }
	}

	public class RadioGroup : LinearLayout
	{
		int checkedId = -1;
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public void Check(int id)
		{
			if (id == checkedId) return;
			if (id != -1 && FindViewById(id) is CompoundButton b) { b.Checked = true; return; }
			Checked(null);
		}

		internal void Checked(CompoundButton button)
		{
			for (int i = 0; i < ChildCount; i++)
				if (GetChildAt(i) is CompoundButton other && other != button) other.Checked = false;
			checkedId = button?.Id ?? -1;
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, checkedId));
		}

		public override void AddView(View child, int index)
		{
			base.AddView(child, index);
			if (child is CompoundButton b && b.Checked) Checked(b);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(RadioGroup group, int checkedId) { Group = group; CheckedId = checkedId; }
			public RadioGroup Group { get; }
			public int CheckedId { get; }
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Drawable Drawable { get; private set; }
		public void SetImageResource(int resId) => Drawable = Android.Content.Res.Resources.Instance.GetDrawable(resId);
		public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);
		/// <summary>
		/// Both setters are ignored here; Android applies the scale type and the height limit.
		/// </summary>
		public void SetScaleType(ScaleType scaleType) { }
		public void SetMaxHeight(int maxHeight) { }

		public sealed class ScaleType : Java.Lang.Object
		{
			public static readonly ScaleType CenterCrop = new ScaleType();
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	// ---- adapters ----
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}
	public interface IListAdapter : IAdapter { }
	public interface ISpinnerAdapter : IAdapter { }

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public virtual int GetItemViewType(int position) => 0;
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public void RegisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Add(observer); }
		public void UnregisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Remove(observer); }
		public virtual void NotifyDataSetChanged()
		{
			List<DataSetObserver> all;
			lock (observers) all = observers.ToList();
			foreach (var o in all) o.OnChanged();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Boxed.Wrap(this[position]);
	}

	public class ArrayAdapter : BaseAdapter
	{
		readonly Context context;
		readonly int resource;
		readonly List<Java.Lang.Object> items;
		internal ArrayAdapter(Context context, int resource, IEnumerable<string> items)
		{
			this.context = context; this.resource = resource;
			this.items = items.Select(i => (Java.Lang.Object)i).ToList();
		}
		public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
			=> new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId));
		/// <summary>
		/// Ignored; Android uses this layout for the drop-down rows.
		/// </summary>
		public void SetDropDownViewResource(int resource) { }
		public override int Count => items.Count;
		public override Java.Lang.Object GetItem(int position) => items[position];
		public override long GetItemId(int position) => position;
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A row whose root is not a TextView gets its text put into its text1 child, whereas
			// Android's ArrayAdapter made this way throws unless the root is a TextView.
			var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
			((view as TextView) ?? view.FindViewById<TextView>(Android.Resource.Id.Text1)).Text = items[position]?.ToString();
			return view;
		}
	}

	public interface IExpandableListAdapter : IJavaObject
	{
		int GroupCount { get; }
		int GetChildrenCount(int groupPosition);
		long GetChildId(int groupPosition, int childPosition);
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();
		public abstract int GroupCount { get; }
		public abstract bool HasStableIds { get; }
		public abstract int GetChildrenCount(int groupPosition);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);
		public void RegisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Add(observer); }
		public virtual void NotifyDataSetChanged()
		{
			List<DataSetObserver> all;
			lock (observers) all = observers.ToList();
			foreach (var o in all) o.OnChanged();
		}
	}

	// ---- adapter views ----
	public abstract class AdapterView : ViewGroup
	{
		readonly List<View> rows = new List<View>();
		readonly List<int> rowTypes = new List<int>();
		readonly Observer observer;
		IAdapter watched;
		int dirty;

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { observer = new Observer(this); }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public View EmptyView { get; set; }

		internal abstract IAdapter Items { get; }
		internal virtual IEnumerable<int> Shown(int count) => Enumerable.Range(0, count);

		// A new adapter brings its own rows: none of the old adapter's are reused (Android clears its recycler).
		internal void Watch(IAdapter adapter)
		{
			if (adapter != watched) { foreach (var r in rows) r.Parent = null; rows.Clear(); rowTypes.Clear(); }
			watched?.UnregisterDataSetObserver(observer);
			(watched = adapter)?.RegisterDataSetObserver(observer);
			Changed();
		}
		internal void WatchExpandable(IExpandableListAdapter adapter) { adapter?.RegisterDataSetObserver(observer); Changed(); }

		// Data changed: the rows are made again on the main thread, as Android lays out on its next pass.
		internal void Changed() { if (Interlocked.Exchange(ref dirty, 1) == 0) DeviceHost.Post(EnsureLayout); }

		internal void EnsureLayout()
		{
			if (Interlocked.Exchange(ref dirty, 0) == 0) return;
			var adapter = Items;
			int count = adapter?.Count ?? 0;
			var old = rows.ToList();
			var oldTypes = rowTypes.ToList();
			foreach (var r in rows) r.Parent = null;
			rows.Clear(); rowTypes.Clear();
			foreach (int i in Shown(count))
			{
				int type = adapter.GetItemViewType(i);
				// The row that sat at the same index is reused when its view type matches;
				// Android's recycler instead hands back any scrapped row of that type.
				var convert = rows.Count < old.Count && oldTypes[rows.Count] == type ? old[rows.Count] : null;
				var row = adapter.GetView(i, convert, this);
				if (row.Parent is ViewGroup g && g != this) g.RemoveView(row);
				row.Parent = this;
				rows.Add(row); rowTypes.Add(type);
			}
			if (EmptyView != null)
			{
				EmptyView.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;
				Visibility = count == 0 ? ViewStates.Gone : ViewStates.Visible;
			}
			LaidOut(count);
		}
		internal virtual void LaidOut(int count) { }

		public override int ChildCount { get { EnsureLayout(); return rows.Count; } }
		public override View GetChildAt(int index) => index >= 0 && index < ChildCount ? rows[index] : null;

		internal bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null) return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		/// <summary>
		/// The id passed on is the position itself, not the adapter's item id that Android gives.
		/// </summary>
		internal void Selected(int position) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(0), position, position));

		// The user taps (or long-taps) the item at a position.
		internal virtual void Tap(int position, bool longTap)
		{
			EnsureLayout();
			var adapter = Items;
			if (adapter == null || position < 0 || position >= adapter.Count) throw new ArgumentOutOfRangeException(nameof(position), "no item " + position);
			var row = GetChildAt(position);
			long id = adapter.GetItemId(position);
			if (!longTap) PerformItemClick(row, position, id);
			else ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(true, this, row, position, id));
		}

		sealed class Observer : DataSetObserver
		{
			readonly AdapterView owner;
			public Observer(AdapterView owner) { this.owner = owner; }
			public override void OnChanged() => owner.Changed();
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemLongClickEventArgs : ItemClickEventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
			public bool Handled { get; set; }
		}

		public class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public abstract T Adapter { get; set; }
		internal override IAdapter Items => Adapter;
	}

	public class AbsListView : AdapterView<IListAdapter>
	{
		/// <summary>
		/// The screen is taken to hold ten rows whatever the list's height; on Android the count
		/// depends on the laid-out row and list sizes.
		/// </summary>
		internal const int VisibleRows = 10;
		IListAdapter adapter;
		IOnScrollListener scrollListener;
		int first;

		public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public override IListAdapter Adapter { get => adapter; set { adapter = value; first = 0; Watch(value); } }
		public int FirstVisiblePosition => first;
		public int LastVisiblePosition => Math.Min(first + VisibleRows, Items?.Count ?? 0) - 1;

		public void SetOnScrollListener(IOnScrollListener l) { scrollListener = l; Scrolled(Items?.Count ?? 0); }
		public void SetSelection(int position) => ScrollTo(position);
		public void SmoothScrollToPositionFromTop(int position, int offset)
		{
			ScrollTo(position);
			// The offset is ignored and the list jumps at once, reporting only the idle state;
			// Android animates the scroll and places the item offset pixels from the top.
			scrollListener?.OnScrollStateChanged(this, ScrollState.Idle);
		}

		void ScrollTo(int position) { first = Math.Max(0, position); Scrolled(Items?.Count ?? 0); }

		// The screen shows VisibleRows rows from the first visible one; listeners hear of it as on a phone.
		void Scrolled(int count)
		{
			first = Math.Max(0, Math.Min(first, count - VisibleRows));
			scrollListener?.OnScroll(this, first, Math.Min(VisibleRows, count - first), count);
		}
		internal override void LaidOut(int count) => Scrolled(count);

		internal override void Tap(int position, bool longTap)
		{
			if (position < first || position >= first + VisibleRows) ScrollTo(position - VisibleRows + 1);
			base.Tap(position, longTap);
		}

		public interface IOnScrollListener : IJavaObject
		{
			void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
			void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context, null) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// defStyle is dropped here, while Android applies that style.
		/// </summary>
		public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
	}

	public class GridView : AbsListView
	{
		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	// Rows are the groups with the children of the expanded ones, in order; a tap on a child raises ChildClick.
	public class ExpandableListView : ListView
	{
		readonly HashSet<int> expanded = new HashSet<int>();
		IExpandableListAdapter expandable;
		public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ChildClickEventArgs> ChildClick;
		public void SetAdapter(IExpandableListAdapter adapter) { expandable = adapter; WatchExpandable(adapter); }
		public bool ExpandGroup(int groupPos) { bool added = expanded.Add(groupPos); Changed(); return added; }
		internal override IAdapter Items => expandable == null ? null : new Flat(this);

		List<(int group, int child)> Positions()
		{
			var list = new List<(int, int)>();
			for (int g = 0; g < expandable.GroupCount; g++)
			{
				list.Add((g, -1));
				if (expanded.Contains(g))
					for (int c = 0; c < expandable.GetChildrenCount(g); c++) list.Add((g, c));
			}
			return list;
		}

		internal override void Tap(int position, bool longTap)
		{
			var (g, c) = Positions()[position];
			var row = GetChildAt(position);
			if (c < 0) { if (!expanded.Remove(g)) expanded.Add(g); Changed(); return; }
			ChildClick?.Invoke(this, new ChildClickEventArgs(false, this, row, g, c, expandable.GetChildId(g, c)));
		}

		sealed class Flat : BaseAdapter
		{
			readonly ExpandableListView list;
			readonly List<(int group, int child)> positions;
			public Flat(ExpandableListView list) { this.list = list; positions = list.Positions(); }
			public override int Count => positions.Count;
			public override Java.Lang.Object GetItem(int position) => null;
			public override long GetItemId(int position) => position;
			public override int GetItemViewType(int position) => positions[position].child < 0 ? 0 : 1;
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var (g, c) = positions[position];
				var a = list.expandable;
				return c < 0 ? a.GetGroupView(g, list.expanded.Contains(g), convertView, parent)
					: a.GetChildView(g, c, c == a.GetChildrenCount(g) - 1, convertView, parent);
			}
		}

		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{
				Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
			}
			public bool Handled { get; set; }
			public ExpandableListView Parent { get; }
			public View ClickedView { get; }
			public int GroupPosition { get; }
			public int ChildPosition { get; }
			public long Id { get; }
		}
	}

	// Shows its selected item; choosing another raises ItemSelected (as Android does after layout).
	public class Spinner : AdapterView<ISpinnerAdapter>
	{
		ISpinnerAdapter adapter;
		int selected = -1, notified = -1;
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public override ISpinnerAdapter Adapter
		{
			get => adapter;
			set { adapter = value; selected = value != null && value.Count > 0 ? 0 : -1; notified = -1; Watch(value); }
		}
		public int SelectedItemPosition => selected;
		public Java.Lang.Object SelectedItem => selected >= 0 && adapter != null && selected < adapter.Count ? adapter.GetItem(selected) : null;
		public void SetSelection(int position) { selected = position; Changed(); }

		internal override IEnumerable<int> Shown(int count)
		{
			if (selected >= count) selected = count - 1;
			if (selected < 0 && count > 0) selected = 0;
			return selected >= 0 ? new[] { selected } : Array.Empty<int>();
		}
		internal override void LaidOut(int count)
		{
			if (selected != notified && selected >= 0) { notified = selected; Selected(selected); }
		}
		internal override void Tap(int position, bool longTap)
		{
			if (adapter == null || position < 0 || position >= adapter.Count) throw new ArgumentOutOfRangeException(nameof(position), "no item " + position);
			SetSelection(position);
			EnsureLayout();
		}
	}
}
