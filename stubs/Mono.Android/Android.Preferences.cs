// Stand-in for Xamarin.Android's Android.Preferences: a PreferenceActivity lists the preferences of
// Resources/xml/<name>.xml in a ListView (android:id/list); a tap edits one through a dialog and the
// value is kept in the default SharedPreferences.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
			SharedPreferences.Open((DeviceHost.App?.GetName().Name ?? "app").ToLowerInvariant() + "_preferences");
	}

	public class Preference : Java.Lang.Object
	{
		string summary;
		internal Context Context;
		internal Action Changed;
		internal string Title, Default;

		public string Key { get; internal set; }
		public string Summary { get => summary; set { summary = value; Changed?.Invoke(); } }
		public IOnPreferenceChangeListener OnPreferenceChangeListener { get; set; }
		public IOnPreferenceClickListener OnPreferenceClickListener { get; set; }
		public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

		internal SharedPreferences Store => (SharedPreferences)PreferenceManager.GetDefaultSharedPreferences(Context);
		internal bool CallChangeListener(Java.Lang.Object newValue) => OnPreferenceChangeListener?.OnPreferenceChange(this, newValue) ?? true;
		internal virtual string State => null;

		internal void PerformClick()
		{
			var e = new PreferenceClickEventArgs(true, this);
			PreferenceClick?.Invoke(this, e);
			if (PreferenceClick == null || !e.Handled) OnClick();
			OnPreferenceClickListener?.OnPreferenceClick(this);
		}
		internal virtual void OnClick() { }

		// A dialog titled as the preference, with a view and buttons; the answer goes through the change listener.
		internal void Ask(View view, IEnumerable<(int which, string text, EventHandler<DialogClickEventArgs> handler)> buttons)
		{
			var dialog = new Choice(Context);
			dialog.Build(Title, null, view, buttons);
			dialog.Show();
		}
		sealed class Choice : AlertDialog { public Choice(Context c) : base(c) { } }

		public interface IOnPreferenceChangeListener : IJavaObject
		{
			bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue);
		}
		public interface IOnPreferenceClickListener : IJavaObject
		{
			bool OnPreferenceClick(Preference preference);
		}
		public class PreferenceClickEventArgs : EventArgs
		{
			public PreferenceClickEventArgs(bool handled, Preference preference) { Handled = handled; Preference = preference; }
			public bool Handled { get; set; }
			public Preference Preference { get; }
		}
	}

	public class PreferenceCategory : Preference { }

	public class EditTextPreference : Preference
	{
		EditText editText;
		/// <summary>
		/// Setting Text here keeps it in memory only. Android's setText also saves it to the
		/// preferences, which happens here only when the dialog's OK is pressed.
		/// </summary>
		public string Text { get; set; }
		public EditText EditText => editText ??= new EditText(Context) { Id = Android.Resource.Id.Edit };
		internal override string State => Text ?? Store.GetString(Key, Default);

		internal override void OnClick()
		{
			EditText.Text = State ?? "";
			if (EditText.Parent is ViewGroup old) old.RemoveView(EditText);
			Ask(EditText, new (int, string, EventHandler<DialogClickEventArgs>)[]
			{
				(-1, "OK", (s, e) =>
				{
					var value = EditText.Text;
					if (!CallChangeListener(value)) return;
					Text = value;
					Store.Edit().PutString(Key, value).Apply();
					Changed?.Invoke();
				}),
				(-2, "Cancel", null)
			});
		}
	}

	public class ListPreference : Preference
	{
		internal string[] Entries = Array.Empty<string>(), Values = Array.Empty<string>();
		internal override string State => Store.GetString(Key, Default);
		internal override void OnClick() => Ask(null, Entries.Select((entry, i) => (100 + i, entry, (EventHandler<DialogClickEventArgs>)((s, e) =>
		{
			if (!CallChangeListener(Values[i])) return;
			Store.Edit().PutString(Key, Values[i]).Apply();
			Changed?.Invoke();
		}))));
	}

	public class CheckBoxPreference : Preference
	{
		internal override string State => Store.GetBoolean(Key, Default == "true") ? "[x]" : "[ ]";
		internal override void OnClick()
		{
			bool value = !Store.GetBoolean(Key, Default == "true");
			if (!CallChangeListener(Java.Lang.Boxed.Wrap(value))) return;
			Store.Edit().PutBoolean(Key, value).Apply();
			Changed?.Invoke();
		}
	}

	public class PreferenceActivity : Activity
	{
		readonly List<Preference> preferences = new List<Preference>();
		ListView list;
		Rows rows;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			list = new ListView(this) { Id = Android.Resource.Id.List };
			list.Adapter = rows = new Rows(this);
			list.ItemClick += (s, e) => preferences[e.Position].PerformClick();
			SetContentView(list);
		}

		public void AddPreferencesFromResource(int preferencesResId)
		{
			var file = Android.Content.Res.Resources.FileOf("Xml", preferencesResId)
				?? throw new Android.Content.Res.Resources.NotFoundException("XML resource ID #0x" + preferencesResId.ToString("x"));
			var res = Android.Content.Res.Resources.Instance;
			foreach (var e in XDocument.Load(file).Root.Descendants())
			{
				var a = new XmlAttributes(e);
				Preference p = e.Name.LocalName switch
				{
					"PreferenceCategory" => new PreferenceCategory(),
					"EditTextPreference" => new EditTextPreference(),
					"CheckBoxPreference" or "SwitchPreference" => new CheckBoxPreference(),
					"ListPreference" => new ListPreference
					{
						Entries = a["entries"] is string en ? res.Array(en) ?? System.Array.Empty<string>() : System.Array.Empty<string>(),
						Values = a["entryValues"] is string ev ? res.Array(ev) ?? System.Array.Empty<string>() : System.Array.Empty<string>()
					},
					_ => new Preference()
				};
				p.Context = this;
				p.Key = a["key"];
				p.Title = a.Text("title");
				// The default is only used when reading and is never written to the store. Android
				// saves a persistent preference's default when no value is stored yet, so here the
				// shared preferences lack the key until the user changes it.
				p.Default = a.Text("defaultValue");
				p.Summary = a.Text("summary");
				p.Changed = rows.NotifyDataSetChanged;
				preferences.Add(p);
			}
			rows.NotifyDataSetChanged();
		}

		public Preference FindPreference(string key) => preferences.FirstOrDefault(p => p.Key == key);

		// One row a preference: its title, then its summary and value.
		sealed class Rows : BaseAdapter
		{
			readonly PreferenceActivity owner;
			public Rows(PreferenceActivity owner) { this.owner = owner; }
			public override int Count => owner.preferences.Count;
			public override Java.Lang.Object GetItem(int position) => owner.preferences[position];
			public override long GetItemId(int position) => position;
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var p = owner.preferences[position];
				var row = new LinearLayout(owner);
				row.AddView(new TextView(owner) { Text = p.Title ?? p.Key });
				var detail = string.Join(" ", new[] { p.Summary, p.State }.Where(s => !string.IsNullOrEmpty(s)).Distinct());
				if (detail != "") row.AddView(new TextView(owner) { Text = detail });
				return row;
			}
		}
	}
}
