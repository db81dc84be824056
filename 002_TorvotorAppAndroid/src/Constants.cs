/*
 * Shared values for the app: string keys for intent extras and fragment arguments, numeric request
 * and activity ids, date and time patterns, folder names and media type strings. A key only works
 * if the code that stores a value and the code that reads it use the same constant. Because these
 * are const, C# copies their values into every place that uses them, so a changed value takes
 * effect only after those places are rebuilt.
 */
using System;

namespace Torvotor.App.Android
{
	public class Constants
	{
		public const string appName = "Torvotor";

		#region KEYS FOR INTENTS AND FRAGMENTS

		/// <summary>
		/// The string values differ from the member names in several entries, for example
		/// DisplacementTime maps to "DISPLACMENT_TIME"; the value is what is matched at run time.
		/// </summary>
		public const string WorkOrderBizId = "WORK_ORDER_BIZ_ID";
		public const string Address = "ADDRESS";

		public const string SiteBizId = "SITE_BIZ_ID";
		public const string InstallationBizId = "INSTALLATION_BIZ_ID";
		public const string WorkOrderTypeBizId = "WORK_ORDER_TYPE_BIZ_ID";
		public const string DisplacementTime = "DISPLACMENT_TIME";
		public const string WorkOrderTypeItems = "WORK_ORDER_TYPE_ITEMS";
		public const string ExecutionReason = "EXECUTION_REASON";

		//FRAGMENT KEYS
		public const string Position = "Position";

		public const string Technicians = "Technicians";

		public const string StartNFC = "StartNFC";

		public const string Description = "Description";

		public const string EndNFC = "EndNFC";

		public const string Tag = "Tag";

		public const string WorkerSignature = "WorkerSignature";

		public const string CustomerSignature = "CustomerSignature";

		//CheckList Items
		public const string CheckList = "CheckList";

		//Inputdata
		public const string DataInput = "DataInput";

		//MULTIMEDIA FRAGMENT
		public const string Picture = "Picture";

		//ConsumedAssetFragment data
		public const string ConsumedAsset = "ConsumedAsset";

		public const string WorkOrderData = "WorkOrderData";

		public const string MultimediaData = "MultimediaData";

		//SIGNATURE FRAGMENT
		public const string Signature = "Signature";

		public const string Latitude = "Latitude";

		public const string Longitude = "Longitude";

		//LOCATION SERVICE
		public const string GpsLocation = "GpsLocation";

		//WORK ORDER REASON FRAGMENT
		public const string WorkOrderExecutionReason = "ExecutionReason";

		public const string DP_UNIT = "UNIT";

		public const string GPSLocationService = "GPSLocationService";

		public const string LocationServiceData = "LocationServiceData";

		public const string CompanyKey = "CompanyKey";

		public const string IsSplashScreenShown = "IsSplashScreenShownKey"; 

		public const string WorkerBlocked = "WorkerBlocked";   

		public const string FirstLoginSuccessKey = "FirstLoginSuccessKey"; 

		public const string InitialSynchronization = "InitialSynchronization";

		public const string ConferenceIntent = "ConferenceIntent";

		public const string ConferenceSessionId = "ConferenceSessionId";
		#endregion

		public const int CameraRequestCode = 101;
		#region DateTime formats

		/// <summary>
		/// Standard .NET patterns: MM is the month and mm the minutes, and HH is the 24-hour clock.
		/// </summary>
		public const string date_format = "yyyy-MM-dd";
		public const string date_format_long = "MMM dd, yyyy";
		public const string datetime_format = "yyyy-MM-dd HH:mm";
		public const string hour_format = "HH:mm";
		#endregion
	
		#region folder paths
		public const string TempFolder = "Temp";
		public const string LogsFolder = "Logs";
		public const string MediaFolder = "Media";
		public const string ImagesFolder = "Images";
		public const string AppFolder = "TorvotorCloud";

		public const string CustomersFolder = "Customers";
		public const string SitesFolder = "Sites";
		public const string InstalationsFolder = "Instalations";
		public const string WorkOrdersFolder = "WorkOrders";

		/// <summary>
		/// Unlike the folder names above, these begin with "/", so plain string joining adds the
		/// separator; Path.Combine would treat such a value as rooted and drop the part before it.
		/// </summary>
		public const string PictureSubFolder = "/Pictures";
		public const string VideoSubFolder = "/Videos";
		public const string DocumentSubFolder = "/Documents";
		#endregion

		public static class Security
		{
			/// <summary>
			/// Static fields, not const, so their values can be reassigned while the app runs.
			/// </summary>
			public static string File = "security.properties";
			public static string Code = "security.code";
		}

		public const  int CountDownSeconds = 60;

		public const string ScheduledWorkOrdersCounts = "Scheduled.WorkOrders.Counts";
		public const string FlexibleWorkOrdersCounts = "Flexible.WorkOrders.Counts";

		#region Conference Constants

		public const int IncomingCallActivityId = 19746;
		public const string IncomingCallId = "IncomingId";
		public const string SessionId = "SessionId";
		public const string Technican = "TECHNICIAN";
		#endregion


		public const int AppNotificationId = 5;
		public const string NewMessageKey = "Torvotor.New.Message"; 

		#region Media Type
		/// <summary>
		/// These end in a slash and hold only the type part, so a full type such as "image/png"
		/// begins with mimeTypeIamges.
		/// </summary>
		public const string mimeTypeIamges = "image/";
		public const string mimeTypePng = "image/png";
		public const string mimeTypeJpg = "image/jpg";

		public const string mimeTypeVideos = "video/";
		public const string mimeTypeMp4 = "video/mp4";

		public const string mimeTypePdf = "pdf";
		public const string mimeTypeDoc = "doc";
		#endregion

		//Worker Activity Log
		public const int WorkerActivityId = 19747;
		public const int SelectWorkerActivityId = 19748;

		public const string WorkerUniqueId = "WorkerUniqueId";
		public const string RequestCode = "RequestCodeWorkerActivity";
		public const string CurrentActiveFragment = "CurrentActiveFragment";
	}
}
