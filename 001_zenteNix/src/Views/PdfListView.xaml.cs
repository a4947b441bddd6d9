/*
 * Shows the PDFs attached to a check and builds the page toolbar from the selected PDF and from
 * whether the parent check is endable. The toolbar lets the user open, add or delete PDFs. Adding
 * copies a template from the TEMPLATES folder to the new PDF's path, stores the record, links the
 * stored file's GUID to the parent check and refreshes the list. The toolbar is rebuilt through
 * DeviceController.GenerateToolbarItems after add, delete and tap, because the buttons shown
 * depend on the current selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using zenteNix.Cells;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.Models;
using zenteNix.ViewModels;
using solbeRel.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    public partial class PdfListView : BaseListView
    {
        /// <summary>
        /// Set while a PDF is being opened, so repeated taps on the edit or show button are ignored
        /// until the open finishes.
        /// </summary>
        bool _TaskPDFOpening = false;
        /// <summary>
        /// Worked out once per instance when the field is initialised; both the template listing
        /// and the copy in AddPdfToCheck read from it.
        /// </summary>
        string _TemplateDir = Path.Combine(PlatformServices.Get<IDS_FileIO>().GetzenteNixDocumentsDirectory(), "TEMPLATES");


        public PdfListView()
        {
            InitializeComponent();
            ViewModelListView.ItemTemplate = new DataTemplate(typeof(PdfItemCell));
        }

        public PdfListViewModel ViewModel => BindingContext as PdfListViewModel;

        public override void OnPushing()
        {
            base.OnPushing();
            // Picks the first PDF by default, but only when nothing is selected yet, so an
            // existing selection survives pushing the page again.
            if (ViewModelListView.SelectedItem == null)
            {
                var listvm = BindingContext as PdfListViewModel;
                if (listvm != null && listvm.Items.Count > 0)
                    ViewModelListView.SelectedItem = listvm.Items[0];
                else
                    ViewModelListView.SelectedItem = null;
            }

        }

        public override List<ToolbarItem> GenerateToolbarItems()
        {
            var items = new List<ToolbarItem>();
            var pdf = ViewModelListView.SelectedItem as PdfViewModel;
            if (pdf != null)
            {
                // The editable button appears only for the main PDF of an endable check; every
                // other selected PDF gets the show button instead.
                if (pdf.IsMain && pdf.Check.IsCheckEndable)
                {
                    ToolbarItem toolBarPdfEdit = new ToolbarItem
                    {
                        IconImageSource = "PDF_2_Edit_White.png"
                    };
                    toolBarPdfEdit.Clicked += async (sender, e) =>
                    {
                        // The flag is set before the first await, so a second click during the
                        // open is dropped; the finally block clears it even if opening throws.
                        if (!_TaskPDFOpening)
                        {
                            _TaskPDFOpening = true;
                            try
                            {
                                var selectedPdf = (PdfViewModel)ViewModelListView.SelectedItem;
                                // Checks the file for corruption and restores it from backup
                                // before opening it with true, while the show handler passes
                                // false; the background report is refreshed afterwards.
                                await selectedPdf.CheckPDFCorruptedAndRestoreWithBackup();
                                await PdfController.OpenPDF(selectedPdf, true);
                                ((CheckViewModel)ViewModel.ParentViewModel).RefreshBackgroundReport();
                            }
                            finally
                            {
                                _TaskPDFOpening = false;
                            }
                        }
                    };
                    items.Add(toolBarPdfEdit);
                }
                else
                {
                    ToolbarItem toolBarPdfShow = new ToolbarItem
                    {
                        IconImageSource = "PDF_2_Show_White.png"
                    };
                    toolBarPdfShow.Clicked += async (sender, e) =>
                    {
                        if (!_TaskPDFOpening)
                        {
                            _TaskPDFOpening = true;
                            try
                            {
                                await PdfController.OpenPDF((PdfViewModel)ViewModelListView.SelectedItem, false);
                            }
                            finally
                            {
                                _TaskPDFOpening = false;
                            }
                        }
                    };
                    items.Add(toolBarPdfShow);
                }
            }

            // Add and delete depend only on the parent check being endable, and delete also needs
            // a selected PDF.
            if (((CheckViewModel)ViewModel.ParentViewModel).IsCheckEndable)
            {
                ToolbarItem toolBarPdfAdd = new ToolbarItem
                {
                    IconImageSource = "Add_Row_White.png"
                };
                toolBarPdfAdd.Clicked += toolBarPdfAdd_Clicked;
                items.Add(toolBarPdfAdd);

                if (pdf != null)
                {
                    ToolbarItem toolBarPdfDelete = new ToolbarItem
                    {
                        IconImageSource = "Delete_White.png"
                    };
                    toolBarPdfDelete.Clicked += toolBarPdfDelete_Clicked;
                    items.Add(toolBarPdfDelete);
                }
            }

            return items.Where(t => (t != null)).ToList();
        }

        async void toolBarPdfAdd_Clicked(object sender, EventArgs e)
        {
            //On récupère les fichiers correspondant au filtre
            var pdfTemplates = PlatformServices.Get<IDS_FileIO>().GetDirectoryFiles(_TemplateDir, "*.pdf");

            //On filtre par rapport aux fichiers déjà importés
            for (int i = 0; i < pdfTemplates.Length; i++)
            {
                // Full paths are replaced by bare file names in place, so the action sheet shows
                // names and the comparison with FileName works.
                var templateName = Path.GetFileName(pdfTemplates[i]);
                pdfTemplates[i] = templateName;

                foreach (PdfViewModel pdf in ViewModel)
                {
                    if (templateName == pdf.FileName)
                    {
                        // Drops every entry with that name and steps i back, because the next
                        // entry has shifted into slot i. For example, with [a.pdf, b.pdf, c.pdf]
                        // where b.pdf is already imported, at i=1 the array becomes [a.pdf,
                        // c.pdf], i goes back to 0 and then up to 1, so c.pdf is still checked.
                        pdfTemplates = pdfTemplates.Where(w => w != pdfTemplates[i]).ToArray();
                        i--;
                    }
                }
            }

            //On Affiche la fenêtre avec la liste des pdf filtrés
            var result = await MainController.Instance.ViewController.CurrentPage.DisplayActionSheet("Liste des modèles", Translate["IS_cancel"], null, pdfTemplates);
            // A null result or the cancel label means the sheet was dismissed without a choice.
            if (result != null && result != Translate["IS_cancel"])
            {
                AddPdfToCheck(result);
                // The toolbar is rebuilt because AddPdfToCheck changes the selection.
                MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
            }
        }

        public void AddPdfToCheck(string fileName)
        {
            //On ajoute un pdf
            PdfViewModel pdfVM = new PdfViewModel
            {
                Model = new Models.file()
                {
                    f_fk_table = "mat_chk",
                    f_type = "pdf"
                }
            };
            // The new record belongs to the parent check, is marked as the main PDF and is dated
            // now.
            pdfVM.CheckGuid = ViewModel.ParentViewModel.GUID;
            pdfVM.FileName = Path.GetFileName(fileName);
            pdfVM.CreationDate = DateTime.Now;
            pdfVM.IsMain = true;

            //On Crée le dir
            PlatformServices.Get<IDS_FileIO>().CreateDirectory(Path.GetDirectoryName(pdfVM.Path));
            PlatformServices.Get<IDS_FileIO>().CopyFile(Path.Combine(_TemplateDir, fileName), pdfVM.Path);
            // Once the record is stored, it is read back by parent GUID and file name to get its
            // GUID for the check; First throws if no row matches.
            pdfVM.InsertOrUpdate();

            //On Récupere les infos de la base
            var fileTable = MainController.Instance.DBConnection.Query<file>("SELECT * FROM file WHERE f_fk_guid = ? AND f_filename= ? ; ", ViewModel.ParentViewModel.GUID, fileName);
            ((CheckViewModel)(ViewModel.ParentViewModel)).Model.mchk_f_guid = fileTable.First().GUID;

            //On sauvegarde le controle
            ((CheckViewModel)(ViewModel.ParentViewModel)).InsertOrUpdate();
            ((CheckViewModel)(ViewModel.ParentViewModel)).RefreshPdfList();

            //On Selectionne
            ViewModelListView.SelectedItem = pdfVM;
        }

        void toolBarPdfDelete_Clicked(object sender, EventArgs e)
        {
            var pdfVM = (PdfViewModel)ViewModelListView.SelectedItem;
            if (pdfVM != null)
            {
                // The database record is removed first, then the file itself goes through
                // PdfController.
                pdfVM.Delete();
                PdfController.DeletePDF(pdfVM);
                ((CheckViewModel)(ViewModel.ParentViewModel)).RefreshPdfList();
                ((CheckViewModel)(ViewModel.ParentViewModel)).RefreshBackgroundReport();
                // Clearing the selection makes the rebuilt toolbar leave out the edit, show and
                // delete buttons.
                ViewModelListView.SelectedItem = null;
                MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
            }
        }

        protected override Task OnTapped(BaseViewModel viewModel)
        {
            // The toolbar is rebuilt on the UI thread after each tap so it matches the newly
            // tapped PDF.
            return ToolsUI.RunOnUiThreadAsync(() =>
            {
                MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
            });
        }

    }
}
