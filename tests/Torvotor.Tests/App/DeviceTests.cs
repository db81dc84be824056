/*
 * Runs the app's device program as a separate dotnet process, types user actions into it one per
 * line and asserts on the screens and server lines it prints. Each test gets its own temporary
 * folder with a copy of data.json, which the server reads as its rows. Tests edit that copy before
 * a run to set up their case. The device keeps its state in the folder's device subfolder, so a
 * second run in the same test is the same phone that logged in before, and deleting that subfolder
 * makes a new phone. run gathers the output and after cuts it into one slice per action.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Torvotor.App.Android.Helpers;
using Xunit;

namespace Torvotor.Tests.App
{
    /// <summary>
    /// The app's jobs as its user runs them: the device program on a new phone, with the server
    /// stand-in over a copy of its data file; each test types its actions and reads the screens.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Every action ends in a newline, so more actions can be appended directly; later runs on
        /// the same phone skip the company step and start at loginEditText.
        /// </summary>
        const string login = "type companyEditText acme\ntap btnEnter\ntype loginEditText jan\ntype passwordEditText secret\ntap btnLogin\n";

        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so the Guid gives
        /// each test its own folder and no test sees another's edits.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "torvotor-device-" + Guid.NewGuid());

        // The data file's planned days move to tomorrow and the day after, so the list always has
        // today's empty group, WO1's and WO3's: WO3 is the list's item 4.
        readonly string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd "), dayAfter = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd ");

        public DeviceTests()
        {
            Directory.CreateDirectory(folder);
            // The later date must be replaced first: when tomorrow equals the later fixed date,
            // the reverse order would first turn the earlier date into it and then move both
            // orders to the day after. The trailing space limits matches to date-time values.
            File.WriteAllText(Path.Combine(folder, "data.json"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))
                .Replace("2026-12-15 ", dayAfter).Replace("2026-12-14 ", tomorrow));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Starts a device process, plays the actions and returns everything printed until it
        /// quits; the server's lines come in the same stream, so they can be asserted next to the
        /// screens.
        /// </summary>
        string run(string actions)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            // Tests find downloaded files here and place new ones here.
            start.Environment["TORVOTOR_DEVICE_DATA"] = Path.Combine(folder, "device");
            // The server reads data.json from this folder, writes received/ into it and serves
            // media/ from it.
            start.Environment["TORVOTOR_SERVER"] = folder;
            using (Process device = Process.Start(start))
            {
                StringBuilder screens = new StringBuilder();
                // Each line is appended under the lock, and PulseAll wakes the loop below while it
                // waits for "~" text; the closed stream's final null Data adds an empty line.
                device.OutputDataReceived += (sender, e) => { lock (screens) { screens.AppendLine(e.Data); Monitor.PulseAll(screens); } };
                device.BeginOutputReadLine();
                // "quit" is appended so the device exits and the wait below can end; because every
                // script ends in a newline, "quit" becomes its own action.
                foreach (string action in (actions + "quit").Split('\n'))
                {
                    // "~text": the user waits until the device has printed the text (an answer from the web comes late).
                    lock (screens)
                    {
                        // A "~" action holds back the next action until its text appears anywhere
                        // in the output so far. Each Monitor.Wait gives up after 30 s without a
                        // new line, and the run then goes on without failing here, leaving the
                        // missing text to the assertions.
                        while (action.StartsWith("~") && !screens.ToString().Contains(action.Substring(1)) && Monitor.Wait(screens, 30000)) { }
                    }
                    // "+path": a file turns up on the device meanwhile.
                    if (action.StartsWith("+"))
                    {
                        // The file's content is the action text itself; File.WriteAllText creates
                        // no directories, so the path's folders must already exist.
                        File.WriteAllText(Path.Combine(folder, action.Substring(1)), action);
                    }
                    else if (!action.StartsWith("~"))
                    {
                        // Every other line, "server ..." commands and "screen" included, goes to
                        // the device's input as typed.
                        device.StandardInput.WriteLine(action);
                    }
                }
                // The device must quit within 60 s of the last action.
                Assert.True(device.WaitForExit(60000));
                // The wait without a timeout also waits until the redirected output is fully read,
                // so the returned text includes the last lines.
                device.WaitForExit();
                return screens.ToString();
            }
        }

        /// <summary>
        /// What the device printed after the first action that starts so: the screen and any later
        /// output, up to the next action.
        /// </summary>
        static string after(string screens, string action)
        {
            // The device echoes each action after "> ", and this finds the first such echo. A
            // prefix like "server call" matches "server call 2 1"; tests that need a later
            // occurrence use LastIndexOf themselves.
            int index = screens.IndexOf("> " + action, StringComparison.Ordinal);
            Assert.True(index >= 0, "no action " + action);
            // Searching from index + 2 skips this action's own marker, and the slice ends before
            // the newline of the next echo: "> a\nX\n> b" gives "> a\nX".
            int next = screens.IndexOf("\n> ", index + 2, StringComparison.Ordinal);
            return next < 0 ? screens.Substring(index) : screens.Substring(index, next - index);
        }

        [Fact]
        public void LoginShowsTheThreeWorkOrderPages()
        {
            // The first tap btnLogin uses the wrong password, so after finds the refusal toast;
            // the second tap, with secret, logs in.
            string screens = run("type companyEditText acme\naction companyEditText\ntype loginEditText jan\ntype passwordEditText wrong\ntap btnLogin\n" +
                "type passwordEditText secret\ntap btnLogin\ngeo 48.15 17.11\nitem list 1\nitem list 2\n");
            Assert.Contains("toast: Wrong login or password.", after(screens, "tap btnLogin"), StringComparison.Ordinal);
            string scheduled = after(screens, "geo");
            Assert.Contains("MainMenuActivity \"Scheduled work orders\"", scheduled);
            Assert.Contains("#siteTextView \"Central pumping station\"", scheduled);
            string flexible = after(screens, "item list 1");
            Assert.Contains("#distanceTextView \"230m\"", flexible);
            // Split gives one more part than there are matches, so after Skip(1) one part is left
            // per duration view, and Single demands exactly one on the flexible page.
            Assert.Single(flexible.Split("#ExpectedDurationTextView").Skip(1));
            Assert.Contains("#siteTextView \"North office\"", after(screens, "item list 2"));
            Assert.Contains("marker (48.1335, 17.113) South depot", after(screens, "item list 2"));
        }

        [Fact]
        public void FlexibleOrdersReloadOnAPushAndFilterByDuration()
        {
            // A survey with no duration at the North office, an inspection at the South depot (which
            // has no position stored, so its order comes first until the distances arrive) and an
            // order with no site.
            string data = Path.Combine(folder, "data.json");
            File.WriteAllText(data, File.ReadAllText(data).Replace("\"Rows\": [", "\"Rows\": [" +
                "{\"Table\": \"WORK_ORDER_TYPE\", \"Values\": {\"UNIQUE_ID\": \"3\", \"BIZ_ID\": \"WOT3\", \"CAPTION\": \"Survey\"}}," +
                "{\"Table\": \"WORK_ORDER\", \"Values\": {\"UNIQUE_ID\": \"4\", \"BIZ_ID\": \"WO4\", \"STATUS\": \"PENDING\", \"TARGET_SITE_ID\": \"2\", \"WORK_ORDER_TYPE_ID\": \"3\"}}," +
                "{\"Table\": \"WORK_ORDER\", \"Values\": {\"UNIQUE_ID\": \"5\", \"BIZ_ID\": \"WO5\", \"STATUS\": \"PENDING\", \"WORK_ORDER_TYPE_ID\": \"1\"}}," +
                "{\"Table\": \"WORK_ORDER\", \"Values\": {\"UNIQUE_ID\": \"6\", \"BIZ_ID\": \"WO6\", \"STATUS\": \"PENDING\", \"TARGET_SITE_ID\": \"3\", \"WORK_ORDER_TYPE_ID\": \"1\"}}," +
                "{\"Table\": \"ROUTE_ORDERS\", \"Values\": {\"UNIQUE_ID\": \"6\", \"WORK_ORDER_ID\": \"6\", \"ASSIGNED_WORKER_ID\": \"1\"}}," +
                "{\"Table\": \"ROUTE_ORDERS\", \"Values\": {\"UNIQUE_ID\": \"4\", \"WORK_ORDER_ID\": \"4\", \"ASSIGNED_WORKER_ID\": \"1\"}}," +
                "{\"Table\": \"ROUTE_ORDERS\", \"Values\": {\"UNIQUE_ID\": \"5\", \"WORK_ORDER_ID\": \"5\", \"ASSIGNED_WORKER_ID\": \"1\"}},"));
            // Lines beginning with server use Command's words, and okButton accepts the pushed
            // order; the search then keeps durations from 0 to 100.
            string screens = run(login + "geo 48.17 17.14\nitem list 1\nserver assign WO2\ntap okButton\n" +
                "menu menu_search\ntype searchDurationFrom 0\ntype searchDurationTo 100\ndialog OK\n");
            // The survey, nearest, shows in the row that showed the inspection's duration.
            string flexible = after(screens, "item list 1");
            // (.|\n)+ spans lines, so the pattern fixes the order: North office, then the Survey
            // row with an empty duration, then Central pumping station.
            Assert.Matches("North office(.|\\n)+\"Survey\"\\s+TextView #ExpectedDurationTextView \"\"(.|\\n)+Central pumping station", flexible);
            // The pushed order reloads the list without a position, the order with no site too.
            Assert.DoesNotContain("threw", screens);
            string filtered = after(screens, "dialog OK");
            // Only the Repair order passes the filter; the Survey, which has no duration, is
            // dropped.
            Assert.Contains("#workorderTypeTextView \"Repair\"", filtered);
            Assert.DoesNotContain("Survey", filtered);
        }

        [Fact]
        public void PastOrderShowsItsDisplacementOnTheDirectionsRoute()
        {
            // Due now, 16.7 km north; its destination address lies 230 m away, off that route.
            string data = Path.Combine(folder, "data.json");
            // The order planned for tomorrow at 09:00 becomes due at the run's start and gets a
            // destination position, so the device asks for a route to it.
            File.WriteAllText(data, File.ReadAllText(data).Replace("\"PLANNED_TIME\": \"" + tomorrow + "09:00:00\"", "\"PLANNED_TIME\": \""
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"LOCATION_LATITUDE\": \"48.3\", \"LOCATION_LONGITUDE\": \"17.11\""));
            // "~directions: route" waits for the late route answer before the screen is printed.
            string screens = run(login + "geo 48.15 17.11\n~directions: route\nscreen\n");
            Assert.Contains("directions: route 48.15,17.11 -> 48.3,17.11: 16679 m, 1201 s", screens);
            // Late by the route's 20:01 and the order type's 30 min on location, plus the seconds the run took.
            Assert.Matches("#displacementTextView \"-00:5[01]\"", after(screens, "screen"));
        }

        [Fact]
        public void SiteInstallationsOpenTheirMultimediaAndDownloadADocument()
        {
            Directory.CreateDirectory(Path.Combine(folder, "media"));
            // The Guid makes the content unique to this run, so an equal download below can only
            // have come over HTTP from this folder.
            File.WriteAllText(Path.Combine(folder, "media", "manual.txt"), "Pump manual " + Guid.NewGuid());
            // "~server: GET" waits until the server logs the download. The message opens a detail
            // screen over the list while report.txt turns up, and back returns to the list.
            string screens = run(login + "item list 2\nitem list_sites 0\ntap installationMultimediaButton\nitem MultimediaListView 0\n~server: GET\nscreen\n" +
                "server message 1 hi\nnotification 0\n~MessageDetailTextView\n+device/sdcard/TorvotorCloud/Media/Customers/C1/Sites/S1/Instalations/I1/Documents/report.txt\nback\n");
            Assert.Contains("#installationCaptionTextView \"Boiler B-2\"", after(screens, "item list_sites 0"));
            string media = after(screens, "tap installationMultimediaButton");
            Assert.Contains("#CountOfDocumentsLabel \"1\"", media);
            Assert.Contains("#MultimediaItem_txtFileName \"manual.txt\"", media);
            Assert.Contains("server: GET /media/manual.txt: sent", screens);
            // Single also requires that the phone holds exactly one manual.txt.
            string downloaded = Directory.GetFiles(Path.Combine(folder, "device"), "manual.txt", SearchOption.AllDirectories).Single();
            Assert.Equal(File.ReadAllText(Path.Combine(folder, "media", "manual.txt")), File.ReadAllText(downloaded));
            // A document that turned up while a message covered the list shows when the list returns.
            Assert.Contains("#MultimediaItem_txtFileName \"report.txt\"", after(screens, "back"));
        }

        [Fact]
        public void WizardFinishesTheOrderAtTheServer()
        {
            // A second text input, a date input, a second seal and a second group of materials.
            string data = Path.Combine(folder, "data.json");
            File.WriteAllText(data, File.ReadAllText(data).Replace("\"Rows\": [", "\"Rows\": [" +
                "{\"Table\": \"WORK_ORDER_TASK_DATA\", \"Values\": {\"UNIQUE_ID\": \"3\", \"BIZ_ID\": \"TD3\", \"WORK_ORDER_TYPE_ID\": \"2\", \"CAPTION\": \"Serial\", \"TASK_DATA_TYPE\": \"String\"}}," +
                "{\"Table\": \"WORK_ORDER_TASK_DATA\", \"Values\": {\"UNIQUE_ID\": \"4\", \"BIZ_ID\": \"TD4\", \"WORK_ORDER_TYPE_ID\": \"2\", \"CAPTION\": \"Next check\", \"TASK_DATA_TYPE\": \"Date\"}}," +
                "{\"Table\": \"ASSET_TYPE\", \"Values\": {\"UNIQUE_ID\": \"3\", \"BIZ_ID\": \"AT3\", \"CAPTION\": \"Seal 60 mm\", \"GROUP_ASSET_TYPE_ID\": \"1\"}}," +
                "{\"Table\": \"GROUP_ASSET_TYPE\", \"Values\": {\"UNIQUE_ID\": \"2\", \"CAPTION\": \"Valves\"}}," +
                "{\"Table\": \"ASSET_TYPE\", \"Values\": {\"UNIQUE_ID\": \"2\", \"BIZ_ID\": \"AT2\", \"CAPTION\": \"Valve DN25\", \"GROUP_ASSET_TYPE_ID\": \"2\"}}," +
                "{\"Table\": \"OPERATION_ASSET_AFFECTED\", \"Values\": {\"UNIQUE_ID\": \"2\", \"BIZ_ID\": \"OAA2\", \"OPERATION_ID\": \"2\", \"GROUP_ASSET_TYPE_ID\": \"2\"}},"));
            // Item 4 is WO3. A ":1" suffix addresses the second view with that id, as the sent
            // values show: SN-5 goes to TD3 and 4 goes to AT3. The run quits right after the photo
            // at the last step, without finishing the order.
            string screens = run(login + "item listViewWorkOrders 4\ntap startWorkOrderButton\nnfc 04A1B2C3\ntap nextStepButton\ntap nextStepButton\n" +
                "tap nextStepButton\ntype dataInputTextValue 7\ntype dataInputTextValue:1 SN-5\ntap dataInputDateButton\ndate 2027-03-20\ndialog OK\ntap nextStepButton\n" +
                "tap materialGroupEditButton\ntype ConsumedValue:1 4\ntap acceptConsumedAssetsButton\ntap materialGroupEditButton:1\ntype ConsumedValue 2\ntap acceptConsumedAssetsButton\n" +
                "tap nextStepButton\ntap takeOrder_pictureButton\ncamera\n");
            // Quit at the last step: the reopened order still has its photo.
            screens = run("type loginEditText jan\ntype passwordEditText secret\ntap btnLogin\nitem listViewWorkOrders 4\ntap startWorkOrderButton\n" +
                "tap nextStepButton\ntap nextStepButton\ntap nextStepButton\ntap nextStepButton\nscreen\ntap nextStepButton\ntap workOrderListingSwipeRefreshLayout\n~sync for jan\nscreen\n");
            // The second run on the same phone reopens the order and steps to the last page; the
            // first screen there must still show the earlier photo.
            Assert.Contains("[0] SquareImageView", after(screens, "screen"));
            // Everything from the first screen on: finishing sends workorder.finished, which the
            // server stores as FINISHED, and the refresh waits for the new sync.
            string finished = screens.Substring(screens.IndexOf("> screen", StringComparison.Ordinal));
            Assert.Contains("server: received workorder.finished: {\"OrderKey\":\"WO3\"", finished);
            // Numbers, booleans and dates keep their JSON types, while consumed amounts are sent
            // as strings.
            Assert.Contains("\"DataInput\":{\"TD1\":7,\"TD2\":false,\"TD3\":\"SN-5\",\"TD4\":\"2027-03-20\"},\"ConsumedAsset\":{\"AT3\":\"4\",\"AT2\":\"2\"},\"Picture\":{\"Picture1Path", finished);
            Assert.Contains("#materialGroupCaption \"Seals\"", screens);
            // Neither the list shown right after finishing nor the one after the new sync may
            // still show North office.
            Assert.DoesNotContain("North office", finished.Substring(finished.IndexOf("MainMenuActivity", StringComparison.Ordinal)));
            Assert.DoesNotContain("North office", screens.Substring(screens.LastIndexOf("> screen", StringComparison.Ordinal)));
        }

        [Fact]
        public void SettingsOpenOnlyWithTheSecurityCodeAndSendALogFile()
        {
            // 9999 is refused and 1234 opens settings; List 4 is the fifth entry, and its first
            // choice sends the log file.
            string screens = run(login + "menu menu_settings\ntype securityCodeEditText 9999\ndialog Accept\n" +
                "menu menu_settings\ntype securityCodeEditText 1234\ndialog Accept\nitem android:List 4\ndialog 0\n");
            // After the first Accept, with 9999, the app stays on MainMenuActivity.
            Assert.Contains("== MainMenuActivity", after(screens, "dialog Accept"));
            string sent = after(screens, "dialog 0");
            Assert.Contains("server: received logfile: {\"WorkerId\":1", sent);
            Assert.Contains("\"Database version\"", sent);
        }

        [Fact]
        public void ServerAddressAndLogLevelSetInSettingsStay()
        {
            // Entries 0 and 3 of the settings list are the server address and the log level; the
            // second run reopens settings on the same phone to check that both were kept.
            run(login + "menu menu_settings\ntype securityCodeEditText 1234\ndialog Accept\nitem android:List 0\ntype android:Edit 10.9.8.7\ndialog OK\n" +
                "item android:List 3\ndialog DEBUG\n");
            string settings = run("type loginEditText jan\ntype passwordEditText secret\ntap btnLogin\nmenu menu_settings\ntype securityCodeEditText 1234\ndialog Accept\n");
            Assert.Contains("TextView \"10.9.8.7\"", after(settings, "dialog Accept"));
            Assert.Contains("TextView \"DEBUG\"", after(settings, "dialog Accept"));
        }

        [Fact]
        public void ExpiredSessionEndsAtLoginAndANewLoginWorks()
        {
            // A first run stores the worker and its synchronized rows on the phone.
            run(login);
            string data = Path.Combine(folder, "data.json");
            // Swaps a fixed string in the copied data file for PasswordHashHelper.CreateHash of
            // jan and newpw; the test then expects secret to be refused and newpw accepted.
            File.WriteAllText(data, File.ReadAllText(data).Replace("TurRBiJ32ksHm/1ROo7Lv41t0NoV70fzaQdq8/M6bg6=", PasswordHashHelper.CreateHash("jan", "newpw")));
            // Logging in with secret first gets in on the phone, but the refresh then meets the
            // server's refusal. After OK, secret is refused again, a message for worker 1 is sent
            // while logged out, and newpw succeeds.
            string screens = run("type loginEditText jan\ntype passwordEditText secret\ntap btnLogin\ntap workOrderListingSwipeRefreshLayout\ndialog OK\n" +
                "type loginEditText jan\ntype passwordEditText secret\ntap btnLogin\nserver message 1 hi\ntype passwordEditText newpw\ntap btnLogin\n");
            Assert.Contains("\"Session expired\"", after(screens, "tap workOrderListingSwipeRefreshLayout"));
            Assert.Contains("== LoginActivity", after(screens, "dialog OK"));
            // The old password is refused, and the logged-out worker's messages no longer come.
            Assert.Contains("toast: Wrong login or password.", screens);
            Assert.Contains("== LoginActivity", after(screens, "server message 1 hi"));
            Assert.DoesNotContain("notification [", after(screens, "server message 1 hi"));
            Assert.DoesNotContain("Exception", screens);
            Assert.Contains("== MainMenuActivity", screens.Substring(screens.LastIndexOf("> tap btnLogin", StringComparison.Ordinal)));
        }

        [Fact]
        public void PushedOrderIsAcknowledgedAndACallDeclined()
        {
            // The first run synchronizes WO3 with its planned 11:00.
            run(login);
            // The pushed order differs from the one synchronized at the first login.
            string data = Path.Combine(folder, "data.json");
            // Moving the server's copy to 12:30 tells the pushed order apart from the stored one.
            File.WriteAllText(data, File.ReadAllText(data).Replace(dayAfter + "11:00:00", dayAfter + "12:30:00"));
            // "server call 2 1" has worker 2 call this phone's worker. The decline answers on
            // worker 2's topic with empty text, which the server prints as '' and treats as a
            // hang-up.
            string screens = run("type loginEditText jan\ntype passwordEditText secret\ntap btnLogin\nserver assign WO3\ntap okButton\nserver call 2 1\ntap btnDecline\n");
            Assert.Contains("#okButton \"Accept\"", after(screens, "server assign WO3"));
            Assert.Contains("server: received workorder.ack: {\"WorkerId\":1,\"WorkOrders\":[\"WO3\"]}", after(screens, "tap okButton"));
            Assert.Contains("#plannedTimeTextView \"12:30\"", after(screens, "tap okButton"));
            Assert.Contains("IncomingCallActivity", after(screens, "server call"));
            Assert.Contains("server: worker 2 got conference: ''", after(screens, "tap btnDecline"));
        }

        [Fact]
        public void TextMessageIsNotifiedAndOpensItsDetails()
        {
            // The message for worker 2 must not notify this phone; each notification 0 opens the
            // newest message.
            string screens = run(login + "server message 2 For Eva\nserver message 1 Pump P-100 pressure drop\nnotification 0\nserver message 1 Valve V-3 closed\nnotification 0\n");
            Assert.DoesNotContain("notification [0]", after(screens, "server message 2"));
            Assert.Contains("notification [0] New message: Pump P-100 pressure drop", after(screens, "server message 1"));
            Assert.Contains("#MessageDetailTextView \"Pump P-100 pressure drop\"", after(screens, "notification 0"));
            // LastIndexOf picks the second notification, whose detail shows the later text.
            Assert.Contains("#MessageDetailTextView \"Valve V-3 closed\"", screens.Substring(screens.LastIndexOf("> notification 0", StringComparison.Ordinal)));
        }

        [Fact]
        public void CalledWorkersPhoneJoinsAndItsHangUpEndsTheCall()
        {
            // The first worker in the list is worker 2, whose phone joins through answerCalls;
            // server hangup 2 makes that phone leave, and the device returns to the main menu.
            string screens = run(login + "tap optionConference\nitem workersListView 0\ndoubletap mainRelativeLayout\nserver message 1 hi\nnotification 0\nback\nserver hangup 2\n");
            string call = after(screens, "item workersListView 0");
            Assert.Contains("== VideoActivity", call);
            Assert.Contains("  AndroidOpenGLView (scale Contain", call);
            Assert.Contains("\"local video: back camera\"", after(screens, "doubletap"));
            // A message read meanwhile leaves the call as it was.
            Assert.DoesNotContain("leave", after(screens, "notification 0"));
            Assert.Contains("  AndroidOpenGLView (scale Contain", after(screens, "back"));
            Assert.Contains("== MainMenuActivity", after(screens, "server hangup 2"));
        }

        [Fact]
        public void ProfilePhotoFromTheGalleryReachesTheServer()
        {
            // Choosing from the gallery is answered by the camera action, and the photo goes to
            // the server at once as worker.photo.
            string screens = run(login + "menu menu_profile\ntap choiceUserPhoto\ntap btnSelectFromCollection\ncamera\nback\ntap optionConference\nitem workersListView 0\n");
            Assert.Contains("server: received worker.photo: {\"WorkerBizId\":\"W1\",\"Photo\":\"", after(screens, "camera"));
            // The call request now carries the photo as a string, which answerCalls reports as
            // "with a photo".
            Assert.Contains("server: worker 2's phone rings: Jan Novak, with a photo", after(screens, "item workersListView 0"));
        }

        [Fact]
        public void WorkerChangesReachTheServerAndComeBackOnANewPhone()
        {
            // Jan's language is the second in the profile's list.
            string data = Path.Combine(folder, "data.json");
            // The Replace depends on data.json's exact layout, a newline and four spaces before
            // CULTURE_CODE; if the layout differs, nothing changes and the spinner check fails.
            File.WriteAllText(data, File.ReadAllText(data).Replace("jan@acme.test\",\n    \"CULTURE_CODE\": \"en-US\"", "jan@acme.test\",\n    \"CULTURE_CODE\": \"sk-SK\""));
            string changes = run(login + "menu menu_profile\ntap actionbar_button\ntype username Janko\ntype userCurrentPassword secret\ntype userNewPassword newpw\n" +
                "type userConfirmPassword newpw\ntap actionbar_button\nback\ntap blockWorkerButton\ndialog OK\n");
            Assert.Contains("#languageSpinner \"sk-SK\"", after(changes, "tap actionbar_button"));
            // The device sends the culture code lower-cased.
            Assert.Contains("\"CULTURE_CODE\":\"sk-sk\"", changes);
            // With the device's files deleted, the next run is a new phone, so the profile can
            // come only from the server's rows, which apply rewrote.
            Directory.Delete(Path.Combine(folder, "device"), true);
            // Only the new password is expected to log in now.
            string screens = run(login.Replace("secret", "newpw") + "tap blockWorkerButton\nmenu menu_profile\n");
            // The block set earlier has come back from the server, so the button offers Unblock.
            Assert.Contains("\"Unblock\"", after(screens, "tap blockWorkerButton"));
            Assert.Contains("#viewUsername \"Janko Novak\"", after(screens, "menu menu_profile"));
        }
    }
}
