using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Torvotor.Tests.App
{
    /// <summary>
    /// The app's jobs as its user runs them: the device program on a new phone, with the server
    /// stand-in over a copy of its data file; each test types its actions and reads the screens.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        const string login = "type companyEditText acme\ntap btnEnter\ntype loginEditText jan\ntype passwordEditText secret\ntap btnLogin\n";

        readonly string folder = Path.Combine(Path.GetTempPath(), "torvotor-device-" + Guid.NewGuid());

        public DeviceTests()
        {
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), Path.Combine(folder, "data.json"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string run(string actions)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            start.Environment["TORVOTOR_DEVICE_DATA"] = Path.Combine(folder, "device");
            start.Environment["TORVOTOR_SERVER"] = folder;
            using (Process device = Process.Start(start))
            {
                device.StandardInput.Write(actions + "quit\n");
                string screens = device.StandardOutput.ReadToEnd();
                Assert.True(device.WaitForExit(60000));
                return screens;
            }
        }

        /// <summary>
        /// What the device printed after the first action that starts so: the screen and any later
        /// output, up to the next action.
        /// </summary>
        static string after(string screens, string action)
        {
            int index = screens.IndexOf("> " + action, StringComparison.Ordinal);
            Assert.True(index >= 0, "no action " + action);
            int next = screens.IndexOf("\n> ", index + 2, StringComparison.Ordinal);
            return next < 0 ? screens.Substring(index) : screens.Substring(index, next - index);
        }

        [Fact]
        public void LoginShowsTheThreeWorkOrderPages()
        {
            string screens = run("type companyEditText acme\ntap btnEnter\ntype loginEditText jan\ntype passwordEditText wrong\ntap btnLogin\n" +
                "type passwordEditText secret\ntap btnLogin\ngeo 48.15 17.11\nitem list 1\nitem list 2\n");
            Assert.Contains("toast: Wrong login or password.", after(screens, "tap btnLogin"), StringComparison.Ordinal);
            string scheduled = after(screens, "geo");
            Assert.Contains("MainMenuActivity \"Scheduled work orders\"", scheduled);
            Assert.Contains("#siteTextView \"Central pumping station\"", scheduled);
            Assert.Contains("#distanceTextView \"230m\"", after(screens, "item list 1"));
            Assert.Contains("#siteTextView \"North office\"", after(screens, "item list 2"));
        }

        [Fact]
        public void SiteInstallationsOpenTheirMultimedia()
        {
            string screens = run(login + "item list 2\nitem list_sites 0\ntap installationMultimediaButton\n");
            Assert.Contains("#installationCaptionTextView \"Boiler B-2\"", after(screens, "item list_sites 0"));
            string media = after(screens, "tap installationMultimediaButton");
            Assert.Contains("#CountOfDocumentsLabel \"1\"", media);
            Assert.Contains("#MultimediaItem_txtFileName \"manual.txt\"", media);
        }

        [Fact]
        public void WizardFinishesTheOrderAtTheServer()
        {
            string screens = run(login + "item listViewWorkOrders 4\ntap startWorkOrderButton\nnfc 04A1B2C3\ntap nextStepButton\ntap nextStepButton\n" +
                "tap nextStepButton\ntype dataInputTextValue 7\ntap nextStepButton\ntap nextStepButton\ntap takeOrder_pictureButton\ncamera\ntap nextStepButton\n");
            string finished = screens.Substring(screens.IndexOf("> camera", StringComparison.Ordinal));
            Assert.Contains("server: received workorder.finished: {\"OrderKey\":\"WO3\"", finished);
            Assert.Contains("\"DataInput\":{\"TD1\":7", finished);
            Assert.DoesNotContain("North office", finished.Substring(finished.IndexOf("MainMenuActivity", StringComparison.Ordinal)));
        }

        [Fact]
        public void SettingsOpenOnlyWithTheSecurityCodeAndSendALogFile()
        {
            string screens = run(login + "menu menu_settings\ntype securityCodeEditText 9999\ndialog Accept\n" +
                "menu menu_settings\ntype securityCodeEditText 1234\ndialog Accept\nitem android:List 4\ndialog 0\n");
            Assert.Contains("== MainMenuActivity", after(screens, "dialog Accept"));
            string sent = after(screens, "dialog 0");
            Assert.Contains("server: received logfile: {\"WorkerId\":1", sent);
            Assert.Contains("\"Database version\"", sent);
        }

        [Fact]
        public void PushedOrderIsAcknowledgedAndACallDeclined()
        {
            string screens = run(login + "server assign WO2\ntap okButton\nserver call 2 1\ntap btnDecline\n");
            Assert.Contains("#okButton \"OK\"", after(screens, "server assign WO2"));
            Assert.DoesNotContain("workorder.ack", after(screens, "tap okButton"));
            Assert.Contains("IncomingCallActivity", after(screens, "server call"));
            Assert.Contains("server: worker 2 got conference: ''", after(screens, "tap btnDecline"));
        }

        [Fact]
        public void CalledWorkersPhoneJoinsAndItsHangUpEndsTheCall()
        {
            string screens = run(login + "tap optionConference\nitem workersListView 0\nserver hangup 2\n");
            string call = after(screens, "item workersListView 0");
            Assert.Contains("server: worker 2's phone is linked", call);
            Assert.Contains("AndroidOpenGLView (scale Contain, frame 640x480, 1 drawn)", call);
            Assert.Contains("== MainMenuActivity", after(screens, "server hangup 2"));
        }

        [Fact]
        public void ProfileEditIsSaved()
        {
            string screens = run(login + "menu menu_profile\ntap actionbar_button\ntype username Janko\ntap actionbar_button\nscreen\n");
            Assert.Contains("#viewUsername \"Janko Novak\"", after(screens, "screen"));
        }
    }
}
