using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Widget;
using FM.IceLink;
using FM.IceLink.WebRTC;
using Torvotor.App.Android;
using Torvotor.Copernico;
using Torvotor.Copernico.Message;
using Torvotor.Copernico.Message.Impl;
using Torvotor.Core.Runtime;
using VALMEBEX.Video;

namespace Torvotor.App.WebRTC
{
    /// <summary>
    /// The app's one video call over IceLink. The signalling is the app's messaging: a conference
    /// that starts publishes its candidate on the topic of the session SessionId, and the
    /// conferences already there link to it. A linked peer's video shows in an AndroidOpenGLView in
    /// the video screen's layout. The call ends when the peer leaves or the conference stops, and
    /// then the activity given to StartSignalling goes to the hang-up action given with it.
    /// </summary>
    public class ConferenceHelper
    {
        private static readonly ConferenceHelper instance = new ConferenceHelper();

        private Activity context;
        private Action<Activity> hangOut;
        private LocalMediaStream localMedia;
        private RelativeLayout layout;
        private Conference conference;
        private IDisposable signalling;
        private string signallingError;
        private readonly Dictionary<string, AndroidOpenGLView> peerViews = new Dictionary<string, AndroidOpenGLView>();

        public static ConferenceHelper Instance
        {
            get { return instance; }
        }

        public string SessionId { get; set; }

        /// <summary>
        /// Where the conferences of a session find each other.
        /// </summary>
        private static string SessionTopic(string sessionId)
        {
            return string.Format("torvotor.conference.{0}.{1}", TorvotorProperties.TenantId, sessionId);
        }

        public void StartSignalling(Action<string> callback, Activity context, Action<Activity> hangOut)
        {
            this.context = context;
            this.hangOut = hangOut;
            if (signalling != null)
            {
                signalling.Dispose();
            }
            try
            {
                signalling = MessageManager.Instance.Subscribe(SessionTopic(SessionId), onSignal);
                signallingError = null;
            }
            catch (Exception e)
            {
                signalling = null;
                signallingError = e.Message;
            }
            callback(signallingError);
        }

        /// <summary>
        /// The camera's video shows in the container; the peers' in the layout that holds it.
        /// </summary>
        public void StartLocalMedia(RelativeLayout container, Action<string> callback)
        {
            try
            {
                localMedia = new LocalMediaStream();
                container.AddView(localMedia.VideoControl);
                layout = ((Activity)container.Context).FindViewById<RelativeLayout>(Resource.Id.mainRelativeLayout);
                callback(null);
            }
            catch (Exception e)
            {
                callback(e.Message);
            }
        }

        public void StopLocalMedia(Action<string> callback)
        {
            if (localMedia != null)
            {
                localMedia.Stop();
                localMedia = null;
            }
            callback(null);
        }

        public void PauseLocalVideo()
        {
            if (localMedia != null)
                localMedia.PauseVideo();
        }

        public void ResumeLocalVideo()
        {
            if (localMedia != null)
                localMedia.ResumeVideo();
        }

        public void UseNextVideoDevice()
        {
            if (localMedia != null)
                localMedia.UseNextVideoDevice();
        }

        /// <summary>
        /// Fails with the signalling's error when the signalling did not start.
        /// </summary>
        public void StartConference(Action<string> callback)
        {
            if (signalling == null)
            {
                callback(signallingError);
                return;
            }
            Activity screen = (Activity)layout.Context;
            conference = new Conference(localMedia);
            conference.OnLinkUp += peer => screen.RunOnUiThread(() => showPeer(peer));
            conference.OnLinkVideoFrame += (peer, frame) => screen.RunOnUiThread(() =>
            {
                AndroidOpenGLView view;
                if (peerViews.TryGetValue(peer, out view))
                    view.Render(Java.Lang.Object.GetObject<VALMEBEX.Video.Buffer>(frame, JniHandleOwnership.TransferLocalRef));
            });
            conference.OnLinkDown += peer => screen.RunOnUiThread(() =>
            {
                hidePeer(peer);
                hangUp();
            });
            TextCEMessage join = new TextCEMessage();
            join.Text = conference.Candidate;
            join.Properties["CopernicoTopic"] = "conference";
            join.Properties["CopernicoMessageType"] = "TEXT";
            MessageManager.Instance.Publish(join, SessionTopic(SessionId));
            callback(null);
        }

        public void StopConference(Action<string> callback)
        {
            if (conference != null)
            {
                conference.Leave();
                conference = null;
            }
            if (signalling != null)
            {
                signalling.Dispose();
                signalling = null;
            }
            hangUp();
            callback(null);
        }

        /// <summary>
        /// A conference that joined the session: this one links to it.
        /// </summary>
        private void onSignal(BaseCEMessage message)
        {
            Conference current = conference;
            string candidate = ((TextCEMessage)message).Text;
            if (current != null && candidate != current.Candidate)
                current.Link(candidate);
        }

        private void showPeer(string peer)
        {
            AndroidOpenGLView view = new AndroidOpenGLView(layout.Context, Scale.Contain);
            peerViews[peer] = view;
            layout.AddView(view);
        }

        private void hidePeer(string peer)
        {
            AndroidOpenGLView view;
            if (peerViews.TryGetValue(peer, out view))
            {
                peerViews.Remove(peer);
                layout.RemoveView(view);
            }
        }

        /// <summary>
        /// Once a call: the signalling's activity goes to the hang-up action.
        /// </summary>
        private void hangUp()
        {
            var activity = context;
            context = null;
            if (activity != null)
                hangOut(activity);
        }
    }
}
