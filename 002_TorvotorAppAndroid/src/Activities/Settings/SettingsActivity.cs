/*
 * Builds the settings screen from XML and fills each summary from the stored settings or the
 * logger. The list stays hidden until the user types a code matching one read from an asset file;
 * that check repeats on every OnStart. Server address and port are saved through a shared lambda
 * listener. The forced-sync and logging-level preferences go through this activity's own
 * OnPreferenceChange. The log-file entry opens a picker, and the chosen file is sent with the
 * current user's ID when someone is logged in.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Helpers;
using Torvotor.Common.Logging;
using Torvotor.Core.Facade.Impl;
using Torvotor.Core.Service.Impl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torvotor.App.Android.Activities.Settings
{
    [Activity(Label = "@string/Settings", Theme = "@style/Torvotor.App", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : PreferenceActivity, Preference.IOnPreferenceChangeListener
    {
        /// <summary>
        /// The preference list view; it is hidden in OnStart and only shown once validateCode
        /// accepts the code.
        /// </summary>
        private global::Android.Views.View settingsView;
        private string securityCode;
        /// <summary>
        /// Full paths kept from opening the picker until a file is chosen, so the picker's index
        /// maps back to a path.
        /// </summary>
        private List<string> loggerFiles;

        protected override void OnCreate(Bundle bundle)
        {
            ApplicationLogging.LogInfo("SettingsActivity :: OnCreate");
            base.OnCreate(bundle);
            this.ActionBar.SetDisplayHomeAsUpEnabled(true);
            this.ActionBar.SetIcon(Resource.Drawable.actionbar_logo);
            this.ActionBar.SetDisplayUseLogoEnabled(true);
            this.ActionBar.SetDisplayHomeAsUpEnabled(false);
            this.ActionBar.SetDisplayShowHomeEnabled(true);
            AddPreferencesFromResource(Resource.Xml.settings);

            // The server address and port are the app's settings, which its connections read.
            var settingChangeListener = new PreferenceChangeListener
            {
                PreferenceChanged = (preference, newValue) =>
                {
                    // The summary shows the new value and is also what gets stored, under the
                    // preference's own key, so one listener serves both address and port.
                    preference.Summary = newValue.ToString();
                    AppSettingsService.Instance.SaveOrUpdateSetting(preference.Key, preference.Summary);
                    // Returning true lets Android keep the new value in the preference.
                    return true;
                }
            };

            var serverPreference = (EditTextPreference)FindPreference("server.address");
            serverPreference.Summary = AppSettingsService.Instance.GetSafeSetting("server.address", string.Empty);
            // Copying the stored value into Text makes the edit box open with the current value
            // instead of whatever the preference held before.
            serverPreference.Text = serverPreference.Summary;
            serverPreference.OnPreferenceClickListener = new DefaultTextPreferenceClickListener();
            serverPreference.OnPreferenceChangeListener = settingChangeListener;

            serverPreference = (EditTextPreference)FindPreference("nms.port");
            serverPreference.Summary = AppSettingsService.Instance.GetSafeSetting("nms.port", string.Empty);
            serverPreference.Text = serverPreference.Summary;
            serverPreference.OnPreferenceClickListener = new DefaultTextPreferenceClickListener();
            serverPreference.OnPreferenceChangeListener = settingChangeListener;

            var forceSyncPreference = FindPreference("initialsync.force");
            // Falls back to "FALSE" when no forced-sync setting has been stored.
            forceSyncPreference.Summary = AppSettingsService.Instance.GetSafeSetting("initialsync.force", "FALSE");
            forceSyncPreference.OnPreferenceChangeListener = this;

            var loggingPreference = FindPreference("logging.level");
            loggingPreference.Summary = ApplicationLogging.GetLogLevel();
            loggingPreference.OnPreferenceChangeListener = this;

            var loggerPreference = FindPreference("send.log.files");
            loggerPreference.PreferenceClick += openLoggerDialog;

            var dbversionPreference = FindPreference("torvotor.db.version");
            // Any failure reading the database version is logged and leaves an empty summary, so
            // the screen still opens.
            try
            {
                string value = SystemService.Instance.GetProperty("mobile.db.version");
                dbversionPreference.Summary = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogInfo("SettingsActivity :: Cannot retrieve the DB version", ex);
                dbversionPreference.Summary = string.Empty;
            }
        }

        /// <summary>
        /// OnStart runs each time the activity becomes visible again, so returning to it hides the
        /// list and asks for the code once more.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            settingsView = FindViewById(global::Android.Resource.Id.List);
            settingsView.Visibility = ViewStates.Invisible;

            Java.Util.Properties properties = new Java.Util.Properties();
            using (Stream stream = this.Assets.Open(Constants.Security.File))
            {
                properties.Load(stream);
            }
            // The expected code is read from the app's asset file on every start rather than kept
            // between starts.
            securityCode = properties.GetProperty(Constants.Security.Code);

            View dialogView = this.LayoutInflater.Inflate(Resource.Layout.DialogSecurity, null);

            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(Resource.String.Security_Validation);
            builder.SetView(dialogView);
            builder.SetNegativeButton(Resource.String.Close_Cancel, delegate
            {
                this.Finish();
            });
            builder.SetPositiveButton(Resource.String.Accept, validateCode);
            // Not cancelable, so back or an outside tap can't dismiss the dialog; only Accept or
            // Cancel can.
            builder.SetCancelable(false);
            builder.Show();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            if (id == global::Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void validateCode(object sender, DialogClickEventArgs e)
        {
            ApplicationLogging.LogInfo("SettingsActivity :: validateCode");

            // The sender is the dialog itself, so the edit box is looked up inside the dialog's
            // view rather than the activity's.
            AlertDialog alert = (AlertDialog)sender;
            EditText editTextCode = (EditText)alert.FindViewById(Resource.Id.securityCodeEditText);
            string code = editTextCode.Text;

            // The comparison is exact and case-sensitive. An empty entry closes the screen, and so
            // does any entry when the asset has no such property and securityCode is null.
            if (!string.IsNullOrEmpty(code) && code.Equals(securityCode))
            {
                settingsView.Visibility = ViewStates.Visible;
            }
            else
            {
                this.Finish();
            }
        }

        private void openLoggerDialog(object sender, Preference.PreferenceClickEventArgs e)
        {
            loggerFiles = ApplicationLogging.GetLoggerFiles();
            // Only file names are shown; loggerFiles keeps the same order, so index n in the list
            // is loggerFiles[n].
            string[] fileNames = loggerFiles.Select(Path.GetFileName).ToArray();
            DialogHelper.ShowListDialog(this, fileNames, Resource.String.Select_file, sendLogFile);
        }

        private void sendLogFile(object sender, DialogClickEventArgs e)
        {
            string filePath = loggerFiles[e.Which];
            sendFile(filePath);
        }

        public string GetExecutingPath()
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + @"\";
            return folder;
        }

        private Boolean sendFile(string filePath)
        {
            SendLogFileResponseCode result;
            if (TorvotorApp.AppContext.User != null)
            {
                // A logged-in user's ID goes with the file; without a user, null is passed.
                result = SupportFacade.Instance.SendLogFile(filePath, TorvotorApp.AppContext.User.UniqueId);
            }
            else
            {
                result = SupportFacade.Instance.SendLogFile(filePath, null);
            }

            // True only for CompletedSuccessfully; every other response code counts as failure.
            return result == SendLogFileResponseCode.CompletedSuccessfully;
        }

        public bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue)
        {
            ApplicationLogging.LogInfo("SettingsActivity :: OnPreferenceChange: {0}", preference.Key);
            var value = string.Empty;

            // A null new value becomes an empty summary.
            if (newValue != null)
            {
                value = newValue.ToString();
            }

            preference.Summary = value;

            // The logging level takes effect at once and forced sync is saved to the app settings;
            // any other key only gets its summary updated.
            if (preference.Key == "logging.level")
            {
                ApplicationLogging.SetLogLevel(preference.Summary);
            }
            else if (preference.Key == "initialsync.force")
            {
                AppSettingsService.Instance.SaveOrUpdateSetting("initialsync.force", preference.Summary);
            }

            ApplicationLogging.LogDebug("SettingsActivity :: OnPreferenceChange: {0}. Previous value = {1}, new value = {2}", preference.Key, preference.Summary, newValue);

            // Always accepts the change, so Android stores the new value too.
            return true;
        }
    }
}
