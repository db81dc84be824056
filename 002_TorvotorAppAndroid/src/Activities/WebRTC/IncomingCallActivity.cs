using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Torvotor.App.Android.Helpers;
using System;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Util;

namespace Torvotor.App.Android.Activities.WebRTC
{
	//// Will display on locked screen when incoming call
    [Activity(Label = "IncomingCallActivity", Theme = "@style/Torvotor.App.HalfTransparent", ScreenOrientation = ScreenOrientation.Portrait)]
    public class IncomingCallActivity : Activity
    {
        Model.ConferenceRequest callInfo;
        Ringtone ringtone;

        protected override void OnCreate(Bundle bundle)
        {
            // Window flags are added before SetContentView so the call screen can appear over the
            // lock screen and wake the display.
            base.OnCreate(bundle);

            //// Set screen flags to display activity on locked screen
			Window.AddFlags(WindowManagerFlags.DismissKeyguard | 
							WindowManagerFlags.KeepScreenOn | 
							WindowManagerFlags.ShowWhenLocked | 
							WindowManagerFlags.TurnScreenOn);

			SetContentView(Resource.Layout.incoming_call);

            //// Deserialize call object
            callInfo = Model.ConferenceRequest.Deserialize(this.Intent.Extras.GetString("IncomingId"));

            ImageView workerImage = this.FindViewById<ImageView>(Resource.Id.incomingCallImage);


            // A call without a photo keeps the layout's default image; a non-null array is decoded
            // as a bitmap.
            if (callInfo.WorkerPhoto != null)
            {
                workerImage.SetImageBitmap(BitmapFactory.DecodeByteArray(callInfo.WorkerPhoto, 0, callInfo.WorkerPhoto.Length));
            }

            TextView workerName = this.FindViewById<TextView>(Resource.Id.incomingCallName);
            workerName.Text = callInfo.WorkerName;

            Button btnAccept = FindViewById<Button>(Resource.Id.btnAccept);
            btnAccept.Click += delegate
            {
				WebConferenceHelper.IncomingCall(this, callInfo.SessionId);
            };

			Button btnDecline = FindViewById<Button>(Resource.Id.btnDecline);
            btnDecline.Click += delegate
            {
                // Declining tells the caller by worker id before the screen closes; accepting
                // leaves this activity open under the call screen until that closes.
                WebConferenceHelper.SendHangOutMessage(callInfo.WorkerId);

                Finish();
            };

            // The ringtone is only created here; playback follows the visible lifetime in OnResume
            // and OnPause.
            global::Android.Net.Uri ringtoneUri = RingtoneManager.GetDefaultUri(RingtoneType.Ringtone);
	        ringtone = RingtoneManager.GetRingtone(this.ApplicationContext, ringtoneUri);
        }

		protected override void OnResume()
		{
			base.OnResume();
            // Ringing starts each time the screen returns to the foreground, so it resumes after
            // an interruption.
            ringtone.Play();
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Stopping on pause keeps the ring from going on once the screen is hidden, declined
			// or accepted.
			ringtone.Stop();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// The accepted call's screen has closed: the call is over, so this screen goes too,
			// before it would resume and ring again.
			Finish();
		}
    }
}
