using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using zenteNix.Controllers;
using zenteNix.Models;
using zenteNix.ViewModels;
using zenteNix.Views;

namespace zenteNix.Droid
{
	/// <summary>
	/// The Forms screen SplashScreen starts; it then opens what the launch asked for (a check, the settings).
	/// </summary>
	[Activity(Label = "zenteNix", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		/// <summary>
		/// Channel of every notification of the app (synchronisation service, checks).
		/// </summary>
		public const string CHANNEL_ID = "zenteNix";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The channel must exist before the synchronisation service or a check notifies.
			var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
			notificationManager.CreateNotificationChannel(new NotificationChannel(CHANNEL_ID, "zenteNix", NotificationImportance.Default));

			Initializer.InitializeForContext(this);
			CrossCurrentActivity.Current.Init(this, bundle);
			Xamarin.Forms.Forms.Init(this, bundle);
			LoadApplication(new App());

			App.Current.MainPageCreated.ContinueWith(t => Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await OpenRequestedPage()));
		}

		/// <summary>
		/// Acts on the flags SplashScreen set; nothing opens before the setup is done.
		/// </summary>
		private async Task OpenRequestedPage()
		{
			try
			{
				if (App.Setup == null || App.Setup.FromInstallation)
					return;

				// The setup is loaded: the automatic synchronisation starts if it is on.
				solbeRel.Droid.DependencyServices.DS_Tools.StartSynchroService(this);

				if (MainController.CheckGUID != null)
				{
					var check = MainController.Instance.DBConnection.Find<mat_chk>(MainController.CheckGUID.Value);
					// Loaded as the check list loads it: a stored check (not a new one), shared view model.
					if (check != null && check.EndInit())
					{
						await CheckListView.ShowCheck(MainController.Instance.GetViewModelFromModel<CheckViewModel>(check));
					}
				}
				else if (MainController.ShouldOpenSettings)
				{
					await MainController.Instance.ViewController.PrepareContentView<SettingListView>(App.Setup.SettingListViewModel).Show();
				}
			}
			catch (Exception ex)
			{
				ex.ShowToast(true);
			}
			finally
			{
				MainController.CheckGUID = null;
				MainController.ShouldOpenSettings = false;
			}
		}
	}
}
