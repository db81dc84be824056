/*
 * Handles a broadcast whose "ConferenceSessionId" extra carries a session id. A missing or empty
 * id closes the current conference session. Any other id opens IncomingCallActivity with that id
 * as "IncomingId". In both cases the id is then passed to the OnConferenceCallReceived callback.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Torvotor.App.Android.Helpers;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;
using Torvotor.App.Android.Activities.WebRTC;

namespace Torvotor.App.Android.Services.WebRTC
{
    public class ConferenceCallReceiver : BroadcastReceiver
    {
        public OnConferenceCallReceived OnConferenceCallReceived { get; set; }

        public override void OnReceive(Context context, Intent intent)
        {
            ApplicationLogging.LogInfo("ConferenceCallReceiver :: call received");

            string sessionId = (string)intent.Extras.Get("ConferenceSessionId");
            // When no callback is set, the broadcast is only logged, and no session is closed or
            // opened.
            if (OnConferenceCallReceived != null)
            {
                if (string.IsNullOrEmpty(sessionId))
                {
                    WebConferenceHelper.CloseConferenceSession();
                }
                else
                {
                    Intent incomingCallintent = new Intent(context, typeof(IncomingCallActivity));
                    incomingCallintent.PutExtra("IncomingId", sessionId);
                    context.StartActivity(incomingCallintent);
                }
                OnConferenceCallReceived(sessionId);
            }
        }
    }
}
