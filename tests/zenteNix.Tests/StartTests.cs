/*
 * Tests what each launch shows. The first launch creates the database and asks for the terms.
 * Later launches open the check list, the settings or a given check, depending on the extras
 * passed to Start. Runs that share one data folder are started one after another, each disposed
 * before the next, so every later AppRun opens the database its predecessor left.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace zenteNix.Tests
{
    public class StartTests
    {
        const string CheckGUID = "5a0c1f3e-000a-4000-8000-000000001001";

        [Fact]
        public void J1_J2_FirstLaunchCreatesTheDatabaseWithItsSettingsAndShowsTheTerms()
        {
            using var _App = new AppRun().Start();
            Assert.Contains("Terms and conditions", _App.Screen);
            // The first launch seeds the three default settings but no setup row, which only setup
            // writes.
            Assert.Equal(3, _App.Db<int>("select count(*) from SettingViewModel where Key in ('BusinessCategory', 'SynchroAuto', 'SynchroFrequency')"));
            Assert.Equal(0, _App.Db<int>("select count(*) from SetupViewModel"));
        }

        [Fact]
        public void J1_LaunchAfterSetupShowsTheCheckListAndTheExtrasOpenTheCheckOrTheSettings()
        {
            using var _Server = new Server();
            string _Data;
            using (var _Install = new AppRun().Install(_Server))
                _Data = _Install.Data;
            using (var _App = new AppRun(_Data).Start())
                Assert.Contains("=== Checks ===", _App.Screen);
            // The dictionary is handed to Start as launch extras: Settings opens the settings
            // page, and CheckGUID opens that check.
            using (var _App = new AppRun(_Data).Start(new Dictionary<string, string> { ["Settings"] = "1" }))
                Assert.Contains("Synchronisation every (minutes)", _App.Screen);
            using (var _App = new AppRun(_Data).Start(new Dictionary<string, string> { ["CheckGUID"] = CheckGUID }))
            {
                Assert.Contains("Departure boom lift 123", _App.Screen);
                // Opened as a stored check: starting it uploads an update, not a new check.
                _App.Tap("Play_Green");
                // group_concat over the pending mat_chk entries must equal exactly "U", meaning
                // one entry, and it is an update.
                Assert.Equal("U", _App.Db<string>("select group_concat(OperationType) from Log where DataType = 'mat_chk' and Uploaded = 0"));
            }
        }

        [Fact]
        public void J3_AcceptingTheTermsShowsSetup()
        {
            using var _App = new AppRun().Start();
            _App.Tap("Yes");
            _App.Tap("Validate");
            _App.Do("choose Yes");
            Assert.Contains("Setup", _App.Screen);
            // Accepting the terms keeps the database created at launch.
            Assert.Single(Directory.GetFiles(_App.Data, "imob_check.db3", SearchOption.AllDirectories));
        }

        [Fact]
        public void J3_RefusingTheTermsDeletesTheDatabaseAndEndsTheRun()
        {
            using var _App = new AppRun().Start();
            Assert.Contains("Terms and conditions", _App.Screen);
            // The database exists before the terms are answered, so refusing them must delete it.
            Assert.Single(Directory.GetFiles(_App.Data, "imob_check.db3", SearchOption.AllDirectories));
            _App.Tap("Yes");
            _App.Tap("Validate");
            _App.Do("choose No");
            Assert.Contains("(the app has ended)", _App.Screen);
            Assert.Empty(Directory.GetFiles(_App.Data, "imob_check.db3", SearchOption.AllDirectories));
        }

        [Fact]
        public void J3_ChecksChosenDuringInstallationShowsTheTermsAndTheCheckListOnceSetUp()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Start();
            _App.Tap("Yes");
            _App.Do("menu");
            _App.Tap("Checks");
            // Choosing Checks before setup goes back through the terms, which must be accepted
            // again.
            Assert.Contains("Do you accept", _App.Tap("Validate"));
            _App.Do("choose Yes");
            _App.Fill("TAB1", "tech", "secret", _Server.Url);
            _App.Tap("Validate");
            // The wait lets the first synchronisation finish before the downloaded check is looked
            // for.
            _App.Do("wait 60");
            Assert.Contains("Departure boom lift 123", _App.Screen);
        }

        [Fact]
        public void J10_TermsFromTheMenuAfterInstallationShowTheVersionsReadOnly()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Do("menu");
            _App.Tap("Terms and conditions");
            Assert.Contains("Version 2.95.11695", _App.Screen);
            // The seed's version, read by the setup's one-page download, on the page kept since the installation.
            Assert.Contains("Server version 2500", _App.Screen);
            // Without a toolbar, the terms page offers no accept or refuse action.
            Assert.DoesNotContain("toolbar:", _App.Screen);
        }

        [Fact]
        public void J12_LeavingUnsavedSettingsAsksSaveIgnoreCancelAndCancelStays()
        {
            using var _Server = new Server();
            using var _Install = new AppRun().Install(_Server);
            // Disposing the install run first ends it before the same data folder is started
            // again.
            _Install.Dispose();
            // Ignored on a later start: the page shows the stored values again, and leaving it asks nothing.
            using var _App = new AppRun(_Install.Data).Start();
            _App.OpenSettings();
            // Typing 7 leaves the page unsaved; leaving it through the menu with Ignore throws the
            // value away.
            _App.Do("type " + _App.Number("Entry") + " 7");
            _App.Do("menu");
            _App.Tap("Checks");
            _App.Do("choose Ignore");
            Assert.Contains("Switch = on", _App.OpenSettings());
            // 1 is the frequency stored by the install.
            Assert.Contains("Entry = 1", _App.Screen);
            _App.Do("menu");
            Assert.Contains("=== Checks ===", _App.Tap("Checks"));

            _App.OpenSettings();
            _App.Do("type " + _App.Number("Entry") + " 5");
            _App.Do("menu");
            Assert.Contains("[Save]  [Ignore]  [Cancel]", _App.Tap("Checks"));
            // Cancel stays on the page with 5 still typed, and Back asks the same question as the
            // menu.
            _App.Do("choose Cancel");
            Assert.Contains("Entry = 5", _App.Screen);
            Assert.Contains("[Save]  [Ignore]  [Cancel]", _App.Do("back"));
            // Save stores 5 and then leaves the page, here to Setup.
            Assert.Contains("=== Setup ===", _App.Do("choose Save"));
            Assert.Contains("\"Value\":5", _App.Db<string>("select ValueJson from SettingViewModel where Key = ?", "SynchroFrequency"));
        }
    }
}
