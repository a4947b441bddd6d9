/*
 * Tests of the data rules under the screens. Saved filters and sort orders are stored in
 * SearchFilterViewModel, SearchCriteriumViewModel and SortFieldViewModel, and read back from those
 * tables. Repeated saves of one check merge into a single pending Log row that holds only the
 * values still changed. Rows looked up by key are cached for the life of the app process, misses
 * included. The cache fact restarts the app on the same data folder to show where that cache ends.
 */
using System.IO;
using Xunit;

namespace zenteNix.Tests
{
    /// <summary>
    /// Issue 4, the data rules the jobs rest on, and issue 8, J14: saved filters and sorting on the check list.
    /// </summary>
    public class DataRulesTests
    {
        /// <summary>
        /// The guid of check 1001, the Departure boom lift 123 that Started and the list open.
        /// </summary>
        const string Check1001 = "5a0c1f3e-000a-4000-8000-000000001001";

        [Fact]
        public void J14_SavedFilterSelectsItsRowsFromTheDatabaseAndDeletingItGoesBackToTheDefault()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Tap("Filter_White");
            Assert.Contains("[Default]  [Add]", _App.Screen);
            _App.Do("choose Add");
            // Each criterium row is named after its field.
            Assert.DoesNotContain("row: Value", _App.Screen);
            foreach (string _Name in new[] { "Customer", "Cash customer", "Delivery address", "Delivery address 2", "Delivery zip code", "Delivery city", "Cash customer city" })
                Assert.Contains("row: " + _Name + "\n", _App.Screen);
            _App.Tap("Save");
            Assert.Contains("Title is required.", _App.Screen);
            _App.Do("choose OK");
            _App.Type("Title *", "Forklifts");
            // The line after "row: Category" is that criterium's value, and tapping it opens the
            // choice of categories.
            _App.Do("tap " + (_App.Number("row: Category") + 1));
            _App.Tap("Forklift");
            Assert.Contains("Descending_Sorting", _App.Tap("CheckDate"));
            _App.Tap("Save");
            AssertForklifts(_App.Screen);
            // SortWay 1 is what the descending order shown on the CheckDate tap is saved as.
            Assert.Equal(1, _App.Db<int>("select SortWay from SortFieldViewModel where Field = 'CheckDate'"));
            // Descending: the newest day first.
            Assert.True(_App.Screen.IndexOf("Return forklift 124") < _App.Screen.IndexOf("Departure forklift 124"), _App.Screen);

            // Chosen again, the filter is read back from its rows: its criterium's value is found by its key.
            _App.Tap("Filter_White");
            AssertForklifts(_App.Do("choose Forklifts"));
            _App.Tap("Filter_White");
            // The editor shows Forklift again, read back from the saved criterium.
            Assert.Contains("tap: Forklift\n", _App.Do("choose Edit current filter"));
            _App.Tap("Delete");
            Assert.Contains("Departure boom lift 123", _App.Do("choose Yes"));
            // Deleting the filter removes its rows from all three tables.
            Assert.Equal(0, _App.Db<int>("select (select count(*) from SearchFilterViewModel) + (select count(*) from SearchCriteriumViewModel) + (select count(*) from SortFieldViewModel)"));
            _App.Tap("Filter_White");
            Assert.DoesNotContain("[Forklifts]", _App.Screen);
        }

        [Fact]
        public void DataRules_SavesOfACheckMergeIntoOnePendingLogAndAValueSetBackLeavesIt()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Tap("Departure boom lift 123");
            _App.Tap("Play_Green");
            _App.Tap("LEROY Anne");
            _App.Tap("Save");
            // Start and save merge into one pending row, whose DataAfter holds both the start time
            // and the new checker number 8.
            Assert.Equal(8, _App.Db<int>("select mchk_numsal from mat_chk where mchk_guid = ?", Check1001));
            Assert.Equal(1, _App.Db<int>("select count(*) from Log where DataGuid = ? and Uploaded = 0", Check1001));
            string _After = _App.Db<string>("select DataAfter from Log where DataGuid = ? and Uploaded = 0", Check1001);
            Assert.Contains("mchk_debutrea", _After);
            Assert.Contains("\"mchk_numsal\":8", _After);

            _App.Do("tap " + _App.Field("Checked by *"));
            _App.Tap("DUPONT Paul");
            _App.Tap("Save");
            // Choosing DUPONT Paul again puts back the value from before the start. The merged row
            // then drops mchk_numsal but keeps the start time.
            Assert.Equal(7, _App.Db<int>("select mchk_numsal from mat_chk where mchk_guid = ?", Check1001));
            Assert.Equal(1, _App.Db<int>("select count(*) from Log where DataGuid = ? and Uploaded = 0", Check1001));
            _After = _App.Db<string>("select DataAfter from Log where DataGuid = ? and Uploaded = 0", Check1001);
            Assert.Contains("mchk_debutrea", _After);
            Assert.DoesNotContain("mchk_numsal", _After);
        }

        [Fact]
        public void DataRules_AViewModelFoundByKeyComesFromTheCacheAndAKeyWithNoRowStaysMissedUntilTheNextStart()
        {
            using var _Server = new Server();
            string _Data;
            using (var _App = new AppRun().Install(_Server))
            {
                _App.Tap("Filter_White");
                _App.Do("choose Add");
                _App.Type("Title *", "Forklifts");
                _App.Do("tap " + (_App.Number("row: Category") + 1));
                _App.Tap("Forklift");
                _App.Tap("Save");
                // Db runs any statement here. The agr_tab rows with code CHARIOT, which the
                // asserts show back the Forklift value, are copied to Kept and then deleted.
                _App.Db<int>("create table Kept as select * from agr_tab where atab_code = 'CHARIOT'");
                _App.Db<int>("delete from agr_tab where atab_code = 'CHARIOT'");
                // The row is gone, but the filter's value is still found: in the cache.
                Assert.Contains("tap: Forklift\n", EditFilter(_App));
                // The data folder is kept so the next runs start on the same database without a
                // new install.
                _Data = _App.Data;
            }
            using (var _App = new AppRun(_Data).Start())
            {
                // A new process has an empty cache and the row is gone, so the value is missed.
                Assert.DoesNotContain("tap: Forklift\n", EditFilter(_App));
                // Putting the row back does not help within this run, because the miss was cached
                // by the lookup above.
                _App.Db<int>("insert into agr_tab select * from Kept");
                _App.Tap("Cancel");
                // The row is back, but the miss was cached.
                Assert.DoesNotContain("tap: Forklift\n", EditFilter(_App));
            }
            // A third start clears the cache and the restored row is found again.
            using (var _App = new AppRun(_Data).Start())
                Assert.Contains("tap: Forklift\n", EditFilter(_App));
        }

        /// <summary>
        /// Selects the saved Forklifts filter, then opens its editor and returns that screen. The
        /// callers look for the criterium's value on it.
        /// </summary>
        static string EditFilter(AppRun app)
        {
            app.Tap("Filter_White");
            app.Do("choose Forklifts");
            app.Tap("Filter_White");
            return app.Do("choose Edit current filter");
        }

        /// <summary>
        /// The Forklifts filter must list both forklift checks and leave out every boom lift.
        /// </summary>
        static void AssertForklifts(string screen)
        {
            Assert.Contains("Forklifts (", screen);
            Assert.Contains("Departure forklift 124", screen);
            Assert.Contains("Return forklift 124", screen);
            Assert.DoesNotContain("boom lift", screen);
        }
    }
}
