/*
 * Tests the installation side of the app: the terms and consent pages, demo mode, error reports,
 * saved settings and the hidden support entry. ToSetup answers the consent question and accepts
 * the terms, leaving the app on the Setup page. Each test then fills fields, taps, and checks
 * screen text, database rows or files, using a Server only where a real synchronisation is needed.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace zenteNix.Tests
{
    public class SetupSideTests
    {
        /// <summary>
        /// The consent answer comes first, then the terms are validated and accepted with Yes. A
        /// "No" to consent still reaches Setup.
        /// </summary>
        static AppRun ToSetup(AppRun app, string consent = "Yes")
        {
            app.Tap(consent);
            app.Tap("Validate");
            app.Do("choose Yes");
            return app;
        }

        [Fact]
        public void J5_DemoLoadsTheBundledChecksAndSynchronisesNothing()
        {
            using var _App = ToSetup(new AppRun().Start());
            // One field that is not DEMO: the normal setup runs against the URL "DEMO".
            _App.Fill("demo", "demo", "DEMO1", "DEMO");
            // On the normal setup path "DEMO" is not a valid URI, and the error asks whether to
            // try again. "No" keeps the typed fields.
            Assert.Contains("Invalid URI", _App.Tap("Validate"));
            _App.Do("choose No");
            // The sync backup file must exist by now, exactly once, so that its write time can
            // serve as the baseline.
            string _Backup = Directory.GetFiles(_App.Data, "imob_check.db3.bcksync", SearchOption.AllDirectories).Single();
            var _Saved = File.GetLastWriteTimeUtc(_Backup);
            // Changing the password to demo makes every field a demo value, and setup then takes
            // the demo path.
            _App.Type("Password", "demo");
            _App.Tap("Validate");
            _App.Do("wait");
            // The demo checks are dated 7 and 8 December 2026, so they wait among the alerts.
            _App.Tap("Alert2");
            Assert.Contains("Departure boom lift 123", _App.Screen);
            Assert.Contains("Return boom lift 123 | To do", _App.Screen);
            _App.Tap("Last synchronisation");
            _App.Do("wait 5");
            // A synchronisation backs the database up first: none ran.
            Assert.Equal(_Saved, File.GetLastWriteTimeUtc(_Backup));
        }

        [Fact]
        public void J7_ErrorReportIsRefusedDuringInstallationThenReachesTheServerWithTheDatabase()
        {
            using var _Server = new Server();
            using var _App = ToSetup(new AppRun().Start());
            // Before any synchronisation the report is refused outright.
            Assert.Contains("only be made once the first synchronisation", _App.Tap("Send error report"));
            _App.Fill("TAB1", "tech", "secret", _Server.Url);
            _App.Tap("Validate");
            _App.Do("wait 60");
            _App.Do("menu");
            _App.Tap("Setup");
            _App.Tap("Send error report");
            _App.Do("wait");
            // The server stores each report as one zip in its reports folder; Single fails if none
            // or several arrived.
            using var _Zip = ZipFile.OpenRead(Directory.GetFiles(Path.Combine(_Server.Data, "reports")).Single());
            Assert.Contains(_Zip.Entries, e => e.Name == "imob_check.db3" && e.Length > 0);
            Assert.Contains(_Zip.Entries, e => e.Name == "filesInData.xml");
        }

        [Fact]
        public void J9_ConsentIsAskedUntilAnsweredKeptAcrossStartsAndGatesTheErrorReport()
        {
            string _Data;
            using (var _First = new AppRun().Start())
            {
                // Back does not close the question.
                Assert.Contains("AskPrivacyPolicyConsent", _First.Do("back"));
                // The data folder is kept so the next runs start on the same database.
                _Data = _First.Data;
            }
            using (var _App = new AppRun(_Data).Start())
            {
                // With consent refused, the error report asks instead of sending, and "Yes" opens
                // the privacy policy, where consent can be switched on.
                ToSetup(_App, "No");
                _App.Tap("Send error report");
                Assert.Contains("not allowed the collection of information", _App.Screen);
                _App.Do("choose Yes");
                Assert.Contains("=== Privacy policy ===", _App.Screen);
                // The link leaves the app as an Android VIEW intent.
                Assert.Contains("opened outside the app: android.intent.action.VIEW https://", _App.Tap("Google Play Services"));
                Assert.Contains("Switch = on", _App.Tap("Switch = off"));
            }
            using (var _App = new AppRun(_Data).Start())
            {
                // Once answered, the consent question no longer shows, and the switch keeps the
                // value set in the previous run.
                Assert.DoesNotContain("AskPrivacyPolicyConsent", _App.Screen);
                _App.Do("menu");
                Assert.Contains("Switch = on", _App.Tap("Privacy policy"));
            }
        }

        [Fact]
        public void J8_SettingsAreCheckedSavedFollowedAndKeptAcrossARestart()
        {
            using var _Server = new Server();
            string _Data;
            using (var _App = new AppRun().Install(_Server))
            {
                _Data = _App.Data;
                _App.OpenSettings();
                _App.Tap("...");
                _App.Tap("Events");
                // The entry is addressed by its element number. 61 exceeds the accepted range of 1
                // to 60, so Save refuses it.
                _App.Do("type " + _App.Number("Entry") + " 61");
                Assert.Contains("The value must be between 1 and 60.", _App.Tap("Save"));
                _App.Do("choose OK");
                _App.Do("type " + _App.Number("Entry") + " 9999");
                // Switching auto-sync off leaves the notification in place until Save.
                Assert.Contains("notification(s)", _App.Tap("Switch = on"));
                // Auto-sync off stops the service and its notification.
                Assert.DoesNotContain("notification(s)", _App.Tap("Save"));
            }
            using (var _App = new AppRun(_Data).Start())
            {
                // The category chosen before the restart sets the check's icon.
                Assert.Contains("BusinessCategory3_White.png", _App.Tap("Departure boom lift 123"));
                _App.OpenSettings();
                Assert.Contains("Events", _App.Screen);
                Assert.Contains("Switch = off", _App.Screen);
                Assert.Contains("Entry = 9999", _App.Screen);
            }
        }

        [Fact]
        public void J11_FiveTapsAddSupportOnceWhichOpensSupportViewOnceInstalled()
        {
            using var _App = ToSetup(new AppRun().Start());
            _App.Tap("Setup details");
            // Builds one command with five taps on the same element, for example "tap 12 12 12 12
            // 12" when Settings is element 12.
            string _FiveTaps = "tap" + string.Concat(Enumerable.Repeat(" " + _App.Number("Settings"), 5));
            Assert.Contains("support", _App.Do(_FiveTaps));
            // A second series of five taps must not add a second Support entry.
            _App.Do(_FiveTaps);
            _App.Do("menu");
            Assert.Single(_App.Screen.Split('\n'), l => l.EndsWith("| Support"));
            // Not during installation.
            Assert.Contains("=== Setup ===", _App.Tap("Support"));
            _App.Fill("DEMO", "DEMO", "DEMO", "DEMO");
            _App.Tap("Validate");
            _App.Do("wait");
            _App.Do("menu");
            Assert.Contains("=== Support ===", _App.Tap("Support"));
        }
    }
}
