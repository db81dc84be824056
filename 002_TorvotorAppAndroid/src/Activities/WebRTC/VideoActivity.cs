/*
 * Runs a video call screen over the shared ConferenceHelper. On creation it loads the native audio
 * and video libraries, starts local media once, and starts the conference from the media callback
 * only when that reports no error. The started flags and the local video container are static, so
 * a new instance reuses running media instead of starting it again. Leaving, back, Finish or
 * OnDestroy all go through Stop, which ends the conference, then local media, and clears the
 * shared state. Pause and resume detach and reattach the local preview and pause or resume local
 * video.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DefaultProviders = FM.IceLink.WebRTC.DefaultProviders;
using System;
using Java.Lang;
using Torvotor.App.WebRTC;
using FM.IceLink.WebRTC;

namespace Torvotor.App.Android.Activities.WebRTC
{
    [Activity(Label = "VideoActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class VideoActivity:global::Android.App.Activity 
    {
        private ConferenceHelper conferenceHelper;
        /// <summary>
        /// Static, so the flags are shared by every instance and outlive a single activity object.
        /// </summary>
        private static bool LocalMediaStarted;
        private static bool ConferenceStarted;
        private RelativeLayout Layout;
        private Button LeaveButton;
        private TextView SessionId;

        /// <summary>
        /// The view the local camera preview is rendered into. It belongs to whichever instance
        /// first created it and is moved into the layout of the instance in front.
        /// </summary>
        private static RelativeLayout Container;

        private GestureDetector GestureDetector;
        private class OnGestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly ConferenceHelper ConferenceHelper;
            public OnGestureListener(ConferenceHelper conferenceHelper)
            {
                ConferenceHelper = conferenceHelper;
            }
            /// <summary>
            /// Each double tap moves to the next video device, and returning true consumes the
            /// gesture.
            /// </summary>
            public override bool OnDoubleTap(MotionEvent e)
            {
                ConferenceHelper.UseNextVideoDevice();
                return true;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Load up the UI.
            base.OnCreate(bundle);
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            SetContentView(Resource.Layout.activity_webrtc_video);

            //Layout container for the video views and the LeaveButton.
            Layout = (RelativeLayout)FindViewById(Resource.Id.mainRelativeLayout);

            //Leave conference button.
            LeaveButton = (Button)FindViewById(Resource.Id.LeaveButton);

            //Session Id.
            SessionId = (TextView)FindViewById(Resource.Id.SessionId);

            conferenceHelper = ConferenceHelper.Instance;

            // Java ignores repeat loads of a library already loaded, so running this on every
            // OnCreate is harmless. The libraries are loaded before local media starts.
            JavaSystem.LoadLibrary("audioprocessing");
            JavaSystem.LoadLibrary("audioprocessingJNI");
            JavaSystem.LoadLibrary("opus");
            JavaSystem.LoadLibrary("opusJNI");
            JavaSystem.LoadLibrary("vpx");
            JavaSystem.LoadLibrary("vpxJNI");

            LeaveButton.Click += LeaveButton_Click;
            SessionId.Text = conferenceHelper.SessionId;

            // Fed from OnTouchEvent, which gives the detector each touch before the base handler.
            GestureDetector = new GestureDetector(this, new OnGestureListener(conferenceHelper));

            //Local video container.
            var container = (RelativeLayout)FindViewById(Resource.Id.localVideoContainer);

            // Only the first instance since the last Stop stores its own container, which
            // StartLocalMedia renders into; later instances keep the earlier one and show the hint
            // only once.
            if (Container == null)
            {
                Container = container;
                Toast.MakeText(this, "Double tap to switch camera.", ToastLength.Short).Show();
            }
            // This layout's fresh container is always removed; OnResume adds the stored Container
            // instead, so the layout never holds two previews.
            Layout.RemoveView(container);

            if (!LocalMediaStarted)
            {
                StartLocalMedia();
            }            
        }

        private void StartLocalMedia()
        {
            // Set required Android context for capturing audio/video media.
            DefaultProviders.AndroidContext = this;

            // Start local media.
            LocalMediaStarted = true;
            // The flag is set before the asynchronous start, so an instance created meanwhile
            // won't start media again. The conference starts only from this success path.
            conferenceHelper.StartLocalMedia(Container, error =>
            {
                if (error != null)
                {
                    Alert(error);
                }
                // Start conference when local media is running
                else if(!ConferenceStarted)
                {
                    StartConference();
                }
            });
        }

        private void StopLocalMedia()
        {
            conferenceHelper.StopLocalMedia(error =>
            {
                if (error != null)
                {
                    Alert(error);
                }
            });
        }

        private void StartConference()
        {
            // Set before the asynchronous start so the media callback can't start a second
            // conference.
            ConferenceStarted = true;
            conferenceHelper.StartConference(error =>
            {
                if (error != null)
                {
                    Alert(error);
                }
            });
        }

        private void StopConference()
        {
            conferenceHelper.StopConference(error =>
            {
                if (error != null)
                {
                    Alert(error);
                }
            });
        }
        private void LeaveButton_Click(object sender, EventArgs e)
        { 
            Finish();
        }

        public override void OnBackPressed()
        {
            Finish();
        }

        public override void Finish()
        {
            // Stop runs from both Finish and OnDestroy; the flags make the second call do nothing.
            Stop();
            base.Finish();
        }

        /// <summary>
        /// A stopped screen keeps its call, as when another screen covers it for a while; the call
        /// ends when the screen goes.
        /// </summary>
        protected override void OnDestroy()
        {
            Stop();
            base.OnDestroy();
        }
        private void Stop()
        {
            // The conference is stopped before local media, and each flag is cleared right away
            // rather than when the stop callback returns.
            if (ConferenceStarted)
            {
                StopConference();
                ConferenceStarted = false;
            }
            if (LocalMediaStarted)
            {
                StopLocalMedia();
                LocalMediaStarted = false;
            }
            // Reset the global container to simplify switching between calls.
            Container = null;
        }
        protected override void OnPause()
        {
            // Local video is paused while the screen is not in front.
            if (LocalMediaStarted)
            {
                conferenceHelper.PauseLocalVideo();
            }
            if (Container != null)
            {
                // A view can have only one parent, so the preview is detached here to let OnResume
                // or another instance add it.
                Layout.RemoveView(Container);
            }
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (Container != null)
            {
                // Reverse of OnPause: the view is attached first, then local video resumes.
                Layout.AddView(Container);
            }
            if (LocalMediaStarted)
            {
                conferenceHelper.ResumeLocalVideo();
            }
        }

        public override bool OnTouchEvent(MotionEvent evt)
        {
            // A touch the detector handles, such as a double tap, doesn't reach the base handler.
            if (GestureDetector != null && GestureDetector.OnTouchEvent(evt))
            {
                return true;
            }
            return base.OnTouchEvent(evt);
        }

        private void Alert(string format, params object[] args)
        {
            // Built on the UI thread so the helper's callbacks can raise alerts whatever thread
            // they run on.
            RunOnUiThread(() =>
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                // A bare error text is shown as it is, so braces in it are kept.
                builder.SetMessage(args.Length == 0 ? format : string.Format(format, args));
                // The button has no action of its own; it only dismisses the dialog.
                builder.SetPositiveButton("OK", (sender, e) =>
                {
                });
                builder.Show();
            });
        }
    }
}
