/*
 * Selects the whole current value of a text preference when it is clicked, so typing replaces it,
 * and reports failure instead of throwing.
 */
using Android.Preferences;
using Torvotor.Common.Logging;
using Java.Lang;

namespace Torvotor.App.Android.Activities.Settings
{
    public class DefaultTextPreferenceClickListener : Object, Preference.IOnPreferenceClickListener
    {
        public bool OnPreferenceClick(Preference preference)
        {
            try
            {
                SelectAllText((EditTextPreference)preference);
                return true;
            }
            catch
            {
                // Any exception, including a failed cast when the preference isn't an
                // EditTextPreference, returns false.
                return false;
            }
        }

        private void SelectAllText(EditTextPreference editTextPreference)
        {
            editTextPreference.EditText.SetSelection(0, editTextPreference.EditText.Length());
        }
    }
}
