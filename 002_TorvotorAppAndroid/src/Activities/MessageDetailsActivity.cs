using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Widget;

namespace Torvotor.App.Android.Activities
{
    /// <summary>
    /// SingleTask means a new message intent can reuse the running instance. OnCreate does not run
    /// again in that case; OnNewIntent shows the new text.
    /// </summary>
    [Activity(Theme = "@style/Torvotor.App", MainLauncher = false, ScreenOrientation=ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class MessageDetailsActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.MessageDetailsActivity_Layout);

            // Throws if the activity is started without extras.
            string message = Intent.Extras.GetString("Torvotor.New.Message");
            TextView messageTextView = FindViewById<TextView>(Resource.Id.MessageDetailTextView);
            messageTextView.Text = message;
        }

        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            FindViewById<TextView>(Resource.Id.MessageDetailTextView).Text = intent.Extras.GetString(Constants.NewMessageKey);
        }
    }
}
