using System;
using Android.App;
using Android.Widget;
using FM.IceLink;
using FM.IceLink.WebRTC;

namespace Torvotor.App.WebRTC
{
    /// <summary>
    /// The app's one video call over IceLink. The conference joins the session SessionId and links
    /// to its peers; the call ends when the peer leaves or the conference stops, and then the
    /// activity given to StartSignalling goes to the hang-up action given with it.
    /// </summary>
    public class ConferenceHelper
    {
        private static readonly ConferenceHelper instance = new ConferenceHelper();

        private Activity context;
        private Action<Activity> hangOut;
        private LocalMediaStream localMedia;
        private Conference conference;

        public static ConferenceHelper Instance
        {
            get { return instance; }
        }

        public string SessionId { get; set; }

        public void StartSignalling(Action<string> callback, Activity context, Action<Activity> hangOut)
        {
            this.context = context;
            this.hangOut = hangOut;
            callback(null);
        }

        /// <summary>
        /// The camera's video shows in the container.
        /// </summary>
        public void StartLocalMedia(RelativeLayout container, Action<string> callback)
        {
            try
            {
                localMedia = new LocalMediaStream();
                container.AddView(localMedia.VideoControl);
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

        public void StartConference(Action<string> callback)
        {
            conference = new Conference(localMedia);
            conference.OnLinkDown += peer => hangUp();
            conference.Join(SessionId);
            callback(null);
        }

        public void StopConference(Action<string> callback)
        {
            if (conference != null)
            {
                conference.Leave();
                conference = null;
            }
            hangUp();
            callback(null);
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
