/*
 * UI tests for the check list and the screens opened from it, each run against a fresh Server and
 * a freshly installed app. A fact may add rows through Server.Admin before the install, then
 * drives the app by tapping or typing and asserts on the text form of the screen. In that text,
 * each tappable line reads "[n] tap: text", where n is the number a "tap" or "type" command takes.
 * DateLabel and Search find those numbers from the current screen. The boom lift 123 and forklift
 * 124 checks, the checkers and the contracts come from the data the server starts with, so the
 * asserts depend on it.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace zenteNix.Tests
{
    /// <summary>
    /// Issue 8, J13, J15, J16, J24, J25, J28: the check list, a check's details, its site on the map, the items out on
    /// its contract, its equipment, and the list picker.
    /// </summary>
    public class CheckListTests
    {
        [Fact]
        public void J13_CheckListShowsDayWeekAlertsToDoDatesSearchAndSyncBar()
        {
            using var _Server = new Server();
            // Checks on the last day of tomorrow's week, and at midnight of the next week's first day.
            DateTime _Tomorrow = DateTime.Today.AddDays(1);
            // Counts the days from today to the last day of the week that holds tomorrow, under
            // the current culture's first day. Adding 7 keeps the value positive before the % is
            // taken. For example, with Monday first and tomorrow a Wednesday, the index is 2, so
            // _LastDay is 5 and today (Tuesday) + 5 is Sunday.
            int _LastDay = 7 - ((7 + _Tomorrow.DayOfWeek - CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) % 7);
            // Check 1711 falls on that last day at 23:00, and 1712 falls at 00:00 on the next day,
            // which opens the following week. Only the ids and the date token of the NewCheck
            // template change.
            _Server.Admin(HttpMethod.Put, "mat_chk", SynchroTests.NewCheck.Replace("c701", "c711").Replace("1701", "1711").Replace("{today}T15", "{today+" + _LastDay + "}T23"));
            _Server.Admin(HttpMethod.Put, "mat_chk", SynchroTests.NewCheck.Replace("c701", "c712").Replace("1701", "1712").Replace("{today}T15", "{today+" + (_LastDay + 1) + "}T00"));
            using var _App = new AppRun().Install(_Server);
            Assert.Matches(@"10:00 \| Departure boom lift 123 \| To do", _App.Screen);
            Assert.Contains("Last synchronisation | " + DateTime.Today.ToString("d"), _App.Screen);

            // On the next day only the Return is listed. The Calendar view of that day's week must
            // stop at 1711 and leave out 1712, one hour later.
            _App.Tap("Forward_White");
            Assert.Contains("Return boom lift 123", _App.Screen);
            Assert.DoesNotContain("Departure boom lift 123", _App.Screen);
            _App.Tap("Calendar_White");
            Assert.Contains("Extra check 1711", _App.Screen);
            Assert.DoesNotContain("Extra check 1712", _App.Screen);
            _App.Tap("Back_White");
            // Today − 6 is tomorrow less seven days, so in this view Back steps a whole week. The
            // trailing \n stops a longer date from matching.
            Assert.Contains("tap: " + DateTime.Today.AddDays(-6).ToString("d") + "\n", _App.Screen);

            // Alerts: past checks still to do; to-do: today's checks still to do.
            _App.Tap("img Alert");
            Assert.Contains("Return forklift 124", _App.Screen);
            Assert.DoesNotContain("Departure forklift 124", _App.Screen);
            _App.Tap("To_Do_White");
            Assert.Contains("To do today", _App.Screen);
            Assert.Contains("Departure boom lift 123", _App.Screen);
            Assert.DoesNotContain("Return", _App.Screen);

            // The date label opens the picker; the list follows the chosen day.
            _App.Tap("Today_White");
            // The picker expects its choice in yyyy-MM-dd, whatever the culture's short date
            // pattern is.
            _App.Do("tap " + DateLabel(_App));
            _App.Do("choose " + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"));
            // The pattern fixes the order of time, title, upload icon and state on one row.
            Assert.Matches(@"08:00 \| Departure forklift 124 \| img Upload_To_Cloud_Black.png \| Done", _App.Screen);
            Assert.Contains("Inspection boom lift 123", _App.Screen);

            // Quick search on the customer, then on the site address.
            Search(_App, "DURAND");
            Assert.Contains("Departure forklift 124", _App.Screen);
            Assert.DoesNotContain("Inspection boom lift 123", _App.Screen);
            // The search that follows DURAND replaces it rather than narrowing it further, so the
            // Inspection row comes back.
            Search(_App, "Charlemagne");
            Assert.Contains("Inspection boom lift 123", _App.Screen);
            Assert.DoesNotContain("Departure forklift 124", _App.Screen);
        }

        [Fact]
        public void J13_UnmatchedSearchEmptiesTheListAndCancelledPickerKeepsTheDate()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            Search(_App, "nothing like this");
            // The count in the header falls to zero, and an empty search brings the full day back.
            Assert.Contains("Day (0)", _App.Screen);
            Search(_App, "");
            Assert.Contains("Departure boom lift 123", _App.Screen);

            _App.Do("tap " + DateLabel(_App));
            _App.Do("choose Cancel");
            // Cancelling the picker leaves the label on today's date.
            Assert.Contains("tap: " + DateTime.Today.ToString("d") + "\n", _App.Screen);
            Assert.Contains("Departure boom lift 123", _App.Screen);
        }

        [Fact]
        public void J15_OpeningAReturnShowsItsDetailsAndOriginCheck()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Tap("img Alert");
            string _Screen = _App.Tap("Return forklift 124");
            // "Out meter :\n240" needs the label and its value on two consecutive screen lines.
            foreach (string _Text in new[] { "Check-in", "9002", "Agence Lyon Sud", "Collect from the Perrache site", "DURAND TP", "8 quai Perrache",
                "SN-0124", "Forklift", "Acme Lifts", "FL25", "Out meter :\n240", "At check-out", "LEROY Anne", "Scratch on the left door", "Delivered on time" })
            {
                Assert.Contains(_Text, _Screen);
            }

            _App.Do("back");
            _App.Tap("Today_White");
            // Only the Return has an origin check, so the Departure's details carry no "At
            // check-out" block.
            Assert.DoesNotContain("At check-out", _App.Tap("Departure boom lift 123"));
        }

        [Fact]
        public void J16_SiteAddressOpensTheMapOnlyWhenItHasCoordinates()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Tap("Departure boom lift 123");
            // The site's coordinates become the q=latitude,longitude of a maps URL, which the app
            // hands to the system as a VIEW intent.
            Assert.Contains("opened outside the app: android.intent.action.VIEW http://maps.google.com/?q=45.764,4.8357", _App.Tap("Site address"));

            _App.Do("back");
            _App.Tap("img Alert");
            _App.Tap("Return forklift 124");
            // The Return's site has no coordinates, so tapping its address opens nothing outside
            // the app.
            Assert.DoesNotContain("opened outside the app", _App.Tap("Site address"));
        }

        [Fact]
        public void J24_ItemsOutAreGroupedWithTheirCounts()
        {
            using var _Server = new Server();
            // A second part on the contract with a sublease line, and one on a contract without any.
            _Server.Admin(HttpMethod.Put, "kcd_art", "{\"kart_guid\":\"5a0c1f3e-000d-4000-8000-000000009012\",\"kart_soc\":\"01\",\"kart_succ\":\"01\",\"kart_numct\":9002,\"kart_constp\":\"SAFE\",\"kart_refp\":\"H3\",\"kart_desi\":\"Safety harness\",\"kart_qte\":3}");
            _Server.Admin(HttpMethod.Put, "kcd_art", "{\"kart_guid\":\"5a0c1f3e-000d-4000-8000-000000009011\",\"kart_soc\":\"01\",\"kart_succ\":\"01\",\"kart_numct\":9001,\"kart_constp\":\"CAB\",\"kart_refp\":\"C25\",\"kart_desi\":\"Extension cable 25 m\",\"kart_qte\":2}");
            using var _App = new AppRun().Install(_Server);
            _App.Tap("img Alert");
            _App.Tap("Return forklift 124");
            string _Screen = _App.Tap("Page_Overview");
            Assert.Contains("--- Equipment out | 2 item(s) ---", _Screen);
            Assert.Contains("Forklift 2.5 t", _Screen);
            Assert.Matches(@"Generator 20 kVA \| Registration \| : \| GE-4471\n", _Screen);
            // The two parts are the VOLTA generator from the starting data and the SAFE harness
            // added above. The CAB part on 9001 is missing from the list.
            Assert.Contains("--- Parts out | 2 item(s) ---", _Screen);
            Assert.Contains("VOLTA | - | G20 | Generator 20 kVA | × 1", _Screen);
            Assert.Contains("SAFE | - | H3 | Safety harness | × 3", _Screen);
            // Three rows show the CAB part was still stored, so leaving it out of the list is a
            // filter on the contract.
            Assert.Equal(3, _App.Db<int>("select count(*) from kcd_art"));
            Assert.Contains("--- Comments | 1 item(s) ---", _Screen);
            Assert.Contains("Forks to be checked on return", _Screen);
        }

        [Fact]
        public void J25_EquipmentInformationShowsDetailsLineCardsAndNotes()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Tap("Departure boom lift 123");
            string _Screen = _App.Tap("BusinessCategory");
            Assert.Contains("Serial number\nSN-0123", _Screen);
            // The tab titles carry the row counts in brackets before either tab is opened.
            Assert.Contains("History | (2)", _Screen);
            Assert.Contains("Notes | (1)", _Screen);
            _Screen = _App.Tap("History");
            Assert.Contains("row: Working height | 16 m", _Screen);
            Assert.Contains("row: Basket load | 230 kg", _Screen);
            Assert.Contains("row: SAV | Hydraulic hose replaced last month", _App.Tap("Notes"));

            // Two quick taps show the last tab alone.
            _Screen = _App.Do("tap " + _App.Number("History") + " " + _App.Number("BusinessCategory"));
            Assert.Contains("Serial number\nSN-0123", _Screen);
            Assert.DoesNotContain("row: Working height", _Screen);
        }

        [Fact]
        public void J28_PickerSetsTheCheckerAndBackKeepsIt()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Tap("Departure boom lift 123");
            _App.Tap("Play_Green");
            // The checker list fills in after a delay, so the wait comes before its rows are
            // asserted.
            _App.Do("wait 5");
            Assert.Contains("row: DUPONT Paul", _App.Screen);
            Search(_App, "LER");
            Assert.DoesNotContain("DUPONT Paul", _App.Screen);
            // After the choice, the checker's name sits as the tappable value on the line under
            // "Checked by *".
            Assert.Matches(@"Checked by \*\n\[\d+\] tap: LEROY Anne\n", _App.Tap("LEROY Anne"));

            // Leaving the picker without a choice keeps the checker.
            _App.Tap("LEROY Anne");
            _App.Do("wait 5");
            Assert.Matches(@"Checked by \*\n\[\d+\] tap: LEROY Anne\n", _App.Do("back"));
        }

        /// <summary>
        /// Takes the number of the first tappable line that holds only digits and date separators,
        /// which is the date label. If no line matches, the group is empty and int.Parse throws,
        /// failing the test.
        /// </summary>
        static int DateLabel(AppRun app) => int.Parse(Regex.Match(app.Screen, @"\[(\d+)\] tap: [\d/.\-]+\n").Groups[1].Value);

        static void Search(AppRun app, string text)
        {
            // The search box is found as the element whose line holds "Entry =". The wait lets the
            // filtered list settle before the caller asserts.
            app.Do("type " + app.Number("Entry =") + " " + text);
            app.Do("wait 5");
        }
    }
}
