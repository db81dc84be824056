/*
 * Wraps the app's default shared preferences for three values: the company id, whether the splash
 * screen was shown and whether a first login succeeded. Each getter reads the preference store
 * afresh and returns an empty string or false when the key is absent. Each setter opens a new
 * editor and calls Apply, which updates the in-memory values at once and writes to disk in the
 * background.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Helpers
{
    public class SharedPreferenceHelper
    {
        ISharedPreferences AppPreference
        {
            // Uses the application context, so the helper works without an activity.
            get { return PreferenceManager.GetDefaultSharedPreferences(Application.Context); }
        }
        ISharedPreferencesEditor AppPreferenceEditor
        {
            get { return AppPreference.Edit(); }
        }

        public string CompanyId
        {
            get
            {
                return AppPreference.GetString("CompanyKey", "");
            }

            set
            {
                ISharedPreferencesEditor prefEditor = AppPreferenceEditor;
                prefEditor.PutString("CompanyKey", value);
                prefEditor.Apply();
            }
        }

        public bool IsSplashScreenShown
        {
            get
            {
                return AppPreference.GetBoolean("IsSplashScreenShownKey", false);
            }

            set
            {
                ISharedPreferencesEditor prefEditor = AppPreferenceEditor;
                prefEditor.PutBoolean("IsSplashScreenShownKey", value);
                prefEditor.Apply();
            }
        }

        public bool FirstLoginSuccess
        {
            get
            {
                return AppPreference.GetBoolean("FirstLoginSuccessKey", false);
            }

            set
            {
                ISharedPreferencesEditor prefEditor = AppPreferenceEditor;
                prefEditor.PutBoolean("FirstLoginSuccessKey", value);
                prefEditor.Apply();
            }
        }
    }
}
