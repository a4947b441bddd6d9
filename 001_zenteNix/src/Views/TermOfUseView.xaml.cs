/*
 * Terms-of-use page that offers cancel and validate toolbar buttons only when reached during
 * installation. Validating asks the user to accept: yes opens the setup menu page, and no falls
 * through to the same path as cancelling. Cancelling during installation closes the database
 * connection, deletes its file and exits the application; otherwise it just returns to the
 * previous page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using zenteNix.Controllers;
using zenteNix.ViewModels;
using solbeRel.DependencyServices;

namespace zenteNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TermOfUseView : BaseView, IGenerateToolbarItems
	{
		public TermOfUseView ()
		{
			InitializeComponent ();
		}

		public List<ToolbarItem> GenerateToolbarItems ()
		{
			List<ToolbarItem> toolBarItemsList = new List<ToolbarItem>();

			// Outside installation the list stays empty, so no toolbar buttons are shown.
			if (App.Setup.FromInstallation)
			{
				ToolbarItem cancelToolBarItem = MainController.Instance.ViewController.GenerateCancelToolBarItem(ToolbarItemOrder.Primary, 0, new Command(Cancel));
				toolBarItemsList.Add(cancelToolBarItem);

				ToolbarItem validateToolBarItem = MainController.Instance.ViewController.GenerateValidateToolBarItem(ToolbarItemOrder.Primary, 1, ValidateTermOfUse);
				toolBarItemsList.Add(validateToolBarItem);
			}

			return toolBarItemsList;
		}

		async void ValidateTermOfUse ()
		{
			TermOfUseViewModel vm = BindingContext as TermOfUseViewModel;

			// The alert returns true only for the yes button, so declining runs the same path as
			// cancel.
			if (!await ParentPage.DisplayAlert(vm.Translate["IS_termsconditions"], vm.Translate["IS_acceptterms"], vm.Translate["IS_yes"], vm.Translate["IS_no"]))
				Cancel();
			else
			{
				await MainController.Instance.MenuPage.SelectMenuPage(eMenuType.Setup);
			}
		}

		async void Cancel()
		{
			if (App.Setup.FromInstallation)
			{
				// Closing and deleting happen under the connection's lock token, so code that
				// takes the same lock cannot use the database in between.
				lock (MainController.Instance.DBConnection.LOCK_TOKEN)
				{
					PlatformServices.Get<IDS_Tools>().DebugDeviceLogging("TermsOfUse_Cancel Before Close DBConnection");

					MainController.Instance.DBConnection.Close();
					string db_filename = System.IO.Path.Combine(PlatformServices.Get<IDS_FileIO>().GetDataDirectory(), MainController.DBName);
					PlatformServices.Get<IDS_FileIO>().DeleteFile(db_filename);
				}

				MainController.Instance.ExitApplication();
			}
			else
				await MainController.Instance.ReturnToPreviousPage();
		}
	}
}
