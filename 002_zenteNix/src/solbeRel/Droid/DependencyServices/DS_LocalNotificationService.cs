using System.Collections.Generic;
using Android.App;
using Android.Content;
using solbeRel.DependencyServices;
using zenteNix.Droid;

namespace solbeRel.Droid.DependencyServices
{
	/// <summary>
	/// Notifications on MainActivity's channel; tapping one starts the app (SplashScreen) with the data as extras.
	/// </summary>
	public class DS_LocalNotificationService : IDS_LocalNotificationService
	{
		private NotificationManager Manager
		{
			get { return (NotificationManager)Application.Context.GetSystemService(Context.NotificationService); }
		}

		public void Show(string title, string body, int id, Dictionary<string, string> data)
		{
			var intent = Application.Context.PackageManager.GetLaunchIntentForPackage(Application.Context.PackageName);
			foreach (var extra in data)
				intent.PutExtra(extra.Key, extra.Value);
			intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

			// The id as request code keeps one pending intent, with its own extras, per notification.
			var pendingIntent = PendingIntent.GetActivity(Application.Context, id, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

			var notification = new Notification.Builder(Application.Context, MainActivity.CHANNEL_ID)
				.SetSmallIcon(solbeRelDroid.NotificationIconRed)
				.SetContentTitle(title)
				.SetContentText(body)
				.SetContentIntent(pendingIntent)
				.SetAutoCancel(true)
				.Build();

			Manager.Notify(id, notification);
		}

		public void Cancel(int id)
		{
			Manager.Cancel(id);
		}

		public void CancelAll()
		{
			Manager.CancelAll();
		}
	}
}
