/*
 * Starts and ends video conference calls between workers. A menu button opens the worker picker.
 * An outgoing call draws a random six-digit session id, starts signalling, opens the video screen
 * and publishes a JSON request on the chosen worker's topic. An incoming call uses the received id
 * as the session id. The static isRunning flag blocks a second call until hangOut, which is passed
 * to StartSignalling as a callback, closes the screens and clears the flag.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Activities.WebRTC;
using Torvotor.App.Android.Activities.WorkOrders;
using Torvotor.App.Android.Model;
using Torvotor.App.WebRTC;
using Torvotor.Copernico;
using Torvotor.Copernico.Message;
using Torvotor.Copernico.Message.Impl;
using Torvotor.Core.Runtime;
using FM.IceLink;
using System;
using System.Security.Cryptography;
using System.Text;
using Android.App;

namespace Torvotor.App.Android.Helpers
{
    public static class WebConferenceHelper
    {
        /// <summary>
        /// This is the request code for VideoActivity, so hangOut can close that activity with
        /// FinishActivity.
        /// </summary>
        private static readonly int conferenceActivityId = 11011;
        private static bool isRunning = false;

        public static void AddConfereceButton(IMenu menu, Activity context)
        {
            var actionView = menu.FindItem(Resource.Id.actionEmergencia).ActionView;
            var conferenceButton = actionView.FindViewById<ImageButton>(Resource.Id.optionConference);
            conferenceButton.SetBackgroundDrawable(context.Resources.GetDrawable(Resource.Drawable.ic_conference_call));
            conferenceButton.Click += (sender, e) =>
            {
                Intent intent = new Intent(context.ApplicationContext, typeof(WorkersActivity));
                // The same id goes in as an extra and as the request code, so the picker can read
                // it and the result can be matched.
                intent.PutExtra("RequestCodeWorkerActivity", Constants.WorkerActivityId);
                context.StartActivityForResult(intent, Constants.WorkerActivityId);
            };
        }

        public static void OutgoigCall(Activity context, long workerId)
        {
            if (!isRunning)
            {
                byte[] randomBytes = new byte[4];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(randomBytes);
                }
                // Four random bytes are taken modulo 1000000 and zero-padded, giving "000000" to
                // "999999". For example, a value of 42 gives "000042", and 4294967295 gives
                // "967295".
                string sessionId = (BitConverter.ToUInt32(randomBytes, 0) % 1000000).ToString("D6");
                ConferenceHelper.Instance.SessionId = sessionId;
                ConferenceHelper.Instance.StartSignalling(error =>
                {
                    // error happened
                }, context, hangOut);
                context.StartActivityForResult(new Intent(context, typeof(VideoActivity)), conferenceActivityId);
                // WorkerId only picks the topic. The request itself carries the caller's identity.
                sendConferenceMessage(workerId, sessionId);
                isRunning = true;
            }
        }

        public static void IncomingCall(Activity context, string callerId)
        {
            if (!isRunning)
            {
                // Unlike the outgoing path, the flag is set before signalling starts.
                isRunning = true;
                ConferenceHelper.Instance.SessionId = callerId;
                ConferenceHelper.Instance.StartSignalling(error =>
                {
                    // error happened
                }, context, hangOut);
                context.StartActivityForResult(new Intent(context, typeof(VideoActivity)), conferenceActivityId);
            }
        }

        public static void SendHangOutMessage(long workerId)
        {
			TextCEMessage textMessage = new TextCEMessage();
			textMessage.Text = string.Empty;
			textMessage.Properties["CopernicoTopic"] = "conference";
			textMessage.Properties["CopernicoMessageType"] = "TEXT";
			// The time to live is 300000 ms, or five minutes, the same as the conference request.
			// The topic matches sendConferenceMessage, so the same worker's channel receives it.
			textMessage.TimeToLive = 300000L;
			string topic = string.Format("torvotor.mobile.user.{0}.{1}", TorvotorProperties.TenantId, workerId);
			MessageManager.Instance.Publish(textMessage, topic);
        }

        public static void CloseConferenceSession()
        {
			// Any error reported by StopConference is ignored.
			ConferenceHelper.Instance.StopConference(delegate(string error)
				{
				});
		}

        /// <summary>
        /// This runs as the signalling callback. It closes the VideoActivity by its request code,
        /// then the activity that started the call, and only then allows a new call.
        /// </summary>
        private static void hangOut(Activity context)
        {
            context.FinishActivity(conferenceActivityId);
            context.Finish();
            isRunning = false;
        }

        private static void sendConferenceMessage(long workerId, string sessionId)
        {
            ConferenceRequest conferenceRequest = new ConferenceRequest();
            conferenceRequest.SessionId = sessionId;
            // The request names the sender, not the target. The target is addressed only through
            // the topic.
            conferenceRequest.WorkerId = TorvotorApp.AppContext.User.UniqueId;
            conferenceRequest.WorkerName = string.Format("{0} {1}", TorvotorApp.AppContext.User.Name, TorvotorApp.AppContext.User.SureName);
            conferenceRequest.WorkerPhoto = TorvotorApp.WorkerPhoto;
            var jsonMessage = new JsonCEMessage();
            jsonMessage.SetContent(conferenceRequest);
            jsonMessage.Properties["CopernicoTopic"] = "conference";
            jsonMessage.Properties["CopernicoMessageType"] = "JSON";
            jsonMessage.TimeToLive = 300000L;
            string topic = string.Format("torvotor.mobile.user.{0}.{1}", TorvotorProperties.TenantId, workerId);
            MessageManager.Instance.Publish(jsonMessage, topic);
        }
    }
}
