/*
 * Hashes the entered password together with the login, then, before the device's first successful
 * login or while the initialsync.force setting reads TRUE, awaits a server synchronization with
 * those credentials. Only a refusal from the server ends the attempt there; a communication error
 * shows a notice and falls through to the local check. The local check through the app context
 * decides the login. On success it records the first login, starts listening for calls, subscribes
 * to work-order changes, sets the language and replaces itself with the main menu.
 */
namespace Torvotor.App.Android.Activities.Login
{
    using System;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.OS;
    using global::Android.Views;
    using global::Android.Widget;

    using Torvotor.App.Android.Helpers;
    using Torvotor.Core.Facade.Dto;
    using Torvotor.Core.Runtime;
    using Torvotor.Core.Service.Impl;

    /// <summary>
    /// Logs a local worker in. The first login, or one after initialsync.force was set,
    /// synchronizes with the server first, so the workers are on the device; a login that the
    /// server refuses is refused.
    /// </summary>
    [Activity(Theme = "@style/Torvotor.App.Login", WindowSoftInputMode = SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : Activity
    {
        private EditText loginEditText;
        private EditText passwordEditText;
        private Button loginButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Login);

            this.loginEditText = FindViewById<EditText>(Resource.Id.loginEditText);
            this.passwordEditText = FindViewById<EditText>(Resource.Id.passwordEditText);
            this.loginButton = FindViewById<Button>(Resource.Id.btnLogin);
            this.loginButton.Click += this.doLogin;
        }

        /// <summary>
        /// The button is disabled at the start so it can't be pressed again while the
        /// synchronization is awaited; every path that keeps this screen open turns it back on.
        /// </summary>
        private async void doLogin(object sender, EventArgs e)
        {
            string login = this.loginEditText.Text;
            // Only this hash goes to the synchronization and to UserLogin; the plain password text
            // is not passed on.
            string passwordHash = PasswordHashHelper.CreateHash(login, this.passwordEditText.Text);
            this.loginButton.Enabled = false;

            // The tenant is set from the stored company before either the synchronization or the
            // local login runs.
            TorvotorProperties.TenantId = TorvotorApp.SharedPreferences.CompanyId;
            // The comparison ignores case and a missing setting counts as FALSE, so "true" or
            // "True" forces a sync and any other value does not.
            bool forceSync = "TRUE".Equals(AppSettingsService.Instance.GetSafeSetting("initialsync.force", "FALSE"), StringComparison.OrdinalIgnoreCase);
            if (!TorvotorApp.SharedPreferences.FirstLoginSuccess || forceSync)
            {
                SynchronizeResponseCode response = await TorvotorApp.Synchronize(login, passwordHash);
                if (response == SynchronizeResponseCode.CompletedSuccessfully)
                {
                    // The flag is cleared only after a successful sync, so a failed one is tried
                    // again at the next login.
                    AppSettingsService.Instance.UpdateSetting("initialsync.force", "FALSE");
                }
                else if (response == SynchronizeResponseCode.UnableAuthenticateUser)
                {
                    // The server refused this login: the phone's own copy of the password may be old.
                    this.loginButton.Enabled = true;
                    Toast.MakeText(this, Resource.String.LoginError, ToastLength.Short).Show();
                    return;
                }
                else if (response == SynchronizeResponseCode.CommunicationError)
                {
                    // There is no return here: the local check runs against whatever workers are
                    // already on the device.
                    Toast.MakeText(this, Resource.String.ServerUnreachable, ToastLength.Short).Show();
                }
            }

            // Any other response code also reaches this point, as does a skipped synchronization.
            this.loginButton.Enabled = true;
            // A null result means the local login failed.
            if (TorvotorApp.AppContext.UserLogin(login, passwordHash) == null)
            {
                Toast.MakeText(this, Resource.String.LoginError, ToastLength.Short).Show();
                return;
            }

            TorvotorApp.SharedPreferences.FirstLoginSuccess = true;
            TorvotorApp.ListenForCalls();
            TorvotorApp.Runtime.WorkOrderAckService.OnWorkOrderChanged += TorvotorApp.ShowWorkOrderNotice;
            WorkerHelper.SetApplicationLanguage(this);

            this.StartActivity(new Intent(this, typeof(MainMenuActivity)));
            AnimatorHelper.SlideIn(this);
            // Finishing removes the login screen from the back stack, so Back from the main menu
            // does not return to it.
            this.Finish();
        }
    }
}
