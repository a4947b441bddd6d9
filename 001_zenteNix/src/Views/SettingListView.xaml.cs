/*
 * Settings page that saves every setting item through its view model, checks the synchronisation
 * frequency before saving, starts or stops the background sync service afterwards, and can add a
 * Support menu entry from a tap on the title. OnSaving runs the custom check and then the base
 * validation; OnSave writes the items; OnSaved turns editing back on and applies the sync option.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using zenteNix.Components;
using zenteNix.Controllers;
using zenteNix.Helpers;
using zenteNix.ViewModels;
using solbeRel;
using solbeRel.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace zenteNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingListView : BaseValidationView, IGenerateToolbarItems
    {
        public SettingListView()
        {
            InitializeComponent();
            IncludePropertiesChanged.AddParams(nameof(SettingViewModel.Value));
            
            // Tapping the title adds the Support menu entry and shows a toast; EnableModifySetup
            // skips the add if the entry is already there.
            _StackLayoutTitle.SetOnTapped(() =>
            {
                EnableModifySetup();

                ToolsUI.ShowToast("Le menu support a été ajouté");
            }, 5);
        }

        public SettingListViewModel ViewModel => BindingContext as SettingListViewModel;

        public override Task OnSave()
        {
            if (ViewModel != null)
                foreach (var item in ViewModel.Items)
                    item.InsertOrUpdate();
            
            return Task.CompletedTask;
        }

        public override async Task<eValidationResult> OnSaving(bool withValidation = false)
        {
            // validation custom setting
            foreach (var item in ViewModel.Items)
            {
                // validation de la fréquence de synchro
                if (item.Key == "SynchroFrequency")
                {
                    // A null value defaults to 1, so an unset frequency passes the check.
                    var synchro = (item.Value ?? 1).ToString() ?? "";
                    // Because && binds tighter than ||, 9999 is accepted though it is above 60; 0,
                    // 61 or non-numeric text throws, which stops the save before the base
                    // validation runs.
                    if (!int.TryParse(synchro, out var synchroInt) || synchroInt < 1 || synchroInt > 60 && synchroInt != 9999)
                        throw new ValidationException(Translator.Instance["IS_error"], string.Format(Translate["IS_valuebetween"], 1, 60), "OK", null);
                }
            }

            return await base.OnSaving(withValidation);
        }

        public static void EnableModifySetup()
        {
            // The Any check keeps a single Support entry however often the title is tapped.
            if (!MainController.Instance.MenuPage.Menu.MenuProfile.Any(m => m.MenuType == eMenuType.Support))
                MainController.Instance.MenuPage.Menu.MenuProfile.Add(new MenuPageViewModel
                {
                    ItemIcon = ImageSource.FromFile("Maintenance.png"),
                    ItemName = "Support",
                    MenuType = eMenuType.Support,
                    ItemBackgroundColor = Color.FromHex("#FFFFFF"),
                    IsEnabled = true
                });
        }

        public override async Task OnSaved()
        {
            if (ViewModel != null)
                ViewModel.IsEditable = true;

            // démarrage ou arrêt de la syncho auto si on change l'option
            if (SynchroController.IsSynchroAutoEnable())
                PlatformServices.Get<IDS_Tools>().StartSynchroService();
            else
                PlatformServices.Get<IDS_Tools>().StopSynchroService();

            await base.OnSaved();
        }

        public override void OnPopped()
        {
            // The view model is kept in a local so editing can still be turned back on after the
            // binding context is cleared.
            var viewModel = ViewModel;

            BindingContext = null;

            if (viewModel != null)
                viewModel.IsEditable = true;
        }
    }
}
