// Resource ids of the app, one field a resource (kept in the repo as Xamarin keeps it).

namespace Torvotor.App.Android
{
    public partial class Resource
    {
        public partial class Attribute
        {
        }

        public partial class Drawable
        {
            public const int HeaderBlockUserButtonRound = 0x7f020000;
            public const int HeaderUnblockUserButtonRound = 0x7f020001;
            public const int TabMultimediaDocumentIcon = 0x7f020002;
            public const int TabMultimediaImageIcon = 0x7f020003;
            public const int TabMultimediaVideoIcon = 0x7f020004;
            public const int actionbar_logo = 0x7f020005;
            public const int camera48 = 0x7f020006;
            public const int camera48_disabled = 0x7f020007;
            public const int cloudIcon = 0x7f020008;
            public const int djangoworker_logo_home = 0x7f020009;
            public const int document_48 = 0x7f02000a;
            public const int download_48 = 0x7f02000b;
            public const int edit_icon = 0x7f02000c;
            public const int ic_conference_call = 0x7f02000d;
            public const int ic_event = 0x7f02000e;
            public const int ic_launcher = 0x7f02000f;
            public const int ico_actionbar = 0x7f020010;
            public const int image_icon = 0x7f020011;
            public const int list_item = 0x7f020012;
            public const int map_my_loc = 0x7f020013;
            public const int map_site_loc = 0x7f020014;
            public const int nav_bar_company_site = 0x7f020015;
            public const int save_icon = 0x7f020016;
            public const int shape_circle_gold = 0x7f020017;
            public const int task_without_background = 0x7f020018;
            public const int tick64 = 0x7f020019;
        }

        public partial class Layout
        {
            public const int BlockDialog = 0x7f030000;
            public const int ChangeUserPictureDialog = 0x7f030001;
            public const int ConsumedAssetInstallationForm = 0x7f030002;
            public const int ConsumedAssets = 0x7f030003;
            public const int DataInputBarcode = 0x7f030004;
            public const int DataInputBoolean = 0x7f030005;
            public const int DataInputDate = 0x7f030006;
            public const int DataInputList = 0x7f030007;
            public const int DataInputText = 0x7f030008;
            public const int DialogSecurity = 0x7f030009;
            public const int EndWorkOrder = 0x7f03000a;
            public const int FlexibleWorkOrdersLayout = 0x7f03000b;
            public const int Fragment_Technician = 0x7f03000c;
            public const int InstallationListItem = 0x7f03000d;
            public const int Login = 0x7f03000e;
            public const int MainMenu = 0x7f03000f;
            public const int Map = 0x7f030010;
            public const int MaterialGroupItem = 0x7f030011;
            public const int MessageDetailsActivity_Layout = 0x7f030012;
            public const int MultimediaDocumentItem = 0x7f030013;
            public const int MultimediaImageRowLayout = 0x7f030014;
            public const int MultimediaImagesRow = 0x7f030015;
            public const int MultimediaVideoItem = 0x7f030016;
            public const int SearchDialog = 0x7f030017;
            public const int SelectCompany = 0x7f030018;
            public const int SendMessage = 0x7f030019;
            public const int SiteInstallations = 0x7f03001a;
            public const int SiteListItem = 0x7f03001b;
            public const int Sites = 0x7f03001c;
            public const int StartOperationDialog = 0x7f03001d;
            public const int StartWorkOrder = 0x7f03001e;
            public const int UserProfile = 0x7f03001f;
            public const int WorkOrderGroupHeader = 0x7f030020;
            public const int WorkOrderGroupItem = 0x7f030021;
            public const int WorkOrderMultimediaActivity_Layout = 0x7f030022;
            public const int Workers = 0x7f030023;
            public const int WorkersListItem = 0x7f030024;
            public const int action_calendar_button = 0x7f030025;
            public const int action_conference = 0x7f030026;
            public const int action_edit = 0x7f030027;
            public const int action_worker = 0x7f030028;
            public const int activity_webrtc_video = 0x7f030029;
            public const int end_consumed_assets = 0x7f03002a;
            public const int end_data_input = 0x7f03002b;
            public const int end_nfc = 0x7f03002c;
            public const int end_picture = 0x7f03002d;
            public const int extended_calendar_view = 0x7f03002e;
            public const int fragment_scheduled_work_orders = 0x7f03002f;
            public const int incoming_call = 0x7f030030;
            public const int list_workorder_item = 0x7f030031;
        }

        public partial class Animation
        {
            public const int push_down_in = 0x7f040000;
            public const int push_down_out = 0x7f040001;
            public const int push_up_in = 0x7f040002;
            public const int push_up_out = 0x7f040003;
            public const int slide_in_left = 0x7f040004;
            public const int slide_in_right = 0x7f040005;
            public const int slide_out_left = 0x7f040006;
            public const int slide_out_right = 0x7f040007;
        }

        public partial class Xml
        {
            public const int settings = 0x7f050000;
        }

        public partial class Array
        {
            public const int block_minutes = 0x7f060000;
            public const int block_reasons = 0x7f060001;
            public const int initialsync_force_values = 0x7f060002;
            public const int languages = 0x7f060003;
            public const int logging_levels = 0x7f060004;
            public const int spinner_options = 0x7f060005;
        }

        public partial class Color
        {
            public const int Blue = 0x7f070000;
            public const int EnabledMultimediaTabsColor = 0x7f070001;
            public const int SelectedMultimediaTabColor = 0x7f070002;
            public const int gold = 0x7f070003;
        }

        public partial class Id
        {
            public const int AddTechnicianImgbtn = 0x7f080000;
            public const int ConsumedValue = 0x7f080001;
            public const int CountOfDocumentsLabel = 0x7f080002;
            public const int CountOfImagesLabel = 0x7f080003;
            public const int CountOfVideosLabel = 0x7f080004;
            public const int DocumentLinearLayout = 0x7f080005;
            public const int EmptyTechnicianTextView = 0x7f080006;
            public const int ExpectedDurationTextView = 0x7f080007;
            public const int ImagesLinearLayout = 0x7f080008;
            public const int LeaveButton = 0x7f080009;
            public const int MessageDetailTextView = 0x7f08000a;
            public const int MultimediaImagesRow_gridImages = 0x7f08000b;
            public const int MultimediaImagesRow_txtDate = 0x7f08000c;
            public const int MultimediaItem_dlwnProgress = 0x7f08000d;
            public const int MultimediaItem_imgReady = 0x7f08000e;
            public const int MultimediaItem_txtDate = 0x7f08000f;
            public const int MultimediaItem_txtFileName = 0x7f080010;
            public const int MultimediaListView = 0x7f080011;
            public const int MultimediaTypeIcon = 0x7f080012;
            public const int MultimediaVideoItem_imgReady = 0x7f080013;
            public const int MultimediaVideoItem_txtDate = 0x7f080014;
            public const int MultimediaVideoItem_txtFileName = 0x7f080015;
            public const int MultymediaImageRowImage = 0x7f080016;
            public const int MultymediaImageRowImageProgressBar = 0x7f080017;
            public const int SelectedTechniciansListView = 0x7f080018;
            public const int SessionId = 0x7f080019;
            public const int VideosLinearLayout = 0x7f08001a;
            public const int acceptConsumedAssetsButton = 0x7f08001b;
            public const int actionEmergencia = 0x7f08001c;
            public const int action_calendar = 0x7f08001d;
            public const int actionbar_button = 0x7f08001e;
            public const int addressTextView = 0x7f08001f;
            public const int assetListView = 0x7f080020;
            public const int blockWorkerButton = 0x7f080021;
            public const int btnAccept = 0x7f080022;
            public const int btnDecline = 0x7f080023;
            public const int btnEnter = 0x7f080024;
            public const int btnLogin = 0x7f080025;
            public const int btnSelectFromCollection = 0x7f080026;
            public const int btnTakePicture = 0x7f080027;
            public const int button_navigation = 0x7f080028;
            public const int calendar = 0x7f080029;
            public const int calendarDaysGridView = 0x7f08002a;
            public const int calendarMonthTextView = 0x7f08002b;
            public const int calendarNextButton = 0x7f08002c;
            public const int calendarPreviousButton = 0x7f08002d;
            public const int cancelButton = 0x7f08002e;
            public const int choiceUserPhoto = 0x7f08002f;
            public const int companyEditText = 0x7f080030;
            public const int continueButton = 0x7f080031;
            public const int dataInputBarcodeScanButton = 0x7f080032;
            public const int dataInputBarcodeText = 0x7f080033;
            public const int dataInputBarcodeTitle = 0x7f080034;
            public const int dataInputBooleanTitle = 0x7f080035;
            public const int dataInputDateButton = 0x7f080036;
            public const int dataInputDateTitle = 0x7f080037;
            public const int dataInputListAddButton = 0x7f080038;
            public const int dataInputListText = 0x7f080039;
            public const int dataInputListTitle = 0x7f08003a;
            public const int dataInputListValues = 0x7f08003b;
            public const int dataInputListView = 0x7f08003c;
            public const int dataInputRadioBtnNo = 0x7f08003d;
            public const int dataInputRadioBtnYes = 0x7f08003e;
            public const int dataInputRadioGroup = 0x7f08003f;
            public const int dataInputTextTitle = 0x7f080040;
            public const int dataInputTextValue = 0x7f080041;
            public const int dataItemTitleFlagMandatory = 0x7f080042;
            public const int descriptionTextView = 0x7f080043;
            public const int displacementTextView = 0x7f080044;
            public const int distanceTextView = 0x7f080045;
            public const int editUserProfile = 0x7f080046;
            public const int email = 0x7f080047;
            public const int emptyListSwipeRefreshLayout = 0x7f080048;
            public const int emptyStateWorkOrdersTextView = 0x7f080049;
            public const int endWorkOrderViewPager = 0x7f08004a;
            public const int end_nfc_nfcCaptured = 0x7f08004b;
            public const int end_nfc_nfcImage = 0x7f08004c;
            public const int flexibleWorkOrderListEmpty = 0x7f08004d;
            public const int flexibleWorkOrderListView = 0x7f08004e;
            public const int groupDateTextView = 0x7f08004f;
            public const int imageWorker = 0x7f080050;
            public const int incomingCallImage = 0x7f080051;
            public const int incomingCallName = 0x7f080052;
            public const int installationCaptionTextView = 0x7f080053;
            public const int installationDescriptionTextView = 0x7f080054;
            public const int installationMultimediaButton = 0x7f080055;
            public const int languageSpinner = 0x7f080056;
            public const int layoutCalendarView = 0x7f080057;
            public const int listViewWorkOrders = 0x7f080058;
            public const int list_sites = 0x7f080059;
            public const int localVideoContainer = 0x7f08005a;
            public const int loginEditText = 0x7f08005b;
            public const int lvSiteInstallations = 0x7f08005c;
            public const int mainMenuViewPager = 0x7f08005d;
            public const int mainRelativeLayout = 0x7f08005e;
            public const int mapView = 0x7f08005f;
            public const int map_fragment = 0x7f080060;
            public const int materialGroupCaption = 0x7f080061;
            public const int materialGroupCount = 0x7f080062;
            public const int materialGroupEditButton = 0x7f080063;
            public const int materialGroupsListView = 0x7f080064;
            public const int menu_profile = 0x7f080065;
            public const int menu_search = 0x7f080066;
            public const int menu_settings = 0x7f080067;
            public const int miWorkerActionCommand = 0x7f080068;
            public const int multimediaButton = 0x7f080069;
            public const int nextStepButton = 0x7f08006a;
            public const int next_button = 0x7f08006b;
            public const int okButton = 0x7f08006c;
            public const int optionConference = 0x7f08006d;
            public const int passwordEditText = 0x7f08006e;
            public const int plannedTimeTextView = 0x7f08006f;
            public const int previousStepButton = 0x7f080070;
            public const int saveUserProfile = 0x7f080071;
            public const int searchDurationFrom = 0x7f080072;
            public const int searchDurationTo = 0x7f080073;
            public const int searchText = 0x7f080074;
            public const int searchWorkOrderType = 0x7f080075;
            public const int securityCodeEditText = 0x7f080076;
            public const int sendMessageDescriptionTextView = 0x7f080077;
            public const int sendMessageTitleTextView = 0x7f080078;
            public const int siteMapButton = 0x7f080079;
            public const int siteMultimediaButton = 0x7f08007a;
            public const int siteTextView = 0x7f08007b;
            public const int spinnerBlockMinutes = 0x7f08007c;
            public const int spinnerBlockReason = 0x7f08007d;
            public const int spinner_execution_reason = 0x7f08007e;
            public const int spinner_type = 0x7f08007f;
            public const int startWorkOrderButton = 0x7f080080;
            public const int takeOrder_pictureButton = 0x7f080081;
            public const int takeOrder_pictureLayout = 0x7f080082;
            public const int textViewLabel = 0x7f080083;
            public const int userConfirmPassword = 0x7f080084;
            public const int userCurrentPassword = 0x7f080085;
            public const int userNewPassword = 0x7f080086;
            public const int username = 0x7f080087;
            public const int usersurname = 0x7f080088;
            public const int viewEmail = 0x7f080089;
            public const int viewLanguage = 0x7f08008a;
            public const int viewUserLogin = 0x7f08008b;
            public const int viewUserPhoto = 0x7f08008c;
            public const int viewUserProfile = 0x7f08008d;
            public const int viewUsername = 0x7f08008e;
            public const int workOrderListingSwipeRefreshLayout = 0x7f08008f;
            public const int workOrderLoadingProgress = 0x7f080090;
            public const int workerEmail = 0x7f080091;
            public const int workerName = 0x7f080092;
            public const int workersListView = 0x7f080093;
            public const int workorderTypeTextView = 0x7f080094;
        }

        public partial class Menu
        {
            public const int SiteInstallationsActivityHeader = 0x7f090000;
            public const int dashboard_work_order = 0x7f090001;
            public const int edit = 0x7f090002;
            public const int main_menu = 0x7f090003;
        }

        public partial class String
        {
            public const int Accept = 0x7f0a0000;
            public const int Cancel = 0x7f0a0001;
            public const int Close_Cancel = 0x7f0a0002;
            public const int Error_CantGetMultimediaEntities = 0x7f0a0003;
            public const int Error_DocumentsHandlerNotInstalled = 0x7f0a0004;
            public const int Flex_is_avail = 0x7f0a0005;
            public const int LoginError = 0x7f0a0006;
            public const int New_message = 0x7f0a0024;
            public const int New_work_order = 0x7f0a0007;
            public const int Ok = 0x7f0a0008;
            public const int One_new_wo_assigned = 0x7f0a0009;
            public const int RelaunchTheApplicationAndLogInAgain = 0x7f0a000a;
            public const int ScheduledWorkOrderTitle = 0x7f0a000b;
            public const int Security_Validation = 0x7f0a000c;
            public const int Select_file = 0x7f0a000d;
            public const int ServerUnreachable = 0x7f0a000e;
            public const int SessionExpired = 0x7f0a000f;
            public const int Settings = 0x7f0a0010;
            public const int btnDialogCancel = 0x7f0a0011;
            public const int btnDialogOk = 0x7f0a0012;
            public const int displacement_time = 0x7f0a0013;
            public const int expected_duration = 0x7f0a0014;
            public const int myWorkOrders_FlexibleWorkOrders = 0x7f0a0015;
            public const int nfc_unsupported_reader = 0x7f0a0016;
            public const int planned_time = 0x7f0a0017;
            public const int profile_title = 0x7f0a0018;
            public const int search_all_types = 0x7f0a0019;
            public const int search_title = 0x7f0a001a;
            public const int siteInstallationsTitle = 0x7f0a001b;
            public const int startOperationDialogTitle = 0x7f0a001c;
            public const int title_services = 0x7f0a001d;
            public const int updateprofile_confirmpassword_error = 0x7f0a001e;
            public const int updateprofile_currentpassword_error = 0x7f0a001f;
            public const int workerBlockDialogMessage = 0x7f0a0020;
            public const int workerBlockDialogTitle = 0x7f0a0021;
            public const int workerUnblockDialogMessage = 0x7f0a0022;
            public const int workerUnblockDialogTitle = 0x7f0a0023;
        }

        public partial class Style
        {
            public const int Torvotor_App = 0x7f0b0000;
            public const int Torvotor_App_HalfTransparent = 0x7f0b0001;
            public const int Torvotor_App_Login = 0x7f0b0002;
            public const int dij_font_bold = 0x7f0b0003;
            public const int dij_font_regular = 0x7f0b0004;
        }
    }
}
