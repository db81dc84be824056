/*
 * Ends the current session. It shows a toast, logs the user out and stops listening for calls.
 * Then it restarts the app at the splash screen. ClearTask with NewTask removes all existing
 * activities from the task, and NewTask is needed because the activity is started from the
 * application context.
 */
using Torvotor.Common.Logging;
using Torvotor.Core.Session;
using Torvotor.App.Android.Activities.Login;
using Torvotor.Core.DataAccess.Model;
using Android.Content;
using Android.Widget;
using Java.Lang;

namespace Torvotor.App.Android.Helpers
{
	public static class CommonUtilsHelper
	{
		public static void KillSession()
		{
			ApplicationLogging.LogDebug ("CommonUtilsHelper :: KillSession");
			ApplicationLogging.LogInfo ("Killing current session...");
			global::Android.Widget.Toast.MakeText (global::Android.App.Application.Context, "New login is needed", ToastLength.Short).Show();
            LoginHelper.Instance.UserLogout ();
            TorvotorApp.StopListeningForCalls ();
			Intent intent = new Intent (global::Android.App.Application.Context, typeof (SplashActivity));
			intent.AddFlags (ActivityFlags.ClearTask);
			intent.AddFlags (ActivityFlags.NewTask);
			global::Android.App.Application.Context.StartActivity (intent);
		}
	}
}
