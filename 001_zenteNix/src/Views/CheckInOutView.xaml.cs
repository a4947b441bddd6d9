/*
 * Drives one check's lifecycle on a Xamarin.Forms page bound to a CheckViewModel. The start
 * toolbar item stamps the start time, saves and unlocks editing. The end item saves, insists on
 * either a customer-absent flag or a signature, and asks the user to confirm PDF and photo state.
 * It then marks the check done, copies its data into the main PDF, locks that PDF and starts
 * synchronisation. State is shared through the BindingContext view model and the MainController
 * singleton, which holds this view while it lives and has its CurrentCheck cleared when the page
 * is popped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.ViewModels;
using zenteNix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using zenteNix.Enums;
using solbeRel;
using Switch = solbeRel.Switch;
using solbeRel.DependencyServices;
using zenteNix.Helpers;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInOutView : BaseValidationView, IGenerateToolbarItems
    {
        public List<ToolbarItem> listToolbarItems;
        public ToolbarItem toolBarItemStart;
        public ToolbarItem toolBarItemStop;

        /// <summary>
        /// Guards against reentrant signature taps while dialogs are awaited; it is reset in a
        /// finally block, so an exception cannot leave taps blocked.
        /// </summary>
        private bool _BtSignatureTapping = false;

        public CheckInOutView()
        {
            PopOnSave = false;
            InitializeComponent ();
            // Taps on the signature area pass true so the PDF is checked first; EndCheck passes
            // false because it has already run that check.
            _StackSignature.SetOnTappedAsync(() => _ButSignature_Tapped(true));
            IncludePropertiesChanged.AddParams("Checker", "Checker", "CheckDate", "MeterRead", "Comments", "Status", "StartDateTime", "EndDateTime", "EquipementComments"
                ,"Conclusion" , "Signature", "SignatureThumbnail", "CustomerComments", "CustomerAbsent", "SignatoryName", "TankLevel", "NecessaryFuelQuantity");

            // Registers this instance on the singleton so other code can reach the active check
            // view.
            MainController.Instance.CurrentViewCheck = this;
            
        }

        private async Task _ButSignature_Tapped(bool controlValidationPdf)
        {
            // The flag is tested and set before the first await, so a second tap on the UI thread
            // during the awaited save or dialogs is ignored.
            if (!_BtSignatureTapping)
            {
                _BtSignatureTapping = true;
                try
                {
                    if (ViewModel != null && ViewModel.AllowSignature)
                    {
                        // Only OK or None lets the flow continue; any other validation result ends
                        // the tap silently.
                        var res = await Save(true);
                        if(res == eValidationResult.OK || res == eValidationResult.None)
                        {
                            bool pdfValidOrNotPresent = true;

                            if(controlValidationPdf)
                            {
                                pdfValidOrNotPresent = await ControlValidationPdf();
                            }

                            if (pdfValidOrNotPresent)
                            {
                                var photoValidOrNotPresent = await ControlValidationPhoto();

                                if (photoValidOrNotPresent)
                                {
                                    // The page is disabled before the signature view is shown;
                                    // nothing in this method re-enables it.
                                    IsEnabled = false;
                                    await MainController.Instance.ViewController.PrepareContentView<SignatureView>(ViewModel).Show();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    _BtSignatureTapping = false;
                }
            }
        }


        #region cycle de vie
        protected override void OnBindingContextChanged()
        {
            //la référence à la viewmodle est faite la valeur affecté dans bindingContext peut être null.
            base.OnBindingContextChanged();
            // The null-conditional leaves Title null while no view model is bound.
            Title = ViewModel?.CheckTitle;
        }

        public override void OnPushing()
        {
            base.OnPushing();
        }

        public override void OnPopped()
        {
            base.OnPopped();
            // Refreshes the check list if one is registered, then clears the current check
            // reference.
            MainController.Instance.CurrentListChecks?.RefreshChecks();
            MainController.Instance.CurrentCheck = null;
        }

        public override async Task OnAppearing()
        {
            // When the PDF was edited elsewhere, its data is copied back into the check before
            // base appearance logic runs. The flag is cleared before InsertOrUpdate, so the stored
            // record no longer reports a pending change.
            if (ViewModel != null && ViewModel.IsPDFModified && ViewModel.MainPDF != null)
            {
                await PdfController.DoBijectionFromPDFtoCheck(ViewModel.MainPDF);

                ViewModel.IsPDFModified = false;

                ViewModel.InsertOrUpdate();
            }

            await base.OnAppearing();
        }

        #endregion

        #region events

        async void _BtStartCheck_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The start time is set before saving so it is persisted; the save result is not
                // inspected.
                ViewModel.StartDateTime = DateTime.Now;
                await Save(false);

                // Cancels the local notification keyed by this check's ID.
                LocalNotificationService.Cancel(ViewModel.ID);

                IsEnabled = true;
                ViewModel.IsEditable = true;
                // SignatureColor is raised by name after IsEditable changes so that bindings to it
                // re-read.
                ViewModel.RaisePropertyChanged("SignatureColor");
                
                // The toolbar is rebuilt so the start and stop items follow the new
                // IsCheckStartable and IsCheckEndable values.
                MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
                await _InputChecker.SetFocusToEntryOrOpenComboBox();
            }
            catch (Exception ex)
            {
                // async void handler: exceptions are shown as a toast instead of escaping to the
                // caller.
                ex.ShowToast(true);
            }
        }

        public override Task OnSaved()
        {
            // Every save also backs up the database before the base handling runs.
            MainController.Instance.BackupDatabase();
            return base.OnSaved();
        }

        async void _BtEndCheck_Clicked(object sender, EventArgs e)
        {
            try
            {
                await EndCheck();
            }
            catch (Exception ex)
            {
                ex.ShowToast(true);
            }
        }

        private async Task<bool> ControlValidationPdf()
        {
            var isValid = true;
            if (ViewModel.MainPDF != null)
            {
                // Opens the PDF for review and returns false when the corruption check returns
                // true, or when the PDF list has entries and the report is not a background one.
                // For example, MainPDF present, TotalCount 2 and IsBackgroundReport false gives
                // false, and callers stop. Without a MainPDF the result is true.
                if (await ViewModel.MainPDF.CheckPDFCorruptedAndRestoreWithBackup() || (ViewModel.PdfList.TotalCount > 0 && !ViewModel.IsBackgroundReport))
                {
                   await PdfController.OpenPDF(ViewModel.MainPDF, true);
                   return false;
                }
            }

            return isValid;
        }
        
        private async Task<bool> ControlValidationPhoto()
        {
            // The question is shown for every check type; only the warning appended below depends
            // on the type.
            var msg = Translator.Instance["IS_validationquestioncheck"];
            // The photo list is rewound and its first page read so the count reflects stored
            // photos; a count of 0 adds a no-photos warning for every check type except StockCheck.
            ViewModel.PicturesList.ResetOffset();
            ViewModel.PicturesList.ReadNextData();
            if(ViewModel.CheckType != (int)eCheckType.StockCheck)
            {
                if(ViewModel.PicturesList.Items.Count < 1)
                {
                    // The translated warning may contain U+0092, which is replaced with an ASCII
                    // apostrophe before display.
                    msg += $"\n\n{Translator.Instance["IS_warningnophotos"].Replace("\u0092","'")}";
                }
            }
            
           // Returns true only when the user answers yes.
           return  await MainController.Instance.ViewController.DisplayAlert(Translator.Instance["IS_warning"], msg, Translator.Instance["IS_yes"], Translator.Instance["IS_no"]);
        }
        public async Task EndCheck()
        {
            var res = await Save(true);
            if (res == eValidationResult.OK || res == eValidationResult.None)
            {
                // With the customer absent no signature is required, but both the PDF check and
                // the photo confirmation must pass.
                if(ViewModel.CustomerAbsent)
                {
                    var pdfValidOrNotPresent = await ControlValidationPdf();

                    if (!pdfValidOrNotPresent)
                    {
                        return;
                    }

                    var photoValidOrNotPresent = await ControlValidationPhoto();

                    if (!photoValidOrNotPresent)
                    {
                        return;
                    }

                }
                else if (ViewModel.Signature == null && !ViewModel.CustomerAbsent)
                {
                    // With no signature and the customer present, the user is warned and sent to
                    // the signature flow without a second PDF check. The method then returns, so
                    // the check is not finished until End is pressed again after signing.
                    var pdfValidOrNotPresent = await ControlValidationPdf();

                    if (!pdfValidOrNotPresent)
                    {
                        return;
                    }

                    await MainController.Instance.ViewController.DisplayAlert(Translator.Instance["IS_warning"], Translator.Instance["IS_signature"] + " " + Translator.Instance["IS_mustbenotnull"], "OK");
                    await _ButSignature_Tapped(false);
                    return;
                }

                // This point is reached after the absent-customer confirmations, or directly when
                // a signature already exists; in that case neither the PDF nor the photo check
                // runs here.
                IsEnabled = false;
                ViewModel.IsEditable = false;


                ViewModel.EndDateTime = DateTime.Now;
                // The end time and Done status are set before the save so both are persisted.
                ViewModel.Status = (int)eCheckStatus.Done;
                await Save(false);


                //Faire le mappign des données entre les PDFs et l'ordre de visite
                if (ViewModel.MainPDF != null)
                {
                    // Check data is written into the PDF before it is made read-only; reversing
                    // the order would leave it locked without the final values.
                    await PdfController.DoBijectionFromCheckToPDF(ViewModel.MainPDF);
                    await PdfController.DoReadonly(ViewModel.MainPDF);
                }

                //Generer la barre de menu
                MainController.Instance.DeviceController.GenerateToolbarItems(MainController.Instance.ViewController.CurrentPage);
                // The detail view is popped after the toolbar rebuild, then the sync service is
                // started and a sync is forced.
                await MainController.Instance.DeviceController.PopDetailView();

                //lancer le service de synchro
                PlatformServices.Get<IDS_Tools>().StartSynchroService();

                //Lancer la synchro
                MainController.Instance.SynchroController.ForceSynchro();

            }
        }
        #endregion

        #region outils


        public override List<ToolbarItem> GenerateToolbarItems()
        {
            // A new list is built on every call, and the start and stop fields are reassigned each
            // time. They point to the latest items even when those items are not added.
            listToolbarItems = new List<ToolbarItem>();

            listToolbarItems.AddRange(base.GenerateToolbarItems());

            listToolbarItems.Add(MainController.Instance.ViewController.GenerateBackToolbarItem(ToolbarItemOrder.Primary));


            //ADD START MISSION ITEM
            toolBarItemStart = new ToolbarItem();
            toolBarItemStart.IconImageSource = "Play_Green.png";
            toolBarItemStart.Clicked += _BtStartCheck_Clicked;
            // The start item is always created with its handler, but it is added only while the
            // check is startable; the stop item follows the same pattern below.
            if (ViewModel.IsCheckStartable)
                listToolbarItems.Add(toolBarItemStart);

            //ADD END MISSION ITEM
            toolBarItemStop = new ToolbarItem();
            toolBarItemStop.IconImageSource = "Finish_Flag_Green.png";
            toolBarItemStop.Clicked += _BtEndCheck_Clicked;
            if (ViewModel.IsCheckEndable)
                listToolbarItems.Add(toolBarItemStop);

            //ADD OUTPUT ITEM LIST
            ToolbarItem toolBarItem = new ToolbarItem();
            toolBarItem.IconImageSource = "Page_Overview_White.png";
            toolBarItem.Clicked += toolBarItemItemsList_Clicked;
            listToolbarItems.Add(toolBarItem);

            //ADD EQUIPEMENTS INFO
            if (!ViewModel.IsSublease)
            {
                // Subleases get no equipment item.
                ToolbarItem toolBarItemEquipementInfos = new ToolbarItem();
                // The icon binds to ImgEqu on the view controller, because BindingContext is set
                // to that controller rather than to the view model.
                toolBarItemEquipementInfos.SetBinding(MenuItem.IconImageSourceProperty, "ImgEqu"); //binding pour le changement de couleur
                toolBarItemEquipementInfos.BindingContext = MainController.Instance.ViewController;
                toolBarItemEquipementInfos.Clicked += toolBarItemEquipementInfos_Clicked;
                listToolbarItems.Add(toolBarItemEquipementInfos);
            }

            //ADD DOCUMENTS
            ToolbarItem toolBarItemDocuments = new ToolbarItem();
            toolBarItemDocuments.IconImageSource = "Attach_White.png";
            toolBarItemDocuments.Clicked += toolBarItemDocuments_Clicked;
            listToolbarItems.Add(toolBarItemDocuments);

            return listToolbarItems;
        }

        async void toolBarItemItemsList_Clicked(object sender, EventArgs e)
        {
            // The output items data is prepared on the view model before the list page is shown
            // with that same view model.
            ViewModel.GetOutItemsListViewModel();
            await MainController.Instance.ViewController.PrepareContentView<OutObjectsListView>(ViewModel).Show();
        }

        async void toolBarItemEquipementInfos_Clicked(object sender, EventArgs e)
        {
            await MainController.Instance.ViewController.PrepareContentView<EquipmentTabbedView>(ViewModel).Show();
        }

        async void toolBarItemDocuments_Clicked(object sender, EventArgs e)
        {
            // This check type opens the PDF list directly. Other types open the document tabs when
            // any PDF exists, and otherwise the picture list. Each list first receives the check's
            // title.
            if (ViewModel.CheckType == (int)eCheckType.Control_Safety_Environment_Teams)
            {
                ViewModel.PdfList.Title = ViewModel.Title;
                await MainController.Instance.ViewController.PrepareContentView<PdfListView>(ViewModel.PdfList).Show();
            }
            else if (ViewModel.PdfList.TotalCount > 0)
            {
                await MainController.Instance.ViewController.PrepareContentView<DocumentTabbedView>(ViewModel).Show();
            }
            else
            {
                ViewModel.PicturesList.Title = ViewModel.Title;
                await MainController.Instance.ViewController.PrepareContentView<PictureListView>(ViewModel.PicturesList).Show();
            }
        }


        #endregion

        #region accesseurs
        /// <summary>
        /// Returns null when BindingContext is null and throws if it is of another type.
        /// </summary>
        public CheckViewModel ViewModel { get { return (CheckViewModel)BindingContext; } }
        
        #endregion

    }
}
