#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Preferences;
using Android.Runtime;
using Torvotor.App.Android.Activities;
using Torvotor.App.Android.Activities.Common;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Services.GPS;
using Torvotor.App.Android.Services.Persistence;
using Torvotor.App.Android.Services.Sensor;
using Torvotor.App.Android.Services.WebRTC;
using Torvotor.Common.Logging;
using Torvotor.Copernico;
using Torvotor.Copernico.Message.Impl;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Facade.Dto;
using Torvotor.Core.Runtime;
using Torvotor.Core.Service.Impl;
using Torvotor.Core.Service.ModelUpdater;
using Torvotor.Core.Service.ModelUpdater.Dto;
using Torvotor.Core.Session;

#endregion

namespace Torvotor.App.Android
{
    /// <summary>
    /// The application: opens the local database, sets the log folder and the tenant, starts the
    /// GPS service and the movement detection and listens for calls; holds the session and what
    /// the screens share.
    /// </summary>
    [Application]
    public class TorvotorApp : Application
    {
        private const int SynchronizeTimeout = 15000;

        private static readonly SharedPreferenceHelper sharedPreferences = new SharedPreferenceHelper();
        private static IDisposable callSubscription;

        public TorvotorApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static LoginHelper AppContext
        {
            get { return LoginHelper.Instance; }
        }

        public static MobileRuntime Runtime
        {
            get { return LoginHelper.Instance.Runtime; }
        }

        public static SharedPreferenceHelper SharedPreferences
        {
            get { return sharedPreferences; }
        }

        /// <summary>
        /// The last position reported by the GPS service.
        /// </summary>
        public static LatLng Location { get; set; }

        /// <summary>
        /// The logged-in worker's photo, kept on the device by FilePersistenceService.
        /// </summary>
        public static byte[] WorkerPhoto
        {
            get { return FilePersistenceService.Instance.Load<byte[]>(workerPhotoId); }
            set { FilePersistenceService.Instance.Save(workerPhotoId, value); }
        }

        public static bool IsWorkerPhotoExists
        {
            get { return WorkerPhoto != null; }
        }

        private static string workerPhotoId
        {
            get { return "WorkerPhoto." + AppContext.User.BizId; }
        }

        public override void OnCreate()
        {
            base.OnCreate();

            DataBaseConnection.Path = Path.Combine(Path.GetDirectoryName(FilesDir.AbsolutePath), "torvotor.db");
            ApplicationLogging.LogFolder = ApplicationFileSystemHelper.ApplicationLogFolder.AbsolutePath;
            // The level chosen in Settings, which keeps it under logging.level.
            ApplicationLogging.SetLogLevel(PreferenceManager.GetDefaultSharedPreferences(this)
                .GetString("logging.level", ApplicationLogging.GetLogLevel()));
            TorvotorProperties.TenantId = SharedPreferences.CompanyId;
            ApplicationLogging.LogInfo("TorvotorApp :: Started for {0}", TorvotorProperties.TenantId);

            StartService(new Intent(this, typeof(GPSLocationService)));

            MovementDetectionService movementDetection = new MovementDetectionService(this);
            movementDetection.OnNotMovingEvent = () => ApplicationLogging.LogDebug("TorvotorApp :: The device is not moving");
            movementDetection.EnableDetection();

            ConferenceCallReceiver callReceiver = new ConferenceCallReceiver();
            callReceiver.OnConferenceCallReceived = conferenceInfo => ApplicationLogging.LogInfo("TorvotorApp :: Call notice {0}", conferenceInfo);
            RegisterReceiver(callReceiver, new IntentFilter(Constants.ConferenceIntent));
        }

        /// <summary>
        /// Hands the call notices sent to the logged-in worker (CopernicoTopic "conference": a
        /// call request, or an empty text to hang up) to the call receiver as broadcasts, and shows
        /// their text messages (CopernicoTopic "message") as the app's notification.
        /// </summary>
        public static void ListenForCalls()
        {
            StopListeningForCalls();
            try
            {
                callSubscription = MessageManager.Instance.Subscribe(TorvotorProperties.UserTopic(AppContext.User.UniqueId), message =>
                {
                    string topic;
                    TextCEMessage textMessage = message as TextCEMessage;
                    if (textMessage != null && message.Properties.TryGetValue("CopernicoTopic", out topic) && topic == "conference")
                    {
                        Intent intent = new Intent(Constants.ConferenceIntent);
                        intent.PutExtra(Constants.ConferenceSessionId, textMessage.Text);
                        Application.Context.SendBroadcast(intent);
                    }
                    else if (textMessage != null && message.Properties.TryGetValue("CopernicoTopic", out topic) && topic == "message")
                    {
                        Intent intent = new Intent(Context, typeof(MessageDetailsActivity));
                        intent.PutExtra(Constants.NewMessageKey, textMessage.Text);
                        notify(Resource.String.New_message, textMessage.Text, intent);
                    }
                });
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("TorvotorApp :: Cannot listen for calls", ex);
            }
        }

        /// <summary>
        /// Ends ListenForCalls' subscription: at log-out nothing more comes for that worker.
        /// </summary>
        public static void StopListeningForCalls()
        {
            if (callSubscription != null)
            {
                callSubscription.Dispose();
                callSubscription = null;
            }
        }

        /// <summary>
        /// Tells the worker of the orders the server assigned or changed, with how many are
        /// scheduled (to acknowledge) and how many flexible.
        /// </summary>
        public static void ShowWorkOrderNotice(List<string> workOrdersBizId)
        {
            List<WorkOrder> workOrders = workOrdersBizId.Select(WorkOrderService.Instance.GetWorkOrderByBizId).Where(workOrder => workOrder != null).ToList();
            int scheduled = workOrders.Count(workOrder => workOrder.PlannedTime.HasValue);
            int flexible = workOrders.Count(workOrder => !workOrder.PlannedTime.HasValue);
            Intent intent = new Intent(Context, typeof(SendACKMessageActivity));
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra("Scheduled.WorkOrders.Counts", scheduled);
            intent.PutExtra("Flexible.WorkOrders.Counts", flexible);
            intent.PutExtra("WORK_ORDER_BIZ_ID", string.Join(",", workOrdersBizId));
            Context.StartActivity(intent);
            // The same text as the notice: scheduled orders first, then flexible ones.
            int text = scheduled > 0 ? Resource.String.One_new_wo_assigned : flexible > 0 ? Resource.String.Flex_is_avail : Resource.String.New_work_order;
            notify(Resource.String.New_work_order, Context.GetString(text), new Intent(Context, typeof(NotificationActivity)));
        }

        /// <summary>
        /// Posts the app's notification, replacing the one before; a tap starts the intent.
        /// </summary>
        private static void notify(int title, string text, Intent intent)
        {
            Notification notification = new Notification.Builder(Context)
                .SetContentTitle(Context.GetString(title))
                .SetContentText(text)
                .SetSmallIcon(Resource.Drawable.actionbar_logo)
                .SetContentIntent(PendingIntent.GetActivity(Context, 0, intent, PendingIntentFlags.UpdateCurrent))
                .SetAutoCancel(true)
                .Build();
            ((NotificationManager)Context.GetSystemService(NotificationService)).Notify(Constants.AppNotificationId, notification);
        }

        /// <summary>
        /// Asks the server for the worker's data (the logged-in worker unless a login and password
        /// hash are given) and applies the model updates of its answer, which comes on the reply
        /// topic the request names; CommunicationError when no answer comes.
        /// </summary>
        public static async Task<SynchronizeResponseCode> Synchronize(string login = null, string passwordHash = null)
        {
            string replyTopic = string.Format("torvotor.mobile.sync.{0}.{1}", TorvotorProperties.TenantId, Guid.NewGuid().ToString("N"));
            TaskCompletionSource<JsonCEMessage> answer = new TaskCompletionSource<JsonCEMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            try
            {
                using (MessageManager.Instance.Subscribe(replyTopic, message => answer.TrySetResult(message as JsonCEMessage)))
                {
                    ServerChannel.Send("sync", new { Login = login ?? AppContext.User.Login, Password = passwordHash ?? AppContext.User.Password, ReplyTo = replyTopic });
                    if (await Task.WhenAny(answer.Task, Task.Delay(SynchronizeTimeout)) != answer.Task || answer.Task.Result == null)
                    {
                        ApplicationLogging.LogInfo("TorvotorApp :: No answer to the synchronization");
                        return SynchronizeResponseCode.CommunicationError;
                    }
                }
                JsonCEMessage reply = answer.Task.Result;
                SynchronizeResponseCode code = (SynchronizeResponseCode)Enum.Parse(typeof(SynchronizeResponseCode), reply.Properties["SynchronizeResponseCode"]);
                if (code == SynchronizeResponseCode.CompletedSuccessfully)
                {
                    ModelUpdaterService.Instance.ApplyModelUpdates(reply.GetContent<List<ModelUpdate>>());
                }
                ApplicationLogging.LogInfo("TorvotorApp :: Synchronization: {0}", code);
                return code;
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("TorvotorApp :: Synchronization failed", ex);
                return SynchronizeResponseCode.CommunicationError;
            }
        }
    }
}
