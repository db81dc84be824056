/*
 * Asks for a company identifier before login, stores it in shared preferences and opens
 * LoginActivity. OnCreate skips the form and goes straight to login when a company id is already
 * stored and the first-login flag is set. Otherwise it shows the form, where both the Enter button
 * and the keyboard's Go action run doEnter.
 */
namespace Torvotor.App.Android.Activities.Login
{
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.OS;
    using global::Android.Widget;
    using global::Android.Views;
    using global::Android.Views.InputMethods;

    using Torvotor.App.Android.Helpers;

    /// <summary>
    /// NoHistory removes the activity from the back stack once the user moves on, so Back from the
    /// login screen does not return here.
    /// </summary>
    [Activity(Theme = "@style/Torvotor.App.Login", MainLauncher = false, NoHistory = true, WindowSoftInputMode = SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SelectCompanyActivity : Activity
    {
        private EditText companyEditText;
        private Button enterButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            string companyId = TorvotorApp.SharedPreferences.CompanyId;
            bool firstLoginSuccess = TorvotorApp.SharedPreferences.FirstLoginSuccess;
            // Both conditions must hold to skip the form. A stored id whose first login never
            // succeeded still shows the form, so the id can be typed again. The early return also
            // skips SetContentView, so the view fields stay unset on that path.
            if (!string.IsNullOrEmpty(companyId))
            {
                if (firstLoginSuccess)
                {
                    this.navigatetoLoginActivity();
                    return;
                }
            }

            SetContentView(Resource.Layout.SelectCompany);

            this.companyEditText = FindViewById<EditText>(Resource.Id.companyEditText);
            this.companyEditText.EditorAction += this.checkGoKey;

            this.enterButton = FindViewById<Button>(Resource.Id.btnEnter);
            this.enterButton.Click += this.doEnter;
        }

        private void doEnter(object sender, System.EventArgs e)
        {
            // Empty input is ignored with no message, and nothing is stored.
            if (string.IsNullOrEmpty(this.companyEditText.Text))
            {
                return;
            }

            // The id is written before LoginActivity is started.
            TorvotorApp.SharedPreferences.CompanyId = this.companyEditText.Text;

            this.navigatetoLoginActivity();
            AnimatorHelper.SlideIn(this);
        }

        private void navigatetoLoginActivity ()
        {
            Intent intentLogin = new Intent(this, typeof(LoginActivity));

            this.StartActivity(intentLogin);
        }

        private void checkGoKey(object sender, TextView.EditorActionEventArgs e)
        {
            // Only the Go action is handled here. Other editor actions do nothing in this handler.
            if (e.ActionId == ImeAction.Go)
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                // Hides the soft keyboard before entering, so it does not stay open over the next
                // screen.
                imm.HideSoftInputFromWindow(((EditText)sender).WindowToken, 0);

                this.doEnter(sender, e);
            }
        }
    }
}
