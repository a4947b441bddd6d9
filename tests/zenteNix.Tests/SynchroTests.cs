/*
 * Runs setup and synchronisation against a Server whose content each test changes through Admin
 * puts and deletes. Each test then checks what reaches the app's screen, database and
 * notifications. Sync waits for any running synchronisation to end before tapping the sync bar, so
 * a manual sync never overlaps the automatic one. Settings either changes the frequency or turns
 * automatic sync off, then returns to the check list. The 15-second sleeps give the background
 * service time to run between a server change and the assert.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

namespace zenteNix.Tests
{
    /// <summary>
    /// Issue 7, J4, J6, J21, J22, J23, J29: setup and synchronisation against the web-service stand-in.
    /// </summary>
    public class SynchroTests
    {
        /// <summary>
        /// This is the body of an Admin put for one extra check, and other tests derive further
        /// checks from it with Replace. For example, c701 to c702 changes only the GUID, then 1701
        /// to 1702 changes the id and the title, giving "Extra check 1702" with id 1702.
        /// </summary>
        internal const string NewCheck = "{\"mchk_guid\":\"5a0c1f3e-000a-4000-8000-00000000c701\",\"mchk_id\":1701,\"mchk_type\":0,\"mchk_active\":1,\"mchk_pos\":0,\"mchk_nummat\":123,\"mchk_soc\":\"01\",\"mchk_succ\":\"01\",\"mchk_numct\":9001,\"mchk_nolign\":1,\"mchk_numsal\":7,\"mchk_titre\":\"Extra check 1701\",\"mchk_datec\":\"{today}T00:00:00\",\"mchk_datedem\":\"{today}T15:00:00\"}";

        [Fact]
        public void J4_SetupDownloadsTheSeededChecksAndStartsTheAutomaticSync()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);

            Assert.Contains("Departure boom lift 123", _App.Screen);
            Assert.Contains("Automatic synchronisation is running", _App.Screen);
            // Both seeded checks and the main PDF of check 1001 arrive during setup.
            Assert.Equal(2, _App.Db<int>("select count(*) from mat_chk where mchk_id in (1001, 1002)"));
            Assert.Equal(1, _App.Db<int>("select count(*) from file where f_filename = 'check1001.pdf'"));
        }

        [Fact]
        public void J4_WrongPasswordUnreachableServerAndNoNetworkEachStopTheSetup()
        {
            using var _Server = new Server();
            using (var _App = new AppRun().Install(_Server, password: "wrong"))
                Assert.Contains("The login or the password is not valid.\nchoose: [OK]\n", _App.Screen + "\n");

            // Disposing a fresh server leaves a URL that nothing answers.
            var _Down = new Server();
            _Down.Dispose();
            using (var _App = new AppRun().Install(_Down))
            {
                Assert.Contains("Do you want to try again?", _App.Screen);
                Assert.Contains("=== Setup ===", _App.Do("choose No"));
            }

            using (var _App = new AppRun().Start())
            {
                // The consent question may or may not show on this start, so it is answered only
                // when present.
                if (_App.Screen.Contains("AskPrivacyPolicyConsent"))
                    _App.Tap("Yes");
                _App.Tap("Validate");
                _App.Do("choose Yes");
                _App.Type("Tablet Id", "TAB1");
                _App.Type("Url", _Server.Url);
                // With the network off, setup stops with a toast before any request and stays on
                // the page.
                _App.Do("network off");
                Assert.Contains("toast: No network connection.", _App.Tap("Validate"));
                Assert.Contains("=== Setup ===", _App.Screen);
            }
        }

        [Fact]
        public void J21_ServerChangesArriveOnAManualSyncWithTheirNotification()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _Server.Admin(HttpMethod.Put, "mat_chk", NewCheck);
            Sync(_App);
            Assert.Contains("Extra check 1701", _App.Screen);
            // The new check also raises a notification, which goes away once the server deletes
            // the check.
            Assert.Contains("Nouveau check Extra check 1701", _App.Do("notifications"));

            _Server.Admin(HttpMethod.Delete, "mat_chk/5a0c1f3e-000a-4000-8000-00000000c701");
            Sync(_App);
            Assert.DoesNotContain("Extra check 1701", _App.Screen);
            Assert.DoesNotContain("Nouveau check", _App.Do("notifications"));
        }

        [Fact]
        public void J21_AnEndedCheckGoesUpWithAPhotoTooLargeForOnePart()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            string _Photo = Path.Combine(_App.Data, "noise.png");
            // A fixed seed keeps the noise the same on each run. Random pixels barely compress, so
            // the 700 by 700 PNG stays near its 1,470,000 raw bytes.
            var _Random = new System.Random(7);
            using (var _Image = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgb24>(700, 700))
            {
                _Image.ProcessPixelRows(rows => { for (int y = 0; y < rows.Height; y++) _Random.NextBytes(System.Runtime.InteropServices.MemoryMarshal.AsBytes(rows.GetRowSpan(y))); });
                SixLabors.ImageSharp.ImageExtensions.SaveAsPng(_Image, _Photo);
            }
            _App.Tap("Departure boom lift 123");
            _App.Tap("Play_Green");
            _App.Tap("DUPONT Paul");
            _App.Tap("Attach");
            _App.Tap("Photos");
            _App.Tap("Compact_Camera");
            _App.Do("camera " + _Photo);
            _App.Do("back");
            _App.Tap("Switch = off");
            // The report form is shown once before the check can end.
            if (_App.Tap("Finish_Flag").Contains("MeterRead-S"))
            {
                _App.Tap("Save");
                _App.Tap("Finish_Flag");
            }
            _App.Do("choose Yes");
            _App.Do("wait 60");

            string _Sent = Directory.GetFiles(_App.Data, "Check-out_*.png", SearchOption.AllDirectories)[0];
            // Base64 turns every 3 bytes into 4 characters, so the encoded photo must exceed
            // 100000 characters, which means a file over 75000 bytes.
            Assert.True(new FileInfo(_Sent).Length * 4 / 3 > 100000);
            // The server copy is picked by equal length and must match byte for byte.
            Assert.Equal(File.ReadAllBytes(_Sent), File.ReadAllBytes(Directory.GetFiles(Path.Combine(_Server.Data, "files")).Single(f => new FileInfo(f).Length == new FileInfo(_Sent).Length)));
        }

        [Fact]
        public void J21_AutomaticSyncRunsEveryTenSecondsButNotWhileACheckIsOpenAndStopsWhenTurnedOff()
        {
            using var _Server = new Server();
            using var _Install = new AppRun().Install(_Server);
            // The frequency is saved before the restart, so the service started on the next launch
            // uses it.
            Settings(_Install, "9999");
            _Install.Dispose();
            // Started again: the service comes back with the new frequency.
            using var _App = new AppRun(_Install.Data).Start();
            Assert.Contains("Automatic synchronisation is running", _App.Screen);

            _Server.Admin(HttpMethod.Put, "mat_chk", NewCheck);
            // The sleep lets the service run on its own before the wait reads the screen.
            Thread.Sleep(15000);
            Assert.Contains("Extra check 1701", _App.Do("wait 30"));

            // While a check is open the service makes no download, so the second extra check must
            // not arrive.
            _App.Tap("Departure boom lift 123");
            _Server.Admin(HttpMethod.Put, "mat_chk", NewCheck.Replace("c701", "c702").Replace("1701", "1702"));
            Thread.Sleep(15000);
            Assert.Equal(0, _App.Db<int>("select count(*) from mat_chk where mchk_id = 1702"));
            _App.Tap("Back");

            // A null frequency makes Settings tap the switch, turning automatic sync off.
            Settings(_App, null);
            _Server.Admin(HttpMethod.Put, "mat_chk", NewCheck.Replace("c701", "c703").Replace("1701", "1703"));
            Thread.Sleep(15000);
            Assert.Equal(0, _App.Db<int>("select count(*) from mat_chk where mchk_id = 1703"));
            Assert.Contains("Automatic synchronisation is stopped", _App.Screen);
            _App.Dispose();
            using var _Again = new AppRun(_App.Data).Start();
            Assert.Contains("Automatic synchronisation is stopped", _Again.Screen);
            // With sync stopped, no notification is present after a restart.
            Assert.Contains("(no notifications)", _Again.Do("notifications"));
        }

        [Fact]
        public void J21_SyncStillRunsAfterTheSetupIsValidatedAgain()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Do("menu");
            _App.Tap("Setup");
            // Validating the setup again must leave the service running.
            _App.Tap("Validate");
            Assert.Contains("Automatic synchronisation is running", _App.Do("wait 60"));

            _Server.Admin(HttpMethod.Put, "mat_chk", NewCheck);
            Sync(_App);
            Assert.Contains("Extra check 1701", _App.Screen);
        }

        [Fact]
        public void J6_ResetAsksThenWipesTheLocalDataDownloadsEverythingAgainAndClearsTheNotifications()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _Server.Admin(HttpMethod.Put, "mat_chk", NewCheck);
            Sync(_App);
            _App.Tap("Departure boom lift 123");
            _App.Tap("Play_Green");
            _App.Tap("DUPONT Paul");
            _App.Tap("Back");
            // Starting the check fills mchk_debutrea, and the reset must bring that back to null.
            Assert.Equal(1, _App.Db<int>("select count(*) from mat_chk where mchk_id = 1001 and mchk_debutrea is not null"));

            _App.Do("menu");
            _App.Tap("Setup");
            _App.Type("Tablet Id", "TAB2");
            Assert.Contains("--- dialog: Warning ---", _App.Tap("Reset"));
            // Asked once, though the tablet id changed too.
            Assert.DoesNotContain("--- dialog", _App.Do("choose Yes"));
            _App.Do("wait 60");

            Assert.Contains("Extra check 1701", _App.Screen);
            Assert.Equal(0, _App.Db<int>("select count(*) from mat_chk where mchk_id = 1001 and mchk_debutrea is not null"));
            // The reset clears the notification for the check downloaded earlier, even though the
            // check itself is downloaded again.
            Assert.DoesNotContain("Nouveau check", _App.Do("notifications"));
        }

        [Fact]
        public void J29_AResetThatFailsHalfWayRestoresTheDatabaseBackup()
        {
            // There is no using here, because the server is disposed by hand right after the
            // install so that the reset's download fails.
            var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _Server.Dispose();
            _App.Do("menu");
            _App.Tap("Setup");
            _App.Tap("Reset");
            _App.Do("choose Yes");
            // The failed reset offers a retry; "No" gives up.
            Assert.Contains("Do you want to try again?", _App.Do("wait 60"));
            _App.Do("choose No");

            _App.Do("menu");
            Assert.Contains("Departure boom lift 123", _App.Tap("Checks"));
            // The seeded checks must still be there after the failure.
            Assert.Equal(2, _App.Db<int>("select count(*) from mat_chk where mchk_id in (1001, 1002)"));
        }

        [Fact]
        public void J22_J23_NotificationsOpenTheNewCheckAndTheSettings()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _Server.Admin(HttpMethod.Put, "mat_chk", NewCheck);
            Sync(_App);

            _App.Do("notifications");
            // Number finds the notification's element, and opening it shows the new check.
            Assert.Contains("=== Check ===", _App.Do("open-notification " + _App.Number("Nouveau check")));
            Assert.Contains("Extra check 1701", _App.Screen);

            // Started again: the service and its notification come back.
            _App.Dispose();
            using var _Again = new AppRun(_App.Data).Start();
            _Again.Do("notifications");
            // The service's own notification opens the settings page.
            Assert.Contains("Synchronisation every (minutes)", _Again.Do("open-notification " + _Again.Number("Tap to change the synchronisation settings")));
        }

        /// <summary>A tap on the sync bar once the running synchronisation, if any, has ended.</summary>
        static void Sync(AppRun app)
        {
            // Waits at most 30 times 2 seconds, that is 60 seconds, for a running synchronisation
            // to end.
            for (int i = 0; i < 30 && app.Screen.Contains("(busy…)"); i++)
                app.Do("wait 2");
            app.Tap("Last synchronisation");
            // The wait gives the manual sync time to finish.
            app.Do("wait 60");
        }

        /// <summary>Setup details: the given frequency, or else automatic sync switched off; Save; back to the check list.</summary>
        static void Settings(AppRun app, string frequency)
        {
            app.OpenSettings();
            // The frequency entry follows its label, hence one past the label's number. A null
            // frequency taps the "on" switch instead, turning it off.
            app.Do(frequency != null ? "type " + (app.Number("Synchronisation every") + 1) + " " + frequency : "tap " + app.Number("Switch = on"));
            app.Tap("Save");
            app.Do("menu");
            app.Tap("Checks");
        }
    }
}
