/*
 * Lets a lambda serve as an Android preference-change listener.
 */
using Android.Preferences;
using System;

namespace Torvotor.App.Android.Activities.Settings
{
    public class PreferenceChangeListener : Java.Lang.Object, Preference.IOnPreferenceChangeListener
    {
        public Func<Preference, Java.Lang.Object, Boolean> PreferenceChanged { get; set; }

        public bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue)
        {
            // With no delegate assigned this returns false, which tells Android to reject the new
            // value.
            return PreferenceChanged != null && PreferenceChanged(preference, newValue);
        }
    }
}
