/*
 * Settings page that validates the entered account fields and starts synchronization, resets local
 * data on request, sends an error report and opens the attribute list. The Validate toolbar item
 * calls ValidateSetup, and the Reset button calls its own handler; both stop the scheduled
 * synchronization, go through RunSynchro or a demo-database swap, and restart the synchronization
 * service in a finally block. RunSynchro copies the bound SetupViewModel into App.Setup, so the
 * page's BindingContext and App.Setup are shared state. ShowWarningResetData throws when the user
 * declines, and the callers' catch blocks turn that into a toast.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using zenteNix.ViewModels;
using zenteNix.Controllers;
using Plugin.Connectivity;
using zenteNix.Helpers;
using solbeRel;
using solbeRel.DependencyServices;
using zenteNix.Components;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupView : BaseView, IGenerateToolbarItems
    {
        /// <summary>
        /// Set while a reset runs so a second tap on the Reset button does nothing until the first
        /// one finishes.
        /// </summary>
        private bool _ResetInProgress;

        public SetupView()
        {
            InitializeComponent();
            _BtReset.Clicked += _BtReset_Clicked;
            _BtSendErrorsReport.Clicked += _BtSendErrorsReport_Clicked;
            Tools.SetOnTapped(_StackLayoutAttributes,() => 
                              {
                                 DisplayAttributes();
                              });
        }

        async void _BtSendErrorsReport_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled while the report is built and sent, and the outer finally
            // turns it back on even if something fails.
            _BtSendErrorsReport.IsEnabled = false;
            try
            {
                // Without insights permission nothing is sent, and the user is offered the privacy
                // policy page instead.
                if (Settings.CanExecuteInsights)
                {
                    var iMobContactProgressDialog = new iMobContact.Components.NorsarixProgressDialog();
                    try
                    {
                        iMobContactProgressDialog.SetMessage(Translator.Instance["IS_synchroinprogress"]);
                        await iMobContactProgressDialog.Show();
                        byte[] zipData = await SynchroController.GenerateZipErrorReport();
                        await solbeRel.iMobInsights.iMobInsightsClient.SendErrorReport(zipData);
                        iMobContactProgressDialog.SetProgression(100);
                        ToolsUI.ShowToast("IS_synchrocompleted");
                    }
                    finally
                    {
                        // Hiding in finally closes the dialog even when zipping or sending throws.
                        // The exception then reaches the outer catch.
                        await iMobContactProgressDialog.Hide();
                    }
                }
                else
                {
                    if (await MainController.Instance.ViewController.DisplayAlert("",Translator.Instance["IS_cant_send_data_because_of_privacy_policy"],"IS_yes","IS_no"))
                        await MainController.Instance.MenuPage.SelectMenuPage(eMenuType.PrivacyPolicy);
                }

            }
            catch (Exception ex)
            {
                ex.ShowToast(true);
            }
            finally
            {
                _BtSendErrorsReport.IsEnabled = true;
            }
        }

        public async void DisplayAttributes()
        {
            if (App.Setup != null)
            {
                await MainController.Instance.ViewController.PrepareContentView<SettingListView>(App.Setup.SettingListViewModel).Show();
                // On a TabletPage the detail pane is refreshed so the settings list that was just
                // shown appears there.
                if (MainController.Instance.ViewController.CurrentPage is TabletPage)
                {
                    ((TabletPage)MainController.Instance.ViewController.CurrentPage).RefreshDetail();
                }
            }
        }

        public List<ToolbarItem> GenerateToolbarItems()
        {
            var toolbarItems = new List<ToolbarItem>();
            // The single Validate item calls ValidateSetup when tapped.
            var tiValidate = MainController.Instance.ViewController.GenerateValidateToolBarItem(ToolbarItemOrder.Primary,1,ValidateSetup); 
            toolbarItems.Add(tiValidate);
            return toolbarItems;
        }

        /// <summary>
        /// Validate the setup and run synchronization if all informations are ok. 
        /// </summary>
        /// <returns>nothing : async system</returns>
        public async void ValidateSetup()
        {
           
            // Demo mode needs all four fields (user, login, password, url) to equal DEMO after
            // trimming and ignoring case. For example, " demo " passes. A null field counts as
            // empty. If any field differs, the code falls through to the normal network check
            // below.
            if ((ViewModel.MfrUser ?? "").ToUpper().Trim() == "DEMO")
            {
                if ((ViewModel.Login ?? "").ToUpper().Trim() == "DEMO")
                {
                    if ((ViewModel.Password ?? "").ToUpper().Trim() == "DEMO")
                    {
                        if ((ViewModel.Url ?? "").ToUpper().Trim() == "DEMO")
                        {
                            App.Setup.DemoMode = true;
                            try
                            {
                                await MainController.Instance.SynchroController.StopSchedulerSynchronization(true);
                                //1 Reset database
                                var path = MainController.Instance.DBConnection.DatabasePath;
                                // The lock on the connection's token covers closing the database,
                                // overwriting its file with the embedded demo database and opening
                                // a new connection. Other code that takes the same lock never sees
                                // the file half-replaced.
                                lock (MainController.Instance.DBConnection.LOCK_TOKEN)
                                {
                                    MainController.Instance.DBConnection.Close();
                                    using (Stream dbStream = typeof(Translator).GetTypeInfo().Assembly.GetManifestResourceStream("zenteNix.resources.demo_database.imob_check.db3"))
                                    {
                                        PlatformServices.Get<IDS_FileIO>().SaveFile(path, dbStream);
                                    }
                                    MainController.Instance.DBConnection = PlatformServices.Get<IDS_Tools>().GetNewConnection();
                                }
                                // App.Setup is cleared before InitializeData, and the next line
                                // uses it again. This relies on InitializeData assigning a new
                                // Setup from the demo database.
                                App.Setup = null;
                                MainController.Instance.InitializeData();    
                                App.Setup.DemoMode = true;
                                App.Setup.InsertOrUpdate();
                                BindingContext = App.Setup;
                                await MainController.Instance.MenuPage.SelectMenuPage(eMenuType.Checks);
                                return;
                            }
                            catch (Exception ex)
                            {
                                ex.ShowToast();
                                return;
                            }
                            finally
                            {
                                // Runs on every exit from the demo branch, including the early
                                // returns and the error toast, so the synchronization service is
                                // restarted once the database swap is over.
                                PlatformServices.Get<IDS_Tools>().StartSynchroService();
                            }
                        }

                    }
                }

            }

            //test des informations saisies
            if (!CrossConnectivity.Current.IsConnected)
            {
                ToolsUI.ShowToast("IS_NoNetwork");
            }
            else
            {
                // Normal path: DemoMode is switched off before synchronizing. Exceptions,
                // including a declined reset warning, become a toast, and finally restarts the
                // service.
                App.Setup.DemoMode = false;
                try
                {
                    await MainController.Instance.SynchroController.StopSchedulerSynchronization(true);
                    await RunSynchro(false);
                    return;
                }
                catch (Exception ex)
                {
                    ex.ShowToast();
                    return;
                }
                finally
                {
                    PlatformServices.Get<IDS_Tools>().StartSynchroService();
                }
            }
        }

        /// <summary>
        /// Contact the site and send login/password informations
        /// </summary>
        private async Task RunSynchro(bool reset)
        {
            //on met à jour le setup de l'application
            App.Setup = ViewModel;
            // The entered values are stored before synchronizing. PropertiesChanged is read right
            // after to decide how far to synchronize.
            App.Setup.InsertOrUpdate();

            // Only a change to Login, Url or MfrUser counts as an account change. A password
            // change alone does not force a full synchronization.
            bool dataChanged = App.Setup.PropertiesChanged.Contains("Login") || App.Setup.PropertiesChanged.Contains("Url") || App.Setup.PropertiesChanged.Contains("MfrUser");
            //si les utilisateurs sont sur le device on affiche un warning avant de supprimer la base
            if (dataChanged && !App.Setup.FromInstallation && !reset)
            {
                // Asked only for an account change on an existing install. Declining throws and
                // stops RunSynchro before any synchronization.
                await ShowWarningResetData();
            }

            bool connectionOk = false;
            // A reset, an account change or a first install calls
            // DisplayAndRunSynchronizationWithRetry with true. A plain revalidation passes false.
            if (reset ||dataChanged || App.Setup.FromInstallation)
            {
                connectionOk = await MainController.Instance.SynchroController.DisplayAndRunSynchronizationWithRetry(true);

            }
            else
            {
                connectionOk = await MainController.Instance.SynchroController.DisplayAndRunSynchronizationWithRetry(false);
            }

            if (connectionOk)
            {
                // The move to the Checks page is queued on the UI thread and not awaited, so
                // RunSynchro returns without waiting for the navigation.
                ToolsUI.RunOnUiThread(() =>
                    {
                        MainController.Instance.MenuPage.SelectMenuPage(eMenuType.Checks);
                    });
            }
        }

        async void _BtReset_Clicked(object sender, EventArgs e)
        {
            if (!_ResetInProgress)
            {
                _ResetInProgress = true;
                try
                {
                    await MainController.Instance.SynchroController.StopSchedulerSynchronization(true);
                    // The warning comes before the alarms are cancelled. If the user answers No,
                    // the exception skips the cancel and the synchronization, and existing
                    // notifications stay in place.
                    await ShowWarningResetData();
                    //On supprime toutes les alarmes
                    LocalNotificationService.CancelAll();
                    await RunSynchro(true);
                    // The scheduler stopped at the start is turned back on only when automatic
                    // synchronization is enabled.
                    if (SynchroController.IsSynchroAutoEnable())
                    {
                        MainController.Instance.SynchroController.StartSchedulerSynchronizationIfNeeded();
                    }
                }
                catch (Exception ex)
                {
                    ex.ShowToast();
                }
                finally
                {
                    // Rebinding to App.Setup shows the values RunSynchro saved, or the current
                    // Setup after a failure. Clearing the flag last allows a new reset.
                    BindingContext = App.Setup;
                    PlatformServices.Get<IDS_Tools>().StartSynchroService();
                    _ResetInProgress = false;
                }
            }
        }

        private async Task ShowWarningResetData()
        {
            var res = true;
            // On a first install no prompt is shown and res stays true, so the method returns
            // without throwing.
            if(!App.Setup.FromInstallation)
            {
                var message = Translator.Instance["IS_technician_reset"]+"\n"+Translator.Instance["IS_confirm"];
            
                res = await MainController.Instance.ViewController.DisplayAlert(Translator.Instance["IS_warning"],message, Translator.Instance["IS_yes"],Translator.Instance["IS_no"]);
            }

            if (!res)
                throw new NorsarixException("IS_synchrocancelled");
        }

        /// <summary>
        /// The BindingContext must be a SetupViewModel, otherwise this cast throws when
        /// ValidateSetup or RunSynchro reads it.
        /// </summary>
        private SetupViewModel ViewModel { get { return (SetupViewModel)BindingContext; } }
    }
}
