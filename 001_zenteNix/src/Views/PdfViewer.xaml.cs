/*
 * Shows a PDF in a Syncfusion viewer with form filling enabled and most built-in toolbar actions
 * hidden. While the view model is in edit mode, each change to a form field raises a change
 * notification for the document stream. On save, the viewer's current document is written to the
 * view model's path. If the linked check's PDF is flagged as modified, its form fields are then
 * mapped to the check's columns, the check is stored and its background report is refreshed. Any
 * failure during saving is shown as a toast.
 */
using zenteNix.Controllers;
using zenteNix.ViewModels;
using solbeRel;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewer : BaseValidationView
    {

        public PdfViewer()
        {
            InitializeComponent();
            this.PopOnSave = true;


            // Adds PdfDocumentStream to IncludePropertiesChanged; this is the same name that the
            // form field handler below raises.
            IncludePropertiesChanged.AddParams(nameof(PdfViewerViewModel.PdfDocumentStream));

            _SfPdfViewer.EnableFormFilling = true;
            _SfPdfViewer.IsToolbarVisible = true;
            _SfPdfViewer.BookmarkNavigationEnabled = false;
            // Save, bookmark, undo, redo and print are hidden from the viewer's own toolbar, so
            // the viewer offers no save button of its own.
            _SfPdfViewer.Toolbar.SetToolbarItemVisibility("save", false);
            _SfPdfViewer.Toolbar.SetToolbarItemVisibility("bookmark", false);
            _SfPdfViewer.Toolbar.SetToolbarItemVisibility("undo", false);
            _SfPdfViewer.Toolbar.SetToolbarItemVisibility("redo", false);
            _SfPdfViewer.Toolbar.SetToolbarItemVisibility("print", false);
            _SfPdfViewer.PageViewMode = PageViewMode.PageByPage;

            _SfPdfViewer.FormFieldValueChanged += _SfPdfViewer_FormFieldValueChanged;
        }

        void _SfPdfViewer_FormFieldValueChanged(object sender, FormFieldValueChangedEventArgs e)
        {
            // Field edits made outside edit mode, or before a PdfViewerViewModel is bound, raise
            // no notification.
            if (ViewModel != null && ViewModel.Edit)
            {
                ViewModel.RaisePropertyChanged(nameof(PdfViewerViewModel.PdfDocumentStream), false);
            }
        }

        public override async Task OnSave()
        {
            if (ViewModel != null)
            {
                // Saving needs both a non-empty target path and a loaded stream; otherwise nothing
                // is written and no message is shown.
                if (!string.IsNullOrEmpty(ViewModel.PdfViewModel?.Path)
                    && ViewModel.PdfDocumentStream != null)
                {
                    try
                    {
                        // The default token means this save cannot be cancelled.
                        var data = await _SfPdfViewer.SaveDocumentAsync(default(CancellationToken));
                        data.ToArray();
                        await FileIO.SaveFileAsync(ViewModel.PdfViewModel.Path, data);

                        // Si le pdf du formulaire de controle est modifié explicitement (par exemple une signature).
                        // Nous faisons la liaison entre les champs du formulaire et colonnes de la table check.
                        if (ViewModel.PdfViewModel.Check.IsPDFModified && ViewModel.PdfViewModel.Check.MainPDF != null)
                        {
                            // This runs only after the file is written, and the flag is cleared
                            // before InsertOrUpdate, so the stored check no longer carries it.
                            await PdfController.DoBijectionFromPDFtoCheck(ViewModel.PdfViewModel.Check.MainPDF);
                            ViewModel.PdfViewModel.Check.IsPDFModified = false;
                            ViewModel.PdfViewModel.Check.InsertOrUpdate();

                            // Mise à jour de l'apercu en arrière plan.
                            ViewModel.PdfViewModel.Check.RefreshBackgroundReport();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in writing, mapping or storing skips the remaining steps and
                        // is shown as a toast rather than thrown further.
                        System.Extensions.ShowToast(ex, true);
                    }
                }
            }
        }

        /// <summary>
        /// This is null when the binding context is missing or of another type, which is why both
        /// handlers check it first.
        /// </summary>
        private PdfViewerViewModel ViewModel
        {
            get { return this.BindingContext as PdfViewerViewModel; }
        }
    }
}
