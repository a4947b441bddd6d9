/*
 * Keeps a check and its PDF form in step, using Syncfusion to load, edit and save the form file
 * found at the view model's path. Field names are mapped to check property paths by their suffix,
 * and the check type picks which suffix stays writable. The usual order is: OpenPDF fills the form
 * and leaves only the current side's fields writable; the user edits; DoBijectionFromPDFtoCheck
 * reads the writable fields back; DoReadonly can then lock every field. Every form change goes
 * through ModifyPdf. ModifyPdf hands its result to SavePdf, which checks the new bytes before they
 * replace the file. When a sync step fails, a restore from backup is tried and the PDF is reopened
 * for editing.
 */
using zenteNix.Enums;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using zenteNix.Views;
using solbeRel;
using solbeRel.DependencyServices;
using solbeRel.ralreVioInsights;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace zenteNix.Controllers
{
    /// <summary>
    /// Stateless helpers. Each call looks up the file service again and works on the PdfViewModel
    /// it is given.
    /// </summary>
    public class PdfController
    {
        // Pour associer les noms des champs du pdf et du modèle
        public static string GetViewModelFieldName(string fieldName, byte? checkType)
        {
            // A name that no rule matches comes back unchanged. With a null check type, only the
            // "-F" rule below can apply.
            string viewModelFieldName = fieldName;

            if (checkType != null)
            {
                // Replace strips every "-S" or "-R" in the name, not only the suffix. For example,
                // "A-SB-S" becomes "AB".
                switch (checkType)
                {
                    // Under CheckOut or StockCheck, "Fuel-S" maps to "Fuel". "Fuel-R" keeps its
                    // name, because it is the other side's field.
                    case (byte)eCheckType.CheckOut:
                    case (byte)eCheckType.StockCheck:
                        if (!fieldName.EndsWith("-R"))
                        {
                            viewModelFieldName = fieldName.Replace("-S", "");
                        }
                        break;
                    // Under CheckIn, "Fuel-S" maps to "CheckOrigin.Fuel", which reads the value
                    // from the origin check. "Fuel-R" maps to "Fuel".
                    case (byte)eCheckType.CheckIn:
                        if (fieldName.EndsWith("-S"))
                        {
                            viewModelFieldName = "CheckOrigin." + fieldName.Replace("-S", "");
                        }
                        else
                        {
                            viewModelFieldName = fieldName.Replace("-R", "");
                        }
                        break;
                    default:
                        break;
                }
            }

            // This test runs on the original field name, so it overrides the type mapping above.
            // For example, "Date-F" gives "Date" for every check type.
            if (fieldName.EndsWith("-F"))
            {
                viewModelFieldName = fieldName.Replace("-F", "");
            }

            return viewModelFieldName;
        }

        /// <summary>
        /// Fills the form from the check, locks fields, then shows the file. In edit mode, only
        /// fields ending in the check type's suffix or in "-F" stay writable. Outside edit mode,
        /// every field is locked in the copy shown, and the file is left as it is.
        /// </summary>
        public static async Task OpenPDF(PdfViewModel pdfViewModel, bool edit)
        {
            try
            {
                var toolsIO = PlatformServices.Get<IDS_FileIO>();
                var check = pdfViewModel.Check;
                var checkType = check?.CheckType;
                string typeField;
                // The suffix chosen here decides which fields stay writable in edit mode. An
                // unknown or null type gives "-TEST".
                switch (checkType)
                {
                    case (byte)eCheckType.CheckOut:
                    case (byte)eCheckType.StockCheck:
                        typeField = "-S";
                        break;
                    case (byte)eCheckType.CheckIn:
                        typeField = "-R";
                        break;
                    default:
                        typeField = "-TEST";
                        break;
                }
                // In edit mode the filled and locked form is saved over the file. Outside edit
                // mode, save is false, so only the returned bytes carry the changes.
                byte[] pdfShown = await ModifyPdf(pdfViewModel, (pdfLoadedDocument) =>
                {
                    foreach (PdfField field in pdfLoadedDocument.Form.Fields)
                    {
                        // Every field is unlocked first so it can be filled. The test at the end
                        // of the loop then locks it again when needed.
                        field.ReadOnly = false;
                        // The field kind is matched on the runtime type name, so a subclass with a
                        // different name falls to default.
                        string fieldType = field.GetType().Name;
                        switch (fieldType)
                        {
                            case "PdfLoadedTextBoxField":
                                PdfLoadedTextBoxField textBoxField = (PdfLoadedTextBoxField)field;
                                var viewModelFieldName = GetViewModelFieldName(textBoxField.Name, checkType);
                                // The test uses the mapped name, so "SIGNATURE-S" under CheckOut
                                // maps to "SIGNATURE" and is not overwritten. A value that
                                // converts to null writes an empty string.
                                if (viewModelFieldName != null && viewModelFieldName.ToUpper() != "SIGNATURE")
                                {
                                    if (check.TryGetSubPropertyConvertedValue(viewModelFieldName, out var value))
                                    {
                                        textBoxField.Text = value?.ToString() ?? ""; 
                                    }
                                }
                                break;
                            case "PdfLoadedComboBoxField":
                                break;
                            case "PdfLoadedListBoxField":
                                break;
                            default:
                                break;
                        }

                        // Under CheckIn in edit mode, "Fuel-R" and "Notes-F" stay writable and
                        // "Fuel-S" is locked. Outside edit mode, every field is locked.
                        if (!edit || (!field.Name.EndsWith(typeField) && !field.Name.EndsWith("-F")))
                        {
                            field.ReadOnly = true;
                        }
                    }
                }, true, edit);

                //Android 11 (30) or later throw a SecurityException when using loadUrl(Uri.Parse("file://" + filename)) to load the PDF file
                //Should use WebView (https://www.syncfusion.com/forums/157680/how-to-implement-pdfviewer-in-native-android) or EssentialsFileOpen
                //https://developer.android.com/guide/webapps/load-local-content
                //https://developer.android.com/guide/webapps/load-local-content#java 
                var version = DeviceInfo.Version;
                // DeviceInfo.Version is the OS version. From 11.0 on, the file opens in the app's
                // own viewer page; below that, the platform hands the path to an external
                // application.
                if (version >= new Version("11.0"))
                {
                    // The shown bytes are passed only outside edit mode. In edit mode the viewer
                    // gets null, and the saved file at the path holds the filled form.
                    var pdfViewerViewModel = new PdfViewerViewModel(pdfViewModel, edit, edit ? null : pdfShown);
                    pdfViewerViewModel.Title = pdfViewModel.FileNameWithoutExtension;
                    await MainController.Instance.ViewController.PrepareContentView<PdfViewer>(pdfViewerViewModel).Show(true, false, null);
                }
                else
                {
                    toolsIO.OpenFileWithExternalApplication(pdfViewModel.Path);
                }

                // The flag marks that the PDF may now hold edits not yet read back.
                // DoBijectionFromPDFtoCheck clears it.
                if (edit)
                    check.IsPDFModified = true;
            }
            catch (Exception e)
            {
                // The path is attached to the exception before the toast, so the report names the
                // file.
                e.Data.Add("pdfViewModel.Path", pdfViewModel.Path);
                e.ShowToast(true);
            }
        }

        /// <summary>
        /// Writes the check's values into the writable text fields. Read-only fields, combo boxes
        /// and list boxes are skipped.
        /// </summary>
        public static async Task DoBijectionFromCheckToPDF(PdfViewModel pdfViewModel)
        {
            try
            {
                var check = pdfViewModel.Check;
                var checkType = check?.CheckType;
                string signfieldVersion1;
                string signfieldVersion2;
                // The signature field names for each type. These two fields are skipped below so a
                // drawn signature is not overwritten.
                switch (checkType)
                {
                    case (byte)eCheckType.CheckOut:
                    case (byte)eCheckType.StockCheck:
                        signfieldVersion1 = "SIGNU-S";
                        signfieldVersion2 = "SIGNATURE-S";
                        break;
                    case (byte)eCheckType.CheckIn:
                        signfieldVersion1 = "SIGNU-R";
                        signfieldVersion2 = "SIGNATURE-R";
                        break;
                    default:
                        signfieldVersion1 = "SIGNU-TEST";
                        signfieldVersion2 = "SIGNATURE-TEST";
                        break;
                }

                await ModifyPdf(pdfViewModel, (pdfLoadedDocument) =>
                {
                    foreach (PdfField field in pdfLoadedDocument.Form.Fields)
                    {
                        // Only fields left writable, for example by OpenPDF in edit mode, are
                        // refreshed. Locked fields keep their saved text.
                        if (!field.ReadOnly)
                        {
                            var fieldType = field.GetType().Name;
                            switch (fieldType)
                            {
                                case "PdfLoadedComboBoxField":
                                    continue;
                                case "PdfLoadedListBoxField":
                                    continue;
                                case "PdfLoadedTextBoxField":
                                    PdfLoadedTextBoxField textBoxField = (PdfLoadedTextBoxField)field;
                                    var viewModelFieldName = GetViewModelFieldName(textBoxField.Name, checkType);
                                    // Signature fields keep what they hold.
                                    if (viewModelFieldName == null || textBoxField.Name == signfieldVersion1 || textBoxField.Name == signfieldVersion2)
                                    {
                                        continue;
                                    }


                                    // A property that cannot be read leaves the field's text
                                    // untouched.
                                    if (check.TryGetSubPropertyConvertedValue(viewModelFieldName, out var value))
                                    {
                                        textBoxField.Text = value?.ToString() ?? "";
                                    }
                                    break;
                                default:
                                    continue;
                            }
                        }
                    }
                }, true);
            }
            catch (Exception e)
            {
                // On any failure, a restore from backup is tried. If it works, the restored PDF is
                // reopened for editing; otherwise the error is shown.
                var pdfCorruptedAndRestore = await pdfViewModel.CheckPDFCorruptedAndRestoreWithBackup();
                if (pdfCorruptedAndRestore)
                {
                    await OpenPDF(pdfViewModel, true);
                }
                else
                {
                    e.ShowToast(true);
                }
            }
        }

        /// <summary>
        /// Loads the file with a null action, so nothing is changed or saved. Any load or
        /// missing-form error returns true after a toast. A missing file raises nothing and gives
        /// false.
        /// </summary>
        internal static async Task<bool> PDFIsCorrupted(PdfViewModel pdfViewModel)
        {
            try
            {
                await ModifyPdf(pdfViewModel, null, true);
                return false;
            }
            catch (Exception e)
            {
                e.ShowToast(true);
                return true;
            }
        }

        /// <summary>
        /// The reverse of DoBijectionFromCheckToPDF: each writable text field's text is written
        /// into the check through its mapped property path.
        /// </summary>
        public static async Task DoBijectionFromPDFtoCheck(PdfViewModel pdfViewModel)
        {
            try
            {
                var check = pdfViewModel.Check;
                var checkType = check?.CheckType;
                await ModifyPdf(pdfViewModel, (pdfLoadedDocument) =>
                {
                    foreach (PdfField field in pdfLoadedDocument.Form.Fields)
                    {
                        if (!field.ReadOnly)
                        {
                            var fieldType = field.GetType().Name;
                            switch (fieldType)
                            {
                                case "PdfLoadedComboBoxField":
                                    continue;
                                case "PdfLoadedListBoxField":
                                    continue;
                                case "PdfLoadedTextBoxField":
                                    PdfLoadedTextBoxField textBoxField = (PdfLoadedTextBoxField)field;
                                    var viewModelFieldName = GetViewModelFieldName(textBoxField.Name, checkType);
                                    if (viewModelFieldName == null)
                                    {
                                        continue;
                                    }

                                    // MeterRead is parsed as an int. "12500" gives 12500, while
                                    // "12 500" or an empty field fails the parse, and the property
                                    // is left as it was.
                                    if (viewModelFieldName == "MeterRead")
                                    {
                                        if (!int.TryParse(textBoxField.Text, out int value))
                                        {
                                            continue;
                                        }
                                        check.TrySetSubPropertyValue(viewModelFieldName, value);
                                    }
                                    else
                                    {
                                        check.TrySetSubPropertyValue(viewModelFieldName, textBoxField.Text);
                                    }
                                    break;
                                default:
                                    continue;
                            }
                        }
                    }
                }, true);
                // This is reached only when reading back did not throw, so the modified flag stays
                // set after a failure.
                check.IsPDFModified = false;
            }
            catch (Exception e)
            {
                var pdfCorruptedAndRestore = await pdfViewModel.CheckPDFCorruptedAndRestoreWithBackup();
                if (pdfCorruptedAndRestore)
                {
                    await OpenPDF(pdfViewModel, true);
                }
                else
                {
                    e.ShowToast(true);
                }
            }
        }

        /// <summary>
        /// Errors from the file service are shown as a toast and not rethrown.
        /// </summary>
        public static void DeletePDF(PdfViewModel pdfViewModel)
        {
            try
            {
                var pdfPath = pdfViewModel.Path;
                var toolsIO = PlatformServices.Get<IDS_FileIO>();
                toolsIO.DeleteFile(pdfPath);
            }
            catch (Exception e)
            {
                e.ShowToast(true);
            }
        }

        public static async Task DoReadonly(PdfViewModel pdfViewModel)
        {
            try
            {
                var check = pdfViewModel.Check;
                // Every field is locked. Incremental update is off, so Syncfusion rewrites the
                // whole file instead of appending the change.
                await ModifyPdf(pdfViewModel, (pdfLoadedDocument) =>
                {
                    foreach (PdfField field in pdfLoadedDocument.Form.Fields)
                    {
                        field.ReadOnly = true;
                    }
                }, false);
            }
            catch (Exception e)
            {
               var pdfCorruptedAndRestore = await pdfViewModel.CheckPDFCorruptedAndRestoreWithBackup();
                if (pdfCorruptedAndRestore) {
                    await OpenPDF(pdfViewModel, true);
                }
                else
                {
                    e.ShowToast(true);
                } 
            }
        }

        /// <summary>
        /// Loads the PDF at the view model's path, lets the action edit its form and writes the
        /// result back through SavePdf. If the file does not exist, nothing happens and no error is
        /// raised. A null action only checks that the file loads and has a form, and nothing is
        /// saved. This is how PDFIsCorrupted probes a file. Without save, the result is only returned.
        /// </summary>
        private static async Task<byte[]> ModifyPdf(PdfViewModel pdfViewModel, Action<PdfLoadedDocument> actionModifyPdf, bool incrementalUpdate, bool save = true)
        {
            // Nothing here creates the file. A missing path returns null to the caller.
            string pdfPath = pdfViewModel.Path;

            var toolsIO = PlatformServices.Get<IDS_FileIO>();
            if (toolsIO.FileExists(pdfPath))
            {
                using (MemoryStream streamToSave = new MemoryStream())
                {
                    using (Stream file = toolsIO.OpenFile(pdfPath, false))
                    {
                        // An empty file is reported but not thrown. The load below then decides
                        // whether the file can still be used.
                        if (file.Length == 0)
                        {
                            var originPdfFileIsEmptyException = new ProblemPdfException("Le fichier PDF lu fait 0 ko", pdfPath, file, null);
                            ralreVioInsightsClient.Report(originPdfFileIsEmptyException, Severity.Error, false);
                        }

                        PdfLoadedDocument pdfLoadedDocument;
                        // A PdfException triggers a second load with the constructor's repair flag
                        // set. Only a failure of that retry becomes a ProblemPdfException.
                        try
                        {
                            pdfLoadedDocument = new PdfLoadedDocument(file);
                        }
                        catch (PdfException)
                        {
                            try
                            {
                                pdfLoadedDocument = new PdfLoadedDocument(file, true);
                            }
                            catch (Exception e2)
                            {
                                throw new ProblemPdfException("Impossible de charger le pdf", pdfPath, file, e2);
                            }
                        }

                        // A document without a form is closed and rejected. A null action stops
                        // here, so streamToSave stays empty.
                        if (pdfLoadedDocument.Form != null)
                        {
                            if (actionModifyPdf != null)
                            {
                                // With incremental update on, Syncfusion appends the changes to
                                // the existing bytes. Off, it writes a full new file.
                                if (!incrementalUpdate) {
                                    pdfLoadedDocument.FileStructure.IncrementalUpdate = false;
                                }

                                pdfLoadedDocument.Form.SetDefaultAppearance(false);
                                actionModifyPdf(pdfLoadedDocument);
                                // The result is saved into memory, not onto the file. The file
                                // stream is still open for reading at this point.
                                pdfLoadedDocument.Save(streamToSave);
                                pdfLoadedDocument.Close();
                            }
                        }
                        else
                        {
                            pdfLoadedDocument.Close();
                            pdfLoadedDocument.Dispose();
                            throw new ProblemPdfException("Pas de formulaire dans le pdf", pdfPath, file, null);
                        }
                        pdfLoadedDocument.Close();
                        pdfLoadedDocument.Dispose();
                    }
                    // SavePdf runs after the using block has closed the read stream, so the same
                    // path can be overwritten.
                    if (actionModifyPdf != null && save)
                    {
                        await SavePdf(pdfViewModel, streamToSave);

                        // The size on disk is checked after the write. A zero-length file is
                        // reported without throwing, and the stream length is logged with it.
                        var pdfFileInfo = toolsIO.GetFileInfo(pdfPath);
                        if (pdfFileInfo.Exists){
                            if (pdfFileInfo.Length == 0)
                            {
                                var newPdfFileIsEmptyException = new ProblemPdfException("Le fichier PDF sauvegardé fait maintenant 0 ko! alors que le flux fait " + streamToSave.Length + " octets ", pdfPath, streamToSave, null);
                                ralreVioInsightsClient.Report(newPdfFileIsEmptyException, Severity.Error, false);
                            }
                        }
                    }
                    // With a null action, this is an empty array rather than null.
                    return streamToSave.ToArray();
                }
            }
            return null;
        }

        // Sauvegarde du document pdf
        public static async Task SavePdf(PdfViewModel pdfViewModel, Stream streamToSave)
        {
            string pdfPath = pdfViewModel.Path;
            // The caller has just written into this stream, so it is rewound before the check
            // load.
            streamToSave.Position = 0; 
            PdfLoadedDocument pdfLoadedDocument;
            try
            {
                // The new bytes are loaded again before any write, the same way as in ModifyPdf,
                // so a stream that Syncfusion cannot read never replaces the file on disk.
                pdfLoadedDocument = new PdfLoadedDocument(streamToSave);
            }
            catch (PdfException)
            {
                try
                {
                    pdfLoadedDocument = new PdfLoadedDocument(streamToSave, true);
                }
                catch  (Exception e2)
                {
                    throw new ProblemPdfException("Impossible de charger le pdf", pdfPath, streamToSave, e2);
                } 
            }

            // A generated stream without a form is rejected before it is written.
            if (pdfLoadedDocument.Form == null)
            {
                pdfLoadedDocument.Close();
                pdfLoadedDocument.Dispose();
                throw new ProblemPdfException("Pas de formulaire dans le pdf", pdfPath, streamToSave, null);
            }
            // Reading PageCount makes Syncfusion parse the pages. A bad stream throws here instead
            // of being saved.
            try
            {
                _ = pdfLoadedDocument.PageCount;//force syncfusion to read pages in order to check if a bad stream is generated 
            }
            catch (Exception e3)
            {
                pdfLoadedDocument.Close();
                pdfLoadedDocument.Dispose();
                throw new ProblemPdfException("Syncfusion nous a généré une bad stream", pdfPath, streamToSave, e3);  
            }
            // The check load moved the stream position, so it is rewound again before the write.
            streamToSave.Position = 0;//set back the position to the beginning
                                      // Save and close the document.
            await FileIO.SaveFileAsync(pdfPath, streamToSave);
            // The time is recorded and the view model stored only after the file write has
            // finished.
            pdfViewModel.ModificationDate = System.DateTime.Now;
            pdfViewModel.InsertOrUpdate();
            pdfLoadedDocument.Close();
            pdfLoadedDocument.Dispose();
        } 
    }
}
