/*
 * Sends a tapped notification on to the main menu when a user is signed in, otherwise to the login
 * screen.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Widget;
using Android.Content.Res;

namespace Torvotor.App.Android.Activities
{	
	[Activity(Theme = "@style/Torvotor.App", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
	public class NotificationActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Intent intent = new Intent(this, ((TorvotorApp.AppContext.User != null) ? typeof(MainMenuActivity) : typeof(Torvotor.App.Android.Activities.Login.LoginActivity)));
			intent.AddFlags(ActivityFlags.NoHistory);
			intent.AddFlags(ActivityFlags.NewTask);
			// With NewTask, ClearTask empties the task first, so the chosen screen starts alone
			// with nothing to go back to.
			intent.AddFlags(ActivityFlags.ClearTask);
			this.StartActivity(intent);
		}
	}
}
