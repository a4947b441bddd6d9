/*
 * UI tests for work on one check: starting it, filling in and saving its form, the report, photo
 * and signature steps, and ending it. Most facts begin with Started, which opens check 1001
 * (Departure boom lift 123), taps Play_Green and picks a checker. Results are read both from the
 * screen and from the app's database through Db. There, mat_chk holds the check's columns, and the
 * Log table holds the changes not yet uploaded (Uploaded = 0). The ending fact also reads the
 * server's stored report file and rows.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace zenteNix.Tests
{
    /// <summary>
    /// Issue 8, J17–J20: start a check, fill it in, the customer signs, end it.
    /// </summary>
    public class CheckWorkTests
    {
        [Fact]
        public void J17_StartingACheckSavesItsStartShowsEndAndCancelsItsReminder()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            // The JSON is written with single quotes for readability and turned into double quotes
            // before it is sent.
            string _Check = "{'mchk_guid':'5a0c1f3e-000a-4000-8000-00000000b017','mchk_id':1717,'mchk_type':0,'mchk_active':1,'mchk_pos':0,'mchk_nummat':123,'mchk_soc':'01','mchk_succ':'01','mchk_numct':9001,'mchk_nolign':1,'mchk_numsal':7,'mchk_titre':'Afternoon departure','mchk_datedem':'{today}T15:00:00'}";
            _Server.Admin(HttpMethod.Put, "mat_chk", _Check.Replace('\'', '"'));
            // The check is added after the install, so only a synchronisation brings it to the
            // app. The wait lets the app schedule its reminder, which the notifications list then
            // shows.
            _App.Tap("Synchronize_White");
            _App.Do("wait 60");
            Assert.Contains("id 1717", _App.Do("notifications"));

            _App.Do("screen");
            _App.Tap("Afternoon departure");
            _App.Tap("Play_Green");
            _App.Tap("DUPONT Paul");

            Assert.Contains("Finish_Flag_Green", _App.Screen);
            Assert.DoesNotContain("Play_Green", _App.Screen);
            Assert.DoesNotContain("(disabled)", _App.Screen);
            Assert.DoesNotContain("id 1717", _App.Do("notifications"));
            // Starting records the real start time in mchk_debutrea. The pending Log row shows
            // that change is queued for upload.
            Assert.NotEqual(0L, _App.Db<long>("select mchk_debutrea from mat_chk where mchk_id = 1717"));
            Assert.Contains("mchk_debutrea", _App.Db<string>("select DataAfter from Log where DataGuid = ? and Uploaded = 0", "5a0c1f3e-000a-4000-8000-00000000b017"));
        }

        [Fact]
        public void J18_FillingInAndSavingWritesTheCheckAndOnePendingLog()
        {
            using var _Server = new Server();
            // The type is set to 3 so that check 1718 becomes the stock check used at the end of
            // this fact.
            _Server.Admin(HttpMethod.Put, "mat_chk", SynchroTests.NewCheck.Replace("c701", "c718").Replace("1701", "1718").Replace("\"mchk_type\":0", "\"mchk_type\":3"));
            using var _App = Started(new AppRun().Install(_Server), "LEROY Anne");
            _App.Type("Meter reading", "150");
            _App.Do("tap " + _App.Field("Tank level"));
            _App.Tap("3/4");
            // A third decimal is refused by the field.
            Assert.Contains("Entry = 12.34\n", _App.Type("Fuel needed", "12.345"));
            _App.Type("Comments", "All good");
            _App.Do("tap " + _App.Field("Conclusion"));
            _App.Tap("Compliant");
            _App.Type("Signed by", "Jean Martin");
            _App.Tap("Save");

            // Choosing LEROY Anne stored 8 in mchk_numsal. "Compliant" is stored as OK.
            Assert.Equal("8|150|3/4|12.34|All good|OK|Jean Martin", _App.Db<string>("select mchk_numsal || '|' || mchk_compteur || '|' || mchk_niveaures || '|' || mchk_qtecarb || '|' || mchk_noteschk || '|' || mchk_idconcl || '|' || mchk_signataire from mat_chk where mchk_id = 1001"));
            // The start and this save produce a single pending Log row, not two.
            Assert.Equal(1, _App.Db<int>("select count(*) from Log where DataGuid = ? and Uploaded = 0", "5a0c1f3e-000a-4000-8000-000000001001"));

            // On a stock check, flagging the customer absent keeps the customer's feedback.
            _App.Do("back");
            _App.Tap("Extra check 1718");
            _App.Tap("Play_Green");
            _App.Tap("DUPONT Paul");
            // Customer absent is turned on and off around the typing, and the feedback typed in
            // between must survive.
            _App.Do("tap " + _App.Field("Customer absent"));
            _App.Type("Customer feedback", "Parked in bay 4");
            _App.Do("tap " + _App.Field("Customer absent"));
            _App.Tap("Save");
            Assert.Equal("Parked in bay 4", _App.Db<string>("select mchk_notescli from mat_chk where mchk_id = 1718"));
        }

        [Fact]
        public void J18_ARequiredFieldLeftEmptyIsRefusedAndLeavingAsksSaveIgnoreCancel()
        {
            using var _Server = new Server();
            using var _App = Started(new AppRun().Install(_Server));
            _App.Type("Meter reading", "150");
            // The ✕ clears the checker, so Save must refuse the form on its required field.
            _App.Tap("✕");
            Assert.Contains("Checked by is required.", _App.Tap("Save"));
            _App.Do("choose OK");

            // Leaving with unsaved changes asks the three-way question. Cancel returns to the form
            // with the typed value still there.
            Assert.Contains("choose: [Save]  [Ignore]  [Cancel]", _App.Do("back"));
            Assert.Contains("Entry = 150", _App.Do("choose Cancel"));
            _App.Do("back");
            Assert.Contains("Day (", _App.Do("choose Ignore"));
            // After Ignore, neither the meter reading nor a change of checker is written. 7 is the
            // value stored when DUPONT Paul was chosen on start.
            Assert.Equal(0, _App.Db<int>("select count(*) from mat_chk where mchk_id = 1001 and (mchk_compteur is not null or mchk_numsal <> 7)"));
        }

        [Fact]
        public void J19_TheReportAndPhotoQuestionComeFirstThenTheDrawnSignatureIsStored()
        {
            using var _Server = new Server();
            using var _App = Started(new AppRun().Install(_Server));
            // The signature is reached only through the report step first, then a question about
            // photos.
            Assert.Contains("MeterRead-S", _App.Tap("Signature"));
            _App.Type("MeterRead-S", "321");
            _App.Tap("Save");
            Assert.Contains("No photo has been taken", _App.Tap("Signature"));
            // Answering No stops there, and no drawing pad opens.
            Assert.DoesNotContain("drawing", _App.Do("choose No"));
            _App.Tap("Signature");
            _App.Do("choose Yes");
            // An empty drawing pad cannot be saved.
            Assert.Contains("Signature is required.", _App.Tap("Save"));
            _App.Do("choose OK");
            // Draws a line through the listed x,y points on the element numbered "drawing".
            _App.Do("draw " + _App.Number("drawing") + " 10,10 80,90 150,20");
            _App.Tap("Save");

            Assert.Contains("Signature | img (picture)", _App.Screen);
            Assert.DoesNotContain("(disabled)", _App.Screen);
            Assert.True(_App.Db<int>("select length(mchk_signature) from mat_chk where mchk_id = 1001") > 0);
        }

        [Fact]
        public void J20_EndingAsksTheSignatureThenLocksThePdfAndUploadsTheCheck()
        {
            using var _Server = new Server();
            using var _App = Started(new AppRun().Install(_Server));
            // Finish_Flag goes through the same report and signature steps before the check can
            // end.
            Assert.Contains("MeterRead-S", _App.Tap("Finish_Flag"));
            _App.Type("MeterRead-S", "321");
            _App.Tap("Save");
            Assert.Contains("Signature is required.", _App.Tap("Finish_Flag"));
            _App.Do("choose OK");
            _App.Do("choose Yes");
            _App.Do("draw " + _App.Number("drawing") + " 10,10 80,90");
            _App.Tap("Save");
            _App.Tap("Finish_Flag");
            // The wait gives the app time to end the check and upload it before the server is
            // read.
            _App.Do("wait 60");

            Assert.Matches(@"row: .*Departure boom lift 123 \| img Upload_To_Cloud_Black.png \| Done", _App.Screen);
            // Latin-1 maps each byte of the PDF to one character, so its raw dictionaries can be
            // searched as text.
            string _Pdf = File.ReadAllText(Path.Combine(_Server.Data, "files", "5a0c1f3e-000b-4000-8000-000000001001"), Encoding.Latin1);
            Assert.Contains("/V (321)", _Pdf);
            // Bit 1 of a PDF field's /Ff flags is ReadOnly, so the ended report's MeterRead-S
            // field must be locked.
            Assert.Equal(1, int.Parse(Regex.Match(_Pdf, @"/T \(MeterRead-S\)[^>]*/Ff (\d+)").Groups[1].Value) & 1);
            // The server's copy of check 1001 must now have mchk_pos 1.
            Assert.Matches("\"mchk_id\": 1001,[^}]*\"mchk_pos\": 1,", new HttpClient().GetStringAsync(_Server.Url + "/admin/rows/mat_chk").Result);
        }

        [Fact]
        public void J20_ACheckWhoseCustomerIsAbsentEndsWithoutSignature()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            // Return boom lift 123, check 1002, is listed on the next day.
            _App.Tap("Forward_White");
            _App.Tap("Return boom lift 123");
            _App.Tap("Play_Green");
            _App.Tap("DUPONT Paul");
            // Switch marks the customer absent, as the final assert on mchk_custabsent shows.
            // Ending then asks only about photos, with no signature step.
            _App.Tap("Switch");
            Assert.Contains("No photo has been taken", _App.Tap("Finish_Flag"));
            _App.Do("choose Yes");

            Assert.Matches(@"row: .*Return boom lift 123 .*\| Done", _App.Screen);
            Assert.Equal(1, _App.Db<int>("select count(*) from mat_chk where mchk_id = 1002 and mchk_pos = 1 and mchk_custabsent = 1 and mchk_signature is null"));
        }

        /// <summary>Check 1001 opened and started, its checker chosen in the list that opens.</summary>
        static AppRun Started(AppRun app, string checker = "DUPONT Paul")
        {
            app.Tap("Departure boom lift 123");
            app.Tap("Play_Green");
            app.Tap(checker);
            return app;
        }
    }
}
