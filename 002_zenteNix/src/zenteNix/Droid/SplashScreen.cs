/*
 * Launcher activity that shows the splash theme and sets the Forms toolbar and tab layouts. It
 * turns launch-intent extras into static MainController flags and then starts MainActivity.
 * Because it finishes itself and is marked NoHistory, it does not stay in the back stack.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using zenteNix.Controllers;

namespace zenteNix.Droid
{
	[Activity(Label = "zenteNix", NoHistory = true, MainLauncher = true, Theme = "@style/Theme.Splash", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation, Name = "zentenix.droid.SplashScreen")]
	public class SplashScreen : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;

			// These flags are reset before the extras are read, so values from an earlier launch
			// do not carry over.
			zenteNix.Controllers.MainController.CheckGUID = null;
			zenteNix.Controllers.MainController.ShouldOpenSettings = false;

			var checkGuid = Intent?.GetStringExtra("CheckGUID");
			if (checkGuid != null)
			{
				// A CheckGUID value that is not a valid GUID makes Guid.Parse throw.
				zenteNix.Controllers.MainController.CheckGUID = Guid.Parse(checkGuid);
				Intent?.RemoveExtra("CheckGUID");
			}

			var settings = Intent?.GetStringExtra("Settings");
			if (settings != null)
			{
				// The Settings extra is set by the synchronization service's notification intent.
				zenteNix.Controllers.MainController.ShouldOpenSettings = true;
				Intent?.RemoveExtra("Settings");
			}

			string notifyNewVersion = Intent?.GetStringExtra("NotifyUpdates");
			if (notifyNewVersion != null)
			{
				MainController.ShouldOpenAppUpdate = true;
				Intent?.RemoveExtra("NotifyUpdates");
			}

			var intent = new Intent(this, typeof(MainActivity));
			StartActivity(intent);
			Finish();
		}
	}
}
