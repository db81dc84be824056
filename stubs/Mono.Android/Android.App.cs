// Stand-in for Xamarin.Android's Android.App: activities with their lifecycle on the DeviceHost's
// activity stack, the Application, services, fragments and dialogs that keep their state in memory
// so a host can print and answer them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }
	public enum StartCommandResult { Sticky = 1 }
	[Flags] public enum StartCommandFlags { }
	[Flags] public enum PendingIntentFlags { UpdateCurrent = 134217728 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Name { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Enabled { get; set; }
	}

	public class Application : Context
	{
		public Application() { }
		protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public static Context Context { get; internal set; }
		public virtual void OnCreate() { }
	}

	public abstract class Service : Context
	{
		public virtual void OnCreate() { }
		public abstract IBinder OnBind(Intent intent);
		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual void OnDestroy() { }
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		PendingIntent(Intent intent) { Intent = intent; }
		internal Intent Intent { get; }
		/// <summary>
		/// The request code and flags are ignored here, so each call makes a new pending intent;
		/// Android uses them to match, reuse or update an existing one.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
	}

	public class Notification : Java.Lang.Object
	{
		internal string Title, Text;
		internal PendingIntent ContentIntent;

		public class Builder : Java.Lang.Object
		{
			readonly Notification notification = new Notification();
			public Builder(Context context) { }
			public Builder SetContentTitle(string title) { notification.Title = title; return this; }
			public Builder SetContentText(string text) { notification.Text = text; return this; }
			/// <summary>
			/// The icon is dropped in this stub; Android refuses to post a notification that has no
			/// valid small icon.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
			/// <summary>
			/// Auto-cancel is ignored here; on Android it removes the notification when it is
			/// tapped.
			/// </summary>
			public Builder SetAutoCancel(bool autoCancel) => this;
			public Notification Build() => notification;
		}
	}

	// The status bar: posted notifications, one per id, until tapped.
	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly SortedDictionary<int, Notification> Posted = new SortedDictionary<int, Notification>();
		public void Notify(int id, Notification notification) { lock (Posted) Posted[id] = notification; }
	}

	public enum ActionBarNavigationMode { List = 1 }

	public class ActionBar : Java.Lang.Object
	{
		internal ActionBar(string title) { Title = title; }
		public string Title { get; set; }
		public void SetTitle(int resId) => Title = Android.Content.Res.Resources.Instance.GetString(resId);
		/// <summary>
		/// This and the three setters below do nothing in this stub; on Android they change what
		/// the action bar shows.
		/// </summary>
		public void SetIcon(int resId) { }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetDisplayUseLogoEnabled(bool useLogo) { }
		public void SetDisplayShowHomeEnabled(bool showHome) { }

		// List navigation: a spinner in the bar (android:list for the user) hands each choice to the listener.
		public ActionBarNavigationMode NavigationMode { get; set; }
		internal Spinner Navigation { get; private set; }
		public void SetListNavigationCallbacks(ISpinnerAdapter adapter, IOnNavigationListener callback)
		{
			Navigation = new Spinner(Application.Context, null) { Id = Android.Resource.Id.List, Adapter = adapter };
			Navigation.ItemSelected += (s, e) => callback.OnNavigationItemSelected(e.Position, e.Id);
		}
		public void SetSelectedNavigationItem(int position) => Navigation?.SetSelection(position);

		public interface IOnNavigationListener : IJavaObject
		{
			bool OnNavigationItemSelected(int itemPosition, long itemId);
		}
	}

	public class Activity : Context
	{
		enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
		State state;
		bool menuMade;
		Result resultCode = Result.Canceled;
		Intent resultData;
		Window window;
		ActionBar actionBar;
		FragmentManager fragments;
		internal Activity Caller;
		internal int RequestCode = -1;
		internal bool NoHistory;


		public Intent Intent { get; set; }
		public bool IsFinishing { get; private set; }
		public Window Window => window ??= new Window(this);
		public ActionBar ActionBar => actionBar ??= new ActionBar(Android.Content.Res.Resources.Instance.Resolve(
			(GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault() as ActivityAttribute)?.Label ?? GetType().Name));
		public FragmentManager FragmentManager => fragments ??= new FragmentManager(this);
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public MenuInflater MenuInflater => new MenuInflater(this);
		public View CurrentFocus => View.Focused != null && View.Focused.Root == Window.DecorView ? View.Focused : null;
		internal IMenu OptionsMenu { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);
		public virtual bool OnCreatePanelMenu(int featureId, IMenu menu) => OnCreateOptionsMenu(menu);
		public virtual bool OnTouchEvent(MotionEvent e) => false;
		public virtual void OnBackPressed() => Finish();

		// The inflater asks the activity first for each element, as LayoutInflater.Factory2: it makes <fragment>s.
		public virtual View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
			=> name == "fragment" ? FragmentManager.Inflate(parent as ViewGroup, (XmlAttributes)attrs) : null;

		public virtual void Finish()
		{
			if (IsFinishing) return;
			IsFinishing = true;
			DeviceHost.Post(() => Destroy(true));
		}

		public void SetContentView(int layoutResID)
		{
			var decor = (ViewGroup)Window.DecorView;
			decor.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, decor, true);
		}
		internal void SetContentView(View view) => Window.SetContent(view);
		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public void FinishActivity(int requestCode)
		{
			foreach (var a in DeviceHost.Activities.Where(a => a.Caller == this && a.RequestCode == requestCode)) a.Finish();
		}
		public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }
		public void StartActivityForResult(Intent intent, int requestCode) => DeviceHost.StartActivity(this, intent, requestCode);
		public void RunOnUiThread(Action action) => DeviceHost.RunOnUi(action);
		/// <summary>
		/// Always true here, at any time; Android answers whether the feature is supported and
		/// throws if content was already added.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId) => true;
		public void SetFinishOnTouchOutside(bool finish) { }
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }
		public void InvalidateOptionsMenu() => DeviceHost.Post(() => { if (state == State.Resumed) MakeMenu(); });

		void MakeMenu()
		{
			menuMade = true;
			var menu = new Menu();
			OptionsMenu = OnCreatePanelMenu(0, menu) ? menu : null;
		}

		/// <summary>
		/// The saved state is always null here, so an activity never sees a restored bundle;
		/// Android passes the saved state when it recreates an activity.
		/// </summary>
		internal void PerformCreate() { state = State.Created; OnCreate(null); }
		internal void PerformStart() { OnStart(); state = State.Started; }
		internal void PerformResume()
		{
			if (state == State.Resumed || state == State.Destroyed || IsFinishing) return;
			if (state == State.Stopped) { OnRestart(); OnStart(); }
			OnResume();
			state = State.Resumed;
			OnPostResume();
			fragments?.Each(f => f.OnResume());
			if (!menuMade) MakeMenu();
		}
		internal void PerformPause()
		{
			if (state != State.Resumed) return;
			fragments?.Each(f => f.OnPause());
			OnPause();
			state = State.Paused;
		}
		internal void PerformStop()
		{
			PerformPause();
			if (state == State.Paused || state == State.Started) { OnStop(); state = State.Stopped; }
		}
		internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

		internal void DeliverResult(int requestCode, Result result, Intent data)
		{
			PerformPause();
			OnActivityResult(requestCode, result, data);
			PerformResume();
		}

		// Leaves the stack: the result goes to the caller, the one below resumes, then this one stops and is destroyed.
		internal void Destroy(bool resumeBelow)
		{
			if (state == State.Destroyed) return;
			IsFinishing = true;
			bool top = DeviceHost.CurrentActivity == this;
			PerformPause();
			lock (DeviceHost.Stack) DeviceHost.Stack.Remove(this);
			DeviceHost.Dialogs.RemoveAll(d => d.Owner == this);
			if (Caller != null && RequestCode >= 0 && Caller.state != State.Destroyed) Caller.OnActivityResult(RequestCode, resultCode, resultData);
			if (top && resumeBelow) DeviceHost.Resume();
			PerformStop();
			OnDestroy();
			state = State.Destroyed;
		}
	}

	public class Fragment : Java.Lang.Object
	{
		public Fragment() { }
		public Activity Activity { get; internal set; }
		public int Id { get; internal set; }
		public View View { get; internal set; }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnResume() { }
		public virtual void OnPause() { }
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;
		readonly List<Fragment> fragments = new List<Fragment>();
		internal FragmentManager(Activity activity) { this.activity = activity; }

		public T FindFragmentById<T>(int id) where T : Fragment => fragments.OfType<T>().FirstOrDefault(f => f.Id == id);
		internal void Each(Action<Fragment> action) { foreach (var f in fragments.ToList()) action(f); }

		// <fragment android:name="..."> (or class="..."): the fragment is made and its view stands in the layout.
		internal View Inflate(ViewGroup parent, XmlAttributes attrs)
		{
			var name = attrs["name"] ?? attrs.GetAttributeValue(null, "class");
			var type = name == null ? null : LayoutInflater.FindType(name, typeof(Fragment));
			// An unknown fragment class gives no view here; Android fails the inflation with an
			// exception.
			if (type == null) return null;
			var fragment = (Fragment)Activator.CreateInstance(type);
			fragment.Activity = activity;
			fragment.Id = attrs["id"] is string id ? XmlAttributes.IdOf(id) : -1;
			fragments.Add(fragment);
			fragment.OnCreate(null);
			// A missing view is replaced by an empty FrameLayout here; Android throws when a
			// fragment from a layout tag creates no view.
			var view = fragment.OnCreateView(activity.LayoutInflater, parent, null) ?? new FrameLayout(activity);
			view.Id = fragment.Id;
			return fragment.View = view;
		}
	}

	public class DialogFragment : Fragment
	{
		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
		/// <summary>
		/// The manager and tag are ignored and the fragment is never added here; Android adds the
		/// fragment to the manager under the tag and shows the dialog through it.
		/// </summary>
		public void Show(FragmentManager manager, string tag) => OnCreateDialog(null).Show();
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		bool cancelable = true, showing;
		public Dialog(Context context) { Context = context; Window = new Window(context); }
		public Context Context { get; }
		public Window Window { get; }
		internal Activity Owner => Context as Activity;

		public virtual void Show()
		{
			if (showing) return;
			showing = true;
			DeviceHost.Dialogs.Add(this);
		}
		public virtual void Dismiss()
		{
			if (!showing) return;
			showing = false;
			DeviceHost.Dialogs.Remove(this);
		}
		public virtual void Cancel() => Dismiss();
		public void SetCancelable(bool flag) => cancelable = flag;
		internal void Back() { if (cancelable) Cancel(); }

		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
	}

	// Title, message, the custom view and the buttons (android:id/button1..3) are views in the dialog's window.
	public class AlertDialog : Dialog
	{
		protected AlertDialog(Context context) : base(context) { }

		internal void Build(string title, string message, View view, IEnumerable<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons)
		{
			var content = new LinearLayout(Context);
			if (title != null) content.AddView(new TextView(Context) { Id = Android.Resource.Id.Title, Text = title });
			if (message != null) content.AddView(new TextView(Context) { Id = Android.Resource.Id.Message, Text = message });
			if (view != null) content.AddView(view);
			foreach (var (which, text, handler) in buttons.OrderBy(b => b.which == -1 ? 0 : b.which == -3 ? 1 : 2))
			{
				var button = new Button(Context) { Id = which switch { -1 => Android.Resource.Id.Button1, -2 => Android.Resource.Id.Button2, -3 => Android.Resource.Id.Button3, _ => -1 }, Text = text };
				button.Click += (s, e) => { handler?.Invoke(this, new DialogClickEventArgs(which)); Dismiss(); };
				content.AddView(button);
			}
			Window.SetContent(content);
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly List<(int, string, EventHandler<DialogClickEventArgs>)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
			string title, message;
			View view;
			bool cancelable = true;
			AlertDialog dialog;

			public Builder(Context context) { this.context = context; }
			public Builder SetTitle(int titleId) { title = context.GetString(titleId); return this; }
			public Builder SetMessage(string message) { this.message = message; return this; }
			public Builder SetView(View view) { this.view = view; return this; }
			// A list of the items: a tap on a row answers its index and dismisses the dialog.
			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				var list = new ListView(context) { Adapter = new ArrayAdapter(context, Android.Resource.Layout.SimpleListItem1, items) };
				list.ItemClick += (s, e) => { handler?.Invoke(dialog, new DialogClickEventArgs(e.Position)); dialog.Dismiss(); };
				return SetView(list);
			}
			public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.GetString(textId), handler);
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add((-1, text, handler)); return this; }
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { buttons.Add((-2, context.GetString(textId), handler)); return this; }

			public AlertDialog Create()
			{
				dialog = new AlertDialog(context);
				dialog.Build(title, message, view, buttons);
				dialog.SetCancelable(cancelable);
				return dialog;
			}
			public AlertDialog Show() { var d = Create(); d.Show(); return d; }
		}
	}

	// Shows its date; OK hands it to the listener.
	public class DatePickerDialog : AlertDialog
	{
		public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			var picker = new DatePicker(context, null);
			picker.UpdateDate(year, monthOfYear, dayOfMonth);
			// The button texts are fixed English words here; Android uses its own localized
			// labels.
			Build(null, null, picker, new (int, string, EventHandler<DialogClickEventArgs>)[]
			{
				(-1, "OK", (s, e) => listener?.OnDateSet(picker, picker.Year, picker.Month, picker.DayOfMonth)), (-2, "Cancel", null)
			});
		}

		public interface IOnDateSetListener : IJavaObject
		{
			void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
		}
	}

	// Shows its time; OK hands it to the listener.
	public class TimePickerDialog : AlertDialog
	{
		/// <summary>
		/// The 24-hour flag is ignored in this stub; Android uses it to pick the picker's clock
		/// format.
		/// </summary>
		public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			var picker = new TimePicker(context, null) { Hour = hourOfDay, Minute = minute };
			Build(null, null, picker, new (int, string, EventHandler<DialogClickEventArgs>)[]
			{
				(-1, "OK", (s, e) => listener?.OnTimeSet(picker, picker.Hour, picker.Minute)), (-2, "Cancel", null)
			});
		}

		public interface IOnTimeSetListener : IJavaObject
		{
			void OnTimeSet(TimePicker view, int hourOfDay, int minute);
		}
	}
}

