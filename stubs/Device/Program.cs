// Stand-in for the phone and its user: starts the app on the Mono.Android stand-in (as the launcher or
// `am start` would), prints the screen, and reads one user action a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

static class Device
{
	// Command name -> action on its arguments (the rest of the line split on spaces). Extra commands are added here.
	static readonly Dictionary<string, Action<string[], string>> Commands = new Dictionary<string, Action<string[], string>>
	{
		["screen"] = (a, rest) => { },
		["tap"] = (a, rest) => Tap(View(a[0]), false),
		["longtap"] = (a, rest) => Tap(View(a[0]), true),
		["type"] = (a, rest) => Type(View(a[0]), rest.Length > a[0].Length ? rest.Substring(a[0].Length + 1) : ""),
		["item"] = (a, rest) => Item(List(a[0]), int.Parse(a[1]), false),
		["longitem"] = (a, rest) => Item(List(a[0]), int.Parse(a[1]), true),
		["menu"] = (a, rest) => { if (!DeviceHost.SelectMenuItem(DeviceHost.IdOf(a[0]))) Say($"no menu item {a[0]}"); },
		["dialog"] = (a, rest) => Answer(rest),
		["date"] = (a, rest) => DeviceHost.SetDate(Roots().SelectMany(Visible).OfType<DatePicker>().FirstOrDefault() ?? throw new DeviceError("no date picker on the screen"),
			DateTime.ParseExact(a[0], "yyyy-MM-dd", CultureInfo.InvariantCulture)),
		["action"] = (a, rest) => { var field = View(a[0]) as TextView ?? throw new DeviceError("it is not a text field"); field.OnEditorAction(field.ImeOptions); },
		["doubletap"] = (a, rest) => DeviceHost.DoubleTap(View(a[0])),
		["back"] = (a, rest) => DeviceHost.Back(),
		["geo"] = (a, rest) => DeviceHost.SetLocation(Num(a[0]), Num(a[1])),
		["nfc"] = (a, rest) => { if (!DeviceHost.TouchNfcTag(rest)) Say("no app is reading NFC tags now"); },
		["scan"] = (a, rest) => { if (!DeviceHost.Scan(rest)) Say("the barcode scanner is not open"); },
		["camera"] = (a, rest) => { if (!DeviceHost.TakePicture()) Say("the camera is not open"); },
		["sensor"] = (a, rest) => DeviceHost.SenseMotion(a.Select(x => (float)Num(x)).ToArray()),
		["server"] = (a, rest) => server.Command(a),
		["notification"] = (a, rest) => { if (!DeviceHost.TapNotification(int.Parse(a[0]))) Say($"no notification {a[0]}"); },
	};

	static TorvotorServer.Server server;

	static volatile bool quit;

	static int Main(string[] args)
	{
		var app = FindApp();
		if (app == null) { Console.Error.WriteLine("device: no app (an assembly with [Activity] classes) beside the device"); return 1; }
		DeviceHost.Start(app, AppContext.BaseDirectory);
		// The back-end stand-in runs beside the app, over its folder (TORVOTOR_SERVER, else stubs/TorvotorServer).
		var serverFolder = Environment.GetEnvironmentVariable("TORVOTOR_SERVER");
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); serverFolder == null && dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "stubs", "TorvotorServer", "data.json"))) serverFolder = Path.Combine(dir.FullName, "stubs", "TorvotorServer");
		server = new TorvotorServer.Server(serverFolder);
		server.Start();
		server.ServeMedia();
		// The directions service's stand-in too, at the address in its directions.json.
		Directions.DirectionsService.Start();
		var name = args.FirstOrDefault(a => !a.Contains('='));
		var activity = name == null ? DeviceHost.MainActivity : DeviceHost.FindActivity(name);
		if (activity == null) { Console.Error.WriteLine($"device: no activity {name ?? "with MainLauncher = true"}"); return 1; }
		var extras = args.Where(a => a.Contains('=')).Select(a => new KeyValuePair<string, string>(a.Substring(0, a.IndexOf('=')), a.Substring(a.IndexOf('=') + 1)));
		DeviceHost.Launch(activity, extras);
		DeviceHost.RunUntilIdle();
		PrintScreen();

		// The user reads the screen before the next action: one line is posted to the main thread at a time.
		var ready = new AutoResetEvent(false);
		bool pending = false;
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var l = line.Trim();
				if (l.Length == 0) continue;
				DeviceHost.Post(() => { try { Console.WriteLine("> " + l); Run(l); } finally { pending = true; } });
				ready.WaitOne();
				if (quit) return;
			}
			DeviceHost.Post(() => Run("quit"));
		}) { IsBackground = true }.Start();
		while (!quit)
		{
			DeviceHost.RunOnce(Timeout.Infinite);
			DeviceHost.RunUntilIdle();
			if (pending) { pending = false; if (!quit) PrintScreen(); ready.Set(); }
		}
		return 0;
	}

	static Assembly FindApp()
	{
		foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
		{
			var n = Path.GetFileNameWithoutExtension(file);
			if (n.StartsWith("System.") || n.StartsWith("Microsoft.") || n.StartsWith("SkiaSharp") || n == "Mono.Android" || n == "Device") continue;
			try
			{
				var a = Assembly.LoadFrom(file);
				if (a.GetTypes().Any(t => t.IsDefined(typeof(ActivityAttribute), false))) return a;
			}
			catch (Exception) { }
		}
		return null;
	}

	static void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var rest = line.Substring(words[0].Length).TrimStart();
		if (words[0] == "quit") { DeviceHost.Quit(); quit = true; return; }
		if (!Commands.TryGetValue(words[0], out var command)) { Say("commands: " + string.Join(", ", Commands.Keys) + ", quit"); return; }
		try { command(words.Skip(1).ToArray(), rest); }
		catch (DeviceError e) { Say(e.Message); }
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { Say($"usage: {words[0]} needs other arguments"); }
	}

	sealed class DeviceError : Exception { public DeviceError(string m) : base(m) { } }
	static void Say(string message) => Console.WriteLine("device: " + message);
	static double Num(string s) => double.Parse(s, CultureInfo.InvariantCulture);

	// ---- finding what the user touches: the dialog on top, else the activity and its action bar ----
	static IEnumerable<View> Roots()
	{
		var dialog = DeviceHost.CurrentDialog;
		if (dialog != null) { yield return dialog.Window.DecorView; yield break; }
		var activity = DeviceHost.CurrentActivity;
		if (activity == null) yield break;
		if (DeviceHost.ActionBarNavigation != null) yield return DeviceHost.ActionBarNavigation;
		yield return activity.Window.DecorView;
		var menu = DeviceHost.OptionsMenu;
		for (int i = 0; menu != null && i < menu.Size(); i++)
			if (menu.GetItem(i).IsVisible && menu.GetItem(i).ActionView != null) yield return menu.GetItem(i).ActionView;
	}

	static IEnumerable<View> Visible(View v)
	{
		if (v.Visibility != ViewStates.Visible) yield break;
		yield return v;
		if (v is ViewGroup g && !(v is Spinner))
			for (int i = 0; i < g.ChildCount; i++)
				foreach (var c in Visible(g.GetChildAt(i))) yield return c;
	}

	// A view by its id name; "<id>:<n>" is the n-th visible view with that id (from 0, in the order printed).
	static View View(string name)
	{
		int colon = name.LastIndexOf(':'), n = 0;
		if (colon > 0 && int.TryParse(name.Substring(colon + 1), out n)) name = name.Substring(0, colon);
		int id = DeviceHost.IdOf(name);
		if (id == 0) throw new DeviceError($"no id {name} in Resource.Id");
		var views = Roots().SelectMany(Visible).Where(v => v.Id == id).ToList();
		if (views.Count == 0) throw new DeviceError(Roots().Any(r => r.FindViewById(id) != null) ? $"{name} is not visible" : $"no view {name} on the screen");
		if (n < 0 || n >= views.Count) throw new DeviceError($"no view {name}:{n}: the screen shows {views.Count}");
		return views[n];
	}

	static AdapterView List(string name) => View(name) as AdapterView ?? throw new DeviceError($"{name} is not a list");

	// A row of a list (as printed: [position]), or a choice of a spinner.
	static void Item(AdapterView list, int position, bool longTap)
	{
		int count = list is Spinner s ? s.Adapter?.Count ?? 0 : list.ChildCount;
		if (position < 0 || position >= count) throw new DeviceError($"no item {position}");
		DeviceHost.TapItem(list, position, longTap);
	}

	static void Tap(View v, bool longTap)
	{
		if (!v.Enabled) throw new DeviceError("it is disabled");
		if (longTap) v.PerformLongClick(); else { v.RequestFocus(); v.PerformClick(); }
	}

	static void Type(View v, string text)
	{
		if (!(v is EditText edit)) throw new DeviceError("it is not a text field");
		if (!v.Enabled) throw new DeviceError("it is disabled");
		edit.RequestFocus();
		// The field's whole text is replaced in one assignment, unlike typing on Android, where
		// each key edits the text at the cursor and listeners see every change.
		edit.Text = text;
	}

	// A dialog button by its text or index (a list's row by its index or text when the dialog is a list; a spinner's choice is `item`).
	static void Answer(string answer)
	{
		var dialog = DeviceHost.CurrentDialog ?? throw new DeviceError("no dialog is showing");
		var views = Visible(dialog.Window.DecorView).ToList();
		var list = views.OfType<AdapterView>().FirstOrDefault(a => !(a is Spinner));
		var buttons = views.OfType<Button>().Where(b => !(b is CompoundButton)).ToList();
		if (int.TryParse(answer, out int index))
		{
			if (list != null) Item(list, index, false);
			else if (index >= 0 && index < buttons.Count) Tap(buttons[index], false);
			else throw new DeviceError($"no button {index}");
			return;
		}
		var button = buttons.FirstOrDefault(b => string.Equals(b.Text, answer, StringComparison.OrdinalIgnoreCase));
		if (button != null) { Tap(button, false); return; }
		for (int i = 0; list != null && i < list.ChildCount; i++)
			if (Visible(list.GetChildAt(i)).OfType<TextView>().Any(t => string.Equals(t.Text, answer, StringComparison.OrdinalIgnoreCase)))
			{ Item(list, i, false); return; }
		throw new DeviceError($"no button \"{answer}\"");
	}

	// ---- the screen ----
	static void PrintScreen()
	{
		var activity = DeviceHost.CurrentActivity;
		var s = new StringBuilder();
		if (activity == null) s.AppendLine("== home screen (no activity) ==");
		else
		{
			s.AppendLine($"== {activity.GetType().Name} \"{activity.ActionBar.Title}\" ==");
			var dialog = DeviceHost.CurrentDialog;
			if (dialog != null)
			{
				s.AppendLine("[dialog]");
				Print(s, dialog.Window.DecorView, 1, null);
			}
			else
			{
				if (DeviceHost.ActionBarNavigation != null) Print(s, DeviceHost.ActionBarNavigation, 0, "action bar: ");
				Print(s, activity.Window.DecorView, 0, null);
				var menu = DeviceHost.OptionsMenu;
				for (int i = 0; menu != null && i < menu.Size(); i++)
				{
					var item = menu.GetItem(i);
					if (!item.IsVisible) continue;
					s.AppendLine($"menu #{DeviceHost.NameOfId(item.ItemId)}" + (item.TitleFormatted != null ? $" \"{item.TitleFormatted}\"" : ""));
					if (item.ActionView != null) Print(s, item.ActionView, 1, null);
				}
			}
		}
		int n = 0;
		foreach (var notification in DeviceHost.Notifications) s.AppendLine($"notification [{n++}] {notification}");
		Console.Write(s.ToString());
		Console.Out.Flush();
	}

	static void Print(StringBuilder s, View v, int depth, string prefix)
	{
		if (v.Visibility != ViewStates.Visible) return;
		bool root = v.Id == Android.Resource.Id.Content && v.Parent == null;
		if (!root)
		{
			s.Append(' ', depth * 2).Append(prefix).Append(v.GetType().Name);
			var id = v.Id == -1 ? null : DeviceHost.NameOfId(v.Id);
			if (id != null) s.Append(" #").Append(id);
			if (v is CompoundButton c) s.Append(c.Checked ? " [x]" : " [ ]");
			if (v is TextView t)
			{
				s.Append(" \"").Append(t.Text.Replace("\n", "\\n")).Append('"');
				if (t.Text.Length == 0 && !string.IsNullOrEmpty(t.Hint)) s.Append(" (hint: ").Append(t.Hint).Append(')');
				if (!string.IsNullOrEmpty(t.Error)) s.Append(" (error: ").Append(t.Error).Append(')');
			}
			if (DeviceHost.JavaObject(v) is object java) s.Append(" (").Append(java).Append(')');
			if (v is DatePicker d) s.Append($" {d.Year:0000}-{d.Month + 1:00}-{d.DayOfMonth:00}");
			if (v is Spinner sp && sp.Adapter != null)
				s.Append($" \"{sp.SelectedItem}\" of [" + string.Join("|", Enumerable.Range(0, sp.Adapter.Count).Select(i => sp.Adapter.GetItem(i)?.ToString())) + "]");
			if (!v.Enabled) s.Append(" (disabled)");
			s.AppendLine();
			depth++;
		}
		if (v is ViewGroup g && !(v is Spinner))
			for (int i = 0; i < g.ChildCount; i++)
				Print(s, g.GetChildAt(i), depth, v is AdapterView ? $"[{i}] " : null);
	}
}
