// Stands in for Android's Android.App (Mono.Android): activities, services, notifications and pickers, doing on the
// desktop what the device does (through StandIn.DeviceHost).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.OS;
using StandIn;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool NoHistory { get; set; }
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Name { get; set; }
		public string Label { get; set; }
	}

	public class Application : Context
	{
		static Application _Context;

		/// <summary>
		/// The process-wide application context.
		/// </summary>
		public static Context Context => _Context ?? (_Context = new Application());
	}

	public class Activity : Context
	{
		public Intent Intent { get; set; }
		public bool IsFinishing { get; private set; }

		protected internal virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected internal virtual void OnDestroy()
		{
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public void Finish()
		{
			IsFinishing = true;
			DeviceHost.ActivityFinished(this);
		}

		/// <summary>
		/// Android would run the activity's options-menu callbacks again, but here nothing is
		/// called.
		/// </summary>
		public void InvalidateOptionsMenu()
		{
			// The toolbar items are read from the Forms page each time the screen is shown.
		}
	}

	public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }

	[Flags]
	public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

	public abstract class Service : Context
	{
		internal int StartId;

		public virtual void OnCreate()
		{
		}

		public abstract IBinder OnBind(Intent intent);

		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public virtual void OnTaskRemoved(Intent rootIntent)
		{
		}

		public virtual void OnDestroy()
		{
		}

		public void StartForeground(int id, Notification notification)
		{
			DeviceHost.Notify(id, notification, this);
		}
	}

	public class Notification : Java.Lang.Object
	{
		internal string ChannelId, Title, Text;
		internal int SmallIcon, Color;
		internal bool AutoCancel;
		internal PendingIntent ContentIntent;

		public class Builder : Java.Lang.Object
		{
			readonly Notification _Notification = new Notification();

			public Builder(Context context, string channelId)
			{
				_Notification.ChannelId = channelId;
			}

			public Builder SetColor(int argb) { _Notification.Color = argb; return this; }
			public Builder SetSmallIcon(int icon) { _Notification.SmallIcon = icon; return this; }
			public Builder SetContentTitle(string title) { _Notification.Title = title; return this; }
			public Builder SetContentText(string text) { _Notification.Text = text; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _Notification.ContentIntent = intent; return this; }
			public Builder SetAutoCancel(bool autoCancel) { _Notification.AutoCancel = autoCancel; return this; }
			public Notification Build() => _Notification;
		}
	}

	public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

	public class NotificationChannel : Java.Lang.Object
	{
		/// <summary>
		/// The importance is ignored here, unlike Android, which keeps it on the channel and uses
		/// it to decide how intrusive its notifications are.
		/// </summary>
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
		}

		public string Id { get; }
		public string Name { get; }
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly HashSet<string> Channels = new HashSet<string>();

		public void CreateNotificationChannel(NotificationChannel channel)
		{
			lock (Channels) Channels.Add(channel.Id);
		}

		public void Notify(int id, Notification notification)
		{
			DeviceHost.Notify(id, notification, null);
		}

		public void Cancel(int id)
		{
			DeviceHost.CancelNotification(id);
		}

		public void CancelAll()
		{
			DeviceHost.CancelNotification(null);
		}
	}

	[Flags]
	public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000 }

	public class PendingIntent : Java.Lang.Object
	{
		readonly IList<Intent> _Intents;

		internal PendingIntent(IList<Intent> intents)
		{
			_Intents = intents;
		}

		/// <summary>
		/// The request code and flags are ignored here. Android uses them to match an existing
		/// pending intent and to update, cancel or reuse it, for example with UpdateCurrent or
		/// OneShot.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(new List<Intent> { intent });
		}

		/// <summary>
		/// Starts its activities as the app's own context would.
		/// </summary>
		public void Send()
		{
			foreach (var intent in _Intents)
				Application.Context.StartActivity(intent);
		}
	}

	public class ActivityManager : Java.Lang.Object
	{
		public IList<RunningServiceInfo> GetRunningServices(int maxNum)
		{
			return DeviceHost.RunningServices.Take(maxNum).Select(name => new RunningServiceInfo { Service = new ComponentName(DeviceHost.PackageName, name) }).ToList();
		}

		public class RunningServiceInfo : Java.Lang.Object
		{
			public ComponentName Service { get; set; }
		}
	}

	public class DatePickerDialog : Java.Lang.Object
	{
		readonly DeviceDialog _Dialog;

		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
		{
			_Dialog = new DeviceDialog(new DateTime(year, monthOfYear + 1, dayOfMonth).ToString("yyyy-MM-dd"), null, new[] { "Cancel" }, null,
				text => callBack(this, new DateSetEventArgs(DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture))), true);
		}

		public void SetMessage(string message) => _Dialog.Message = message;
		public void Show() => DeviceHost.ShowDialog(_Dialog);

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(DateTime date) { Date = date; }
			public DateTime Date { get; }
		}
	}

	public class TimePickerDialog : Java.Lang.Object
	{
		readonly DeviceDialog _Dialog;

		/// <summary>
		/// The is24HourView argument is ignored, so the time always appears as 24-hour hh:mm,
		/// unlike Android, which shows a 12-hour clock when it is false.
		/// </summary>
		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
		{
			_Dialog = new DeviceDialog(hourOfDay.ToString("00") + ":" + minute.ToString("00"), null, new[] { "Cancel" }, null, text =>
			{
				var time = TimeSpan.ParseExact(text, "hh\\:mm", CultureInfo.InvariantCulture);
				callBack(this, new TimeSetEventArgs(time.Hours, time.Minutes));
			});
		}

		public void SetMessage(string message) => _Dialog.Message = message;
		public void Show() => DeviceHost.ShowDialog(_Dialog);

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}
}
