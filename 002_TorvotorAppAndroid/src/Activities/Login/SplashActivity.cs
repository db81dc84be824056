namespace Torvotor.App.Android.Activities.Login
{
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.OS;

    /// <summary>
    /// The launcher: goes on to the company screen, which skips to login when it can.
    /// </summary>
    [Activity(Theme = "@style/Torvotor.App.Login", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.StartActivity(new Intent(this, typeof(SelectCompanyActivity)));
            this.Finish();
        }
    }
}
