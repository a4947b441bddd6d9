/*
 * Android background service that runs scheduled synchronization. On creation, and on every start
 * command, it initializes the platform layer for this context. From Android O on it runs in the
 * foreground with a notification that reopens the app on its settings screen. Each start creates
 * the main controller and starts the synchronization scheduler if needed, and destroying the
 * service stops it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using zenteNix.Controllers;
using solbeRel;
using solbeRel.DependencyServices;
using solbeRel.Droid;

namespace zenteNix.Droid.Services
{

	[Service(Name = "com.imob.check.service", Label = "zenteNix Service")]
	public class SynchroService : Service
	{
		/// <summary>
		/// Id of the foreground notification passed to StartForeground.
		/// </summary>
		public static int SERVICE_RUNNING_NOTIF_ID = 2222;

		public override void OnCreate()
		{
			base.OnCreate();
			Initializer.InitializeForContext(this);
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
			{
				// From Android O on, the service runs in the foreground with a visible
				// notification.
				StartForeground(SERVICE_RUNNING_NOTIF_ID, GetServiceNotification());
			}
		}
		private Notification GetServiceNotification()
		{
			var notificationBuilder = new Notification.Builder(this, MainActivity.CHANNEL_ID);
			var color = Android.Graphics.Color.ParseColor("#EC0941");
			notificationBuilder.SetColor(color);
			notificationBuilder.SetSmallIcon(solbeRelDroid.NotificationIconWhite);
			notificationBuilder.SetContentTitle(Translator.Instance["IS_SynchroAutoServiceRunning"]);
			notificationBuilder.SetContentText(Translator.Instance["IS_SynchroAutoServiceRunning2"]);
			var packageName = Android.App.Application.Context.PackageName;
			var intent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(packageName);
			// SplashScreen reads this extra and sets ShouldOpenSettings, so tapping the
			// notification opens the settings.
			intent.PutExtra("Settings", "1");
			intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

			var taskBuilder = AndroidX.Core.App.TaskStackBuilder.Create(Android.App.Application.Context);
			taskBuilder.AddNextIntent(intent);

			var immutableFlag = PendingIntentFlags.UpdateCurrent;
			// From Android 12 (S) on, a PendingIntent must state its mutability, so the Immutable
			// flag is added there.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S)
				immutableFlag |= PendingIntentFlags.Immutable;

			var pendingIntent = taskBuilder.GetPendingIntent(0, (int)immutableFlag);
			notificationBuilder.SetContentIntent(pendingIntent);
			return notificationBuilder.Build();
		}
		public override IBinder OnBind(Intent intent)
		{
			// Binding is not supported; the service is only started.
			return null;
		}
		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			// Exceptions are only logged, so a failed start still returns Sticky.
			try
			{
				Android.Util.Log.Debug("zenteNix", "Start service");
				Initializer.InitializeForContext(this);
				MainController.CreateInstance();
				MainController.Instance.SynchroController.StartSchedulerSynchronizationIfNeeded();
			}
			catch (Exception ex)
			{
				Android.Util.Log.Debug("zenteNix", ex.GetFullMessageExceptionWithStacktrace());
			}
			// Sticky asks the system to recreate the service after it is killed.
			return StartCommandResult.Sticky;
		}
		public override void OnTaskRemoved(Intent rootIntent)
		{
			base.OnTaskRemoved(rootIntent);
			// Below Android O, removing the app's task stops a running synchronization service.
			if (PlatformServices.Get<IDS_Tools>().IsSynchroServiceRunning() && Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
			{
				PlatformServices.Get<IDS_Tools>().StopSynchroService();
			}
		}
		public override void OnDestroy()
		{
			// The null-conditional calls let shutdown continue when the controller or its
			// synchronization controller was never created.
			zenteNix.Controllers.MainController.Instance?.SynchroController?.StopSchedulerSynchronization(false);
			base.OnDestroy();
		}
	}
}
