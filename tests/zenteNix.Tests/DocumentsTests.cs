/*
 * Drives the app through AppRun against a local Server to test a check's PDF report form and its
 * photos. The tests assert on screen text, the app's SQLite rows, and the files on the device and
 * on the server. Started takes a fresh install to an open, started check. DevicePdf finds the
 * check's working copy of a PDF under Documents/files. Form reads that copy, or the server's
 * stored copy, into name-to-(text, read-only) pairs. Each test owns its Server and AppRun through
 * using, so both are disposed even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using PdfSharpCore.Pdf.AcroForms;
using PdfSharpCore.Pdf.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace zenteNix.Tests
{
    /// <summary>
    /// Issue 9, J26–J27: the PDF report form and the photos of a check.
    /// </summary>
    public class DocumentsTests
    {
        [Fact]
        public void J26_TheEditedFormFillsTheCheckAndTheEndWritesTheFinalValuesIntoTheLockedForm()
        {
            using var _Server = new Server();
            using var _App = Started(new AppRun().Install(_Server));
            _App.Tap("Attach");
            _App.Tap("PDF_2_Edit");
            // The screen lists each form field as "name" = value. The instruction field has no
            // (read-only) mark here, so the edit view offers it for editing, while the operator
            // field carries the mark.
            Assert.Contains("\"Instructions-F\" = Check before departure to the Confluence site\n", _App.Screen);
            Assert.Contains("\"Operator\" =  (read-only)", _App.Screen);
            _App.Type("MeterRead-S", "345");
            _App.Type("Comments-S", "Tyres worn");
            _App.Tap("Save");

            // Saving copies the typed form values into the check's row. It also queues exactly one
            // unsent log entry for the PDF, with f_data (the file content) in its data, and
            // rewrites the device copy.
            Assert.Equal("345|Tyres worn", _App.Db<string>("select mchk_compteur || '|' || mchk_noteschk from mat_chk where mchk_id = 1001"));
            Assert.Equal(1, _App.Db<int>("select count(*) from Log where DataGuid = ? and Uploaded = 0 and DataAfter like '%f_data%'", Pdf1001));
            Assert.Equal("Tyres worn", Form(DevicePdf(_App, "check1001.pdf"))["Comments-S"].Text);
            // Back on the attachments page, the report row shows the green checkmark image once
            // the form has been saved.
            Assert.Contains("Report form\nImage Checkmark_Green.png", _App.Do("back"));

            // The comment typed on the check page, not in the form, is what the uploaded form ends
            // up with in Comments-S, while MeterRead-S keeps the 345 saved earlier.
            _App.Type("Comments", "Final comment");
            _App.Tap("Switch");
            _App.Tap("Finish_Flag");
            _App.Do("choose Yes");
            // Ending the check and waiting lets the synchronisation upload the final form, which
            // the server stores under the PDF's GUID.
            _App.Do("wait 60");
            var _Uploaded = Form(Path.Combine(_Server.Data, "files", Pdf1001));
            Assert.Equal("Final comment|345", _Uploaded["Comments-S"].Text + "|" + _Uploaded["MeterRead-S"].Text);
            // Every field of the uploaded form must be locked. Form casts each field to a text
            // field, so this also needs every field to be a text field.
            Assert.All(_Uploaded.Values, f => Assert.True(f.ReadOnly));
        }

        [Fact]
        public void J26_ShowingTheFormLeavesItAloneAndAReportIsAddedFromATemplateThenDeleted()
        {
            using var _Server = new Server();
            using var _App = new AppRun().Install(_Server);
            _App.Tap("Departure boom lift 123");
            _App.Tap("Attach");
            // Show displays each value with the read-only mark and leaves the document untouched.
            // Leaving therefore raises no dialog, writes no log entry and sets no file
            // modification date.
            Assert.Contains("\"Instructions-F\" = Check before departure to the Confluence site (read-only)", _App.Tap("PDF_2_Show"));
            Assert.DoesNotContain("dialog", _App.Do("back"));
            Assert.Equal(0, _App.Db<int>("select count(*) from Log where DataGuid = ?", Pdf1001));
            Assert.Equal(0, _App.Db<int>("select count(*) from file where f_modificationdate is not null"));

            _App.Do("back");
            _App.Tap("Play_Green");
            _App.Tap("DUPONT Paul");
            string _Pdf = DevicePdf(_App, "check1001.pdf");
            // IndexOf finds the first "Documents", and adding its 9 letters keeps the path through
            // that folder. For example, /x/Documents/files/a/check1001.pdf gives /x/Documents, so
            // TEMPLATES sits beside files.
            string _Templates = Path.Combine(_Pdf.Substring(0, _Pdf.IndexOf("Documents") + 9), "TEMPLATES");
            Directory.CreateDirectory(_Templates);
            File.Copy(_Pdf, Path.Combine(_Templates, "report.pdf"));
            // With a template present, the attachments page still offers the existing form for
            // editing, and Add_Row lists report.pdf as a choice.
            Assert.Contains("PDF_2_Edit", _App.Tap("Attach"));
            _App.Tap("Add_Row");
            Assert.Contains("row: report", _App.Do("choose report.pdf"));
            // The added report must be a main file linked to the check's GUID.
            Assert.Equal(1, _App.Db<int>("select count(*) from file where f_filename = 'report.pdf' and f_main = 1 and f_fk_guid = ?", Check1001));
            string _Report = DevicePdf(_App, "report.pdf");

            _App.Tap("row: report");
            // Deleting the row removes the file record and the device copy together.
            Assert.DoesNotContain("row: report", _App.Tap("Delete_White"));
            Assert.Equal(0, _App.Db<int>("select count(*) from file where f_filename = 'report.pdf'"));
            Assert.False(File.Exists(_Report));
        }

        [Fact]
        public void J26_AReturnFormShowsTheOriginCheckAndADamagedFormIsRestoredFromItsBackup()
        {
            using var _Server = new Server();
            // The server's stored form for Pdf1001 is sent as base64 f_data for a new return check
            // whose origin is another check.
            string _Form = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(_Server.Data, "files", Pdf1001)));
            _Server.Admin(HttpMethod.Put, "mat_chk", "{\"mchk_guid\":\"5a0c1f3e-000a-4000-8000-000000001004\",\"mchk_guidorigin\":\"5a0c1f3e-000a-4000-8000-000000001003\"}");
            _Server.Admin(HttpMethod.Put, "file", "{\"f_fk_table\":\"mat_chk\",\"f_fk_guid\":\"5a0c1f3e-000a-4000-8000-000000001004\",\"f_filename\":\"check1004.pdf\",\"f_type\":\"pdf\",\"f_main\":true,\"f_data\":\"" + _Form + "\"}");
            using var _App = new AppRun().Install(_Server);
            _App.Tap("Back_White");
            _App.Tap("Return forklift 124");
            _App.Tap("Attach");
            // A return form opens read-only, showing the values asserted here.
            Assert.Contains("\"Comments-S\" = Scratch on the left door (read-only)", _App.Tap("PDF_2_Show"));
            Assert.Contains("\"MeterRead-S\" = 240 (read-only)", _App.Screen);

            _App.Do("back");
            _App.Do("back");
            _App.Tap("Play_Green");
            _App.Tap("DUPONT Paul");
            // Overwriting the device copy with plain text leaves a file that cannot be read as a
            // PDF.
            File.WriteAllText(DevicePdf(_App, "check1004.pdf"), "damaged");
            _App.Tap("Attach");
            Assert.Contains("The PDF file is damaged", _App.Tap("PDF_2_Edit"));
            // After OK the form opens again with the return field MeterRead-R empty, and the
            // device copy again holds the saved comment.
            Assert.Contains("\"MeterRead-R\" = \n", _App.Do("choose OK"));
            Assert.Equal("Scratch on the left door", Form(DevicePdf(_App, "check1004.pdf"))["Comments-S"].Text);
        }

        [Fact]
        public void J27_PhotosTakenAndPickedAreStoredDrawnOnAndDeleted()
        {
            using var _Server = new Server();
            using var _App = Started(new AppRun().Install(_Server));
            // A plain 1600 by 1200 image of one colour serves as both the camera shot and the
            // gallery pick.
            string _Shot = Path.Combine(_App.Data, "shot.jpg");
            using (var _Image = new Image<Rgba32>(1600, 1200, new Rgba32(120, 180, 230)))
                _Image.SaveAsJpeg(_Shot);
            _App.Tap("Attach");
            _App.Tap("Stack_Of_Photos");
            // The location set before the camera shot is stored in that photo's metadata; the
            // gallery pick gets none.
            _App.Do("location 45.18810,5.72452");
            _App.Tap("Compact_Camera");
            Assert.Contains("45.18810, 5.72452", _App.Do("camera " + _Shot));
            _App.Tap("Gallery_White");
            // Picking the same file again is refused, and a non-image file gives a toast. Neither
            // adds a row, so only two create entries are logged.
            Assert.Contains("Photos | (2)", _App.Do("gallery " + _Shot));
            _App.Tap("Gallery_White");
            Assert.Contains("This picture is already in the list.", _App.Do("gallery " + _Shot));
            File.WriteAllText(_Shot + ".txt", "no picture");
            _App.Tap("Gallery_White");
            Assert.Contains("toast: Image cannot be loaded", _App.Do("gallery " + _Shot + ".txt"));
            Assert.Equal(2, _App.Db<int>("select count(*) from Log where DataType = 'file' and OperationType = 'C'"));
            // group_concat joins the metadata, with ifnull mapping null to an empty string, hence
            // the trailing bar for the gallery photo.
            Assert.Equal("{\"Latitude\":45.1881,\"Longitude\":5.72452}|", _App.Db<string>("select group_concat(ifnull(f_metadata_json, ''), '|') from file where f_type = 'img'"));

            // The screen line reads "drawing over <path>  (draw…", and the two splits cut the
            // stored photo's path out of it.
            string _Photo = _App.Tap("img (picture)").Split("drawing over ")[1].Split("  (draw")[0];
            // The stored photo is 1024 pixels wide, and a .thumb file sits beside it.
            Assert.Equal(1024, Image.Identify(_Photo).Width);
            Assert.True(File.Exists(_Photo + ".thumb"));
            byte[] _Original = File.ReadAllBytes(_Photo);
            _App.Do("draw " + _App.Number("drawing") + " 100,100 400,100");
            _App.Do("back");
            // Ignoring the unsaved drawing leaves the stored file byte for byte as before.
            _App.Do("choose Ignore");
            Assert.Equal(_Original, File.ReadAllBytes(_Photo));

            _App.Tap("img (picture)");
            // A tap on the element five places before the drawing surface changes the stroke
            // colour, which the save then keeps as the default.
            _App.Do("tap " + (_App.Number("drawing") - 5));
            _App.Do("draw " + _App.Number("drawing") + " 100,100 400,100");
            _App.Tap("Save");
            using (var _Before = Image.Load<Rgba32>(_Original))
            using (var _After = Image.Load<Rgba32>(_Photo))
            {
                // (250, 100) is the middle of the stroke from (100,100) to (400,100). (250, 400)
                // is off the stroke, and its red value may differ from the original by up to 8.
                Assert.True(_After[250, 100].B > 240 && _After[250, 100].R < 30, "the blue stroke is in the saved photo");
                Assert.Equal(_Before[250, 400].R, _After[250, 400].R, 8.0);
            }
            Assert.Equal(0xFF0000FFL, _App.Db<long>("select DefaultStrokeColorUint from SetupViewModel"));

            // Button deletes the open photo, leaving one image row and one .jpg in the photo
            // folder.
            Assert.Contains("Photos | (1)", _App.Tap("Button"));
            Assert.Equal(1, _App.Db<int>("select count(*) from file where f_type = 'img'"));
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(_Photo), "*.jpg"));
        }

        const string Check1001 = "5a0c1f3e-000a-4000-8000-000000001001";
        const string Pdf1001 = "5a0c1f3e-000b-4000-8000-000000001001";

        /// <summary>
        /// Opens the first check, starts it and picks the operator, then returns the same AppRun so
        /// calls can chain.
        /// </summary>
        static AppRun Started(AppRun app)
        {
            app.Tap("Departure boom lift 123");
            app.Tap("Play_Green");
            app.Tap("DUPONT Paul");
            return app;
        }

        /// <summary>The check's copy of a PDF on the device (not its backup).</summary>
        static string DevicePdf(AppRun app, string name) => Directory.GetFiles(app.Data, name, SearchOption.AllDirectories).Single(p => p.Contains("Documents" + Path.DirectorySeparatorChar + "files"));

        /// <summary>The text fields of a PDF, read with PdfSharpCore.</summary>
        static Dictionary<string, (string Text, bool ReadOnly)> Form(string path)
        {
            // The document is only read. Each field is cast to PdfTextField, which throws
            // InvalidCastException for any other kind of field.
            using var _Document = PdfReader.Open(path, PdfDocumentOpenMode.ReadOnly);
            var _Fields = _Document.AcroForm.Fields;
            return _Fields.Names.ToDictionary(n => n, n => (((PdfTextField)_Fields[n]).Text, _Fields[n].ReadOnly));
        }
    }
}
