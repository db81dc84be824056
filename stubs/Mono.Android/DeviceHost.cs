// Stand-in for the Android OS itself (ActivityManager, main Looper, resource tables, device hardware):
// the hooks a host program (stubs/Device) uses to start the app, run its main thread and act as the user.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Runtime
{
	public static class DeviceHost
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static Thread uiThread;
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		internal static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
		internal static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
		static (Activity activity, int requestCode, Android.Net.Uri output)? camera;
		static TaskCompletionSource<string> barcode;

		public static TextWriter Out { get; set; } = Console.Out;
		public static Assembly App { get; private set; }
		public static string BaseDir { get; private set; } = AppContext.BaseDirectory;
		public static string DataDir { get; private set; } = Path.GetFullPath(System.Environment.GetEnvironmentVariable("TORVOTOR_DEVICE_DATA") ?? "device-data");
		public static int IdleMilliseconds { get; set; } = 300;

		public static Activity CurrentActivity { get { lock (Stack) return Stack.LastOrDefault(); } }
		internal static IReadOnlyList<Activity> Activities { get { lock (Stack) return Stack.ToList(); } }
		public static Dialog CurrentDialog => Dialogs.LastOrDefault(d => d.Owner == null || d.Owner == CurrentActivity);
		public static Android.Views.IMenu OptionsMenu => CurrentActivity?.OptionsMenu;
		public static Android.Widget.Spinner ActionBarNavigation => CurrentActivity?.ActionBar.Navigation;

		// Resource.Id names: the app's, or the framework's as "android:list" (or just "list" when the app has none such).
		public static int IdOf(string name)
		{
			int id = Android.Content.Res.Resources.IdOf("Id", name);
			if (id != 0 || name.Length == 0) return id;
			var bare = name.StartsWith("android:") ? name.Substring(8) : name;
			return Android.Content.Res.Resources.IdOf("Id", "android:" + char.ToUpperInvariant(bare[0]) + bare.Substring(1));
		}
		public static string NameOfId(int id) => Android.Content.Res.Resources.NameOf("Id", id);
		// The Java object behind a view whose Java class has a managed stand-in (what it shows), else null.
		public static object JavaObject(Android.Views.View view) => Android.Runtime.JNIEnv.Target(view.Handle);

		// The user picks an item of the options menu (or the action bar's home/up button, "android:home").
		public static bool SelectMenuItem(int id)
		{
			var activity = CurrentActivity;
			var item = activity?.OptionsMenu?.FindItem(id) ?? (id == Android.Resource.Id.Home ? new Android.Views.MenuItem { ItemId = id } : null);
			if (item == null) return false;
			activity.OnMenuItemSelected(0, item);
			return true;
		}

		// The user taps (or long-taps) the row at a position of a list, or picks it in a spinner.
		public static void TapItem(Android.Widget.AdapterView list, int position, bool longTap) => list.Tap(position, longTap);

		// The user sets a date picker's date (its month counts from 0, as Android's does).
		public static void SetDate(Android.Widget.DatePicker picker, DateTime date) => picker.UpdateDate(date.Year, date.Month - 1, date.Day);

		// The user taps a view twice quickly: each touch goes to the view, then its parents, then the activity, until one takes it.
		public static void DoubleTap(Android.Views.View view)
		{
			long time = System.Environment.TickCount64;
			foreach (var e in new[] { false, true, false, true }.Select((up, i) => new Android.Views.MotionEvent(up, time + 50 * i)))
			{
				var target = view;
				while (target != null && !target.OnTouchEvent(e)) target = target.Parent as Android.Views.View;
				if (target == null) CurrentActivity?.OnTouchEvent(e);
			}
		}

		internal static void Print(string line) { lock (Out) Out.WriteLine(line); }

		// Starts the app: the calling thread becomes its main (UI) thread; the Application subclass is created and its OnCreate run.
		public static Application Start(Assembly app, string baseDir = null)
		{
			App = app;
			BaseDir = baseDir ?? Path.GetDirectoryName(app.Location);
			// As on Android, the app's home is its files folder (SpecialFolder.ApplicationData is files/.config).
			var home = Path.Combine(DataDir, "files");
			foreach (var dir in new[] { ".config", ".local/share" }) Directory.CreateDirectory(Path.Combine(home, dir));
			System.Environment.SetEnvironmentVariable("HOME", home);
			System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
			uiThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new UiContext());
			Android.Content.Res.Resources.Load(app);
			var type = app.GetTypes().FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute)) || t.IsSubclassOf(typeof(Application)));
			var application = type == null ? new Application()
				: (Application)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					type.GetConstructor(Type.EmptyTypes) != null ? null : new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
			Application.Context = application;
			application.OnCreate();
			return application;
		}

		public static Type MainActivity => App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

		public static Type FindActivity(string name) => App.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Activity)) && !t.IsAbstract
			&& (t.Name == name || t.FullName == name || t.GetCustomAttribute<ActivityAttribute>()?.Name == name));

		// As `am start`: the activity with string extras.
		public static void Launch(Type activity, IEnumerable<KeyValuePair<string, string>> extras = null)
		{
			var intent = new Intent(Application.Context, activity);
			foreach (var e in extras ?? Enumerable.Empty<KeyValuePair<string, string>>()) intent.PutExtra(e.Key, e.Value);
			Application.Context.StartActivity(intent);
		}

		// ---- the main looper ----
		internal static bool IsUiThread => Thread.CurrentThread == uiThread;
		public static void Post(Action action) => queue.Add(action);
		internal static void PostDelayed(Action action, long delayMillis)
		{
			Timer timer = null;
			timer = new Timer(_ => { Post(action); timer.Dispose(); }, null, Math.Max(0, delayMillis), Timeout.Infinite);
		}
		internal static void RunOnUi(Action action) { if (IsUiThread) action(); else Post(action); }

		// Runs one posted piece of work; false when none came within the timeout.
		public static bool RunOnce(int timeoutMilliseconds)
		{
			if (!queue.TryTake(out var action, timeoutMilliseconds)) return false;
			try { action(); }
			catch (System.Exception e) { Print("device: the app threw " + e); }
			return true;
		}

		public static void RunUntilIdle() { while (RunOnce(IdleMilliseconds)) { } }

		sealed class UiContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => DeviceHost.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsUiThread) { d(state); return; }
				using var done = new ManualResetEventSlim();
				DeviceHost.Post(() => { try { d(state); } finally { done.Set(); } });
				done.Wait();
			}
		}

		// ---- the activity manager ----
		internal static void StartActivity(Context from, Intent intent, int requestCode)
		{
			var caller = from as Activity;
			if (intent.Target == null) { Post(() => External(caller, intent, requestCode)); return; }
			if (intent.Target.IsSubclassOf(typeof(Service))) return;
			Post(() => Launch(caller, intent, requestCode));
		}

		static void Launch(Activity caller, Intent intent, int requestCode)
		{
			var type = intent.Target;
			var attr = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
			var flags = intent.Flags;
			Activity top = CurrentActivity;
			if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
				foreach (var a in Activities) a.Destroy(false);
			var existing = Activities.LastOrDefault(a => a.GetType() == type);
			bool single = attr.LaunchMode == LaunchMode.SingleTask || attr.LaunchMode == LaunchMode.SingleInstance;
			bool singleTop = attr.LaunchMode == LaunchMode.SingleTop || flags.HasFlag(ActivityFlags.SingleTop);
			if (existing != null && (single || flags.HasFlag(ActivityFlags.ClearTop) || flags.HasFlag(ActivityFlags.ReorderToFront) || (singleTop && existing == top)))
			{
				if (flags.HasFlag(ActivityFlags.ReorderToFront) && !single && !flags.HasFlag(ActivityFlags.ClearTop))
					lock (Stack) { Stack.Remove(existing); Stack.Add(existing); }
				else
					foreach (var a in Activities.SkipWhile(a => a != existing).Skip(1).Reverse()) a.Destroy(false);
				if (single || singleTop || flags.HasFlag(ActivityFlags.ReorderToFront))
				{
					if (top != existing) top?.PerformPause();
					existing.PerformNewIntent(intent);
					Resume();
					Leave(top, existing);
					return;
				}
				existing.Destroy(false);
			}
			top = CurrentActivity;
			top?.PerformPause();
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			activity.Caller = requestCode >= 0 ? caller : null;
			activity.RequestCode = requestCode;
			activity.NoHistory = attr.NoHistory || flags.HasFlag(ActivityFlags.NoHistory);
			lock (Stack) Stack.Add(activity);
			activity.PerformCreate();
			if (activity.IsFinishing) return;
			activity.PerformStart();
			activity.PerformResume();
			Leave(top, activity);
		}

		// The activity that was on top is hidden by another: it stops, and goes if it keeps no history.
		static void Leave(Activity top, Activity shown)
		{
			if (top == null || top == shown || !Activities.Contains(top)) return;
			top.PerformStop();
			if (top.NoHistory) top.Destroy(false);
		}

		// The user leaves the app (quit): the shown activity goes to the background, paused and stopped.
		public static void Quit() => CurrentActivity?.PerformStop();

		// Resumes whatever is on top after the stack changed.
		internal static void Resume() => CurrentActivity?.PerformResume();

		static void External(Activity caller, Intent intent, int requestCode)
		{
			bool answered = caller != null && requestCode >= 0;
			var chosen = intent.Action == Intent.ActionChooser ? intent.Extras?.Get("android.intent.extra.INTENT") as Intent : intent;
			if (answered && chosen?.Action == Android.Provider.MediaStore.ActionImageCapture)
			{
				camera = (caller, requestCode, chosen.Extras?.Get(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri);
				Print("device: the camera is open (`camera` takes a picture, `back` cancels)");
				return;
			}
			// The gallery: the picture that the user's camera takes, saved in the pictures folder, stands for the one picked.
			if (answered && chosen?.Action == Intent.ActionGetContent && chosen.Type?.StartsWith("image/") == true)
			{
				var picked = new Java.IO.File(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "DCIM", $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}.jpg"));
				camera = (caller, requestCode, Android.Net.Uri.FromFile(picked));
				Print("device: the gallery is open (`camera` takes the picture that is picked, `back` cancels)");
				return;
			}
			// The crop app answers OK with the picture it was given, uncropped.
			if (answered && intent.Action == "com.android.camera.action.CROP" && intent.Data != null)
			{
				Print("device: the crop app gives back " + intent.Data + " uncropped");
				caller.DeliverResult(requestCode, Result.Ok, new Intent().SetData(intent.Data));
				return;
			}
			Print("device: intent for another app: " + intent);
			if (answered) caller.DeliverResult(requestCode, Result.Canceled, null);
		}

		internal static bool CancelCamera()
		{
			if (camera == null) return false;
			var c = camera.Value; camera = null;
			c.activity.DeliverResult(c.requestCode, Result.Canceled, null);
			return true;
		}

		// The user takes a picture: a blank placeholder image is saved to EXTRA_OUTPUT and the camera answers OK.
		public static bool TakePicture()
		{
			if (camera == null) return false;
			var c = camera.Value; camera = null;
			var data = new Intent();
			using (var bitmap = Android.Graphics.Bitmap.CreateBitmap(640, 480, Android.Graphics.Bitmap.Config.Argb8888))
			{
				bitmap.EraseColor(Android.Graphics.Color.LightGray);
				if (c.output != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(c.output.Path));
					using var file = File.Create(c.output.Path);
					bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, file);
					data.SetData(c.output);
				}
			}
			c.activity.DeliverResult(c.requestCode, Result.Ok, data);
			return true;
		}

		// ---- broadcasts and services ----
		internal static void SendBroadcast(Context from, Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (Receivers) targets = Receivers.Where(r => r.filter.Matches(intent)).Select(r => r.receiver).ToList();
			foreach (var r in targets) Post(() => r.OnReceive(Application.Context, intent));
		}

		internal static void StartService(Intent intent)
		{
			Post(() =>
			{
				if (!Services.TryGetValue(intent.Target, out var service))
				{
					service = Services[intent.Target] = (Service)Activator.CreateInstance(intent.Target);
					service.OnCreate();
				}
				service.OnStartCommand(intent, 0, Services.Count);
			});
		}

		// ---- hardware the user works ----
		public static IEnumerable<string> Notifications
		{
			get { lock (NotificationManager.Posted) return NotificationManager.Posted.Values.Select(n => $"{n.Title}: {n.Text}").ToList(); }
		}

		// Taps the n-th posted notification: it goes, and its intent's activity starts as the launcher would.
		public static bool TapNotification(int n)
		{
			Notification notification;
			lock (NotificationManager.Posted)
			{
				var entry = NotificationManager.Posted.ElementAtOrDefault(n);
				if (entry.Value == null) return false;
				NotificationManager.Posted.Remove(entry.Key);
				notification = entry.Value;
			}
			if (notification.ContentIntent != null) StartActivity(Application.Context, notification.ContentIntent.Intent, -1);
			return true;
		}

		public static void SetLocation(double latitude, double longitude) => Android.Locations.LocationManager.Instance.Deliver(latitude, longitude);

		public static void SenseMotion(params float[] values) => Android.Hardware.SensorManager.Instance.Deliver(values);

		// An NFC tag whose id is the typed text (hex digits as bytes, else its UTF-8 bytes) reaches the activity that has foreground dispatch on.
		public static bool TouchNfcTag(string text)
		{
			var target = Android.Nfc.NfcAdapter.Dispatch;
			if (target == null || target.Value.activity != CurrentActivity) return false;
			bool hex = text.Length % 2 == 0 && text.All(Uri.IsHexDigit);
			var id = hex ? Convert.FromHexString(text) : System.Text.Encoding.UTF8.GetBytes(text);
			var intent = new Intent(target.Value.intent) { };
			intent.SetAction(Android.Nfc.NfcAdapter.ActionTagDiscovered);
			intent.PutExtra(Android.Nfc.NfcAdapter.ExtraId, id);
			intent.PutExtra(Android.Nfc.NfcAdapter.ExtraTag, new Android.Nfc.Tag(id));
			var a = target.Value.activity;
			a.PerformPause();
			a.PerformNewIntent(intent);
			a.PerformResume();
			return true;
		}

		// The barcode scanner stand-in awaits this; `scan <text>` answers it.
		public static Task<string> ReadBarcode()
		{
			Print("device: the barcode scanner is open (`scan <text>` reads a code, `back` cancels)");
			return (barcode = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously)).Task;
		}

		public static bool Scan(string text)
		{
			var b = barcode; barcode = null;
			return b != null && b.TrySetResult(text);
		}

		// The back key: the camera or scanner if open, else the top dialog, else the activity.
		public static void Back()
		{
			if (CancelCamera() || Scan(null)) return;
			var dialog = CurrentDialog;
			if (dialog != null) { dialog.Back(); return; }
			CurrentActivity?.OnBackPressed();
		}
	}
}
