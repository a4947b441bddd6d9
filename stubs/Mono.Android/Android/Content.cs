// Stands in for Android's Android.Content, Android.Content.PM and Android.Content.Res (Mono.Android): contexts,
// intents with extras, the package manager and resources, doing on the desktop what the device does.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using StandIn;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string InputMethodService = "input_method";
		public const string NotificationService = "notification";
		public const string TelephonyService = "phone";

		static readonly Dictionary<string, Java.Lang.Object> _SystemServices = new Dictionary<string, Java.Lang.Object>
		{
			{ ActivityService, new ActivityManager() },
			{ InputMethodService, new Android.Views.InputMethods.InputMethodManager() },
			{ NotificationService, new NotificationManager() },
			{ TelephonyService, new Android.Telephony.TelephonyManager() },
		};

		public string PackageName => DeviceHost.PackageName;
		public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
		public ContentResolver ContentResolver { get; } = new ContentResolver();
		public Res.Resources Resources => Res.Resources.System;

		public Java.Lang.Object GetSystemService(string name)
		{
			return _SystemServices.TryGetValue(name, out var service) ? service : null;
		}

		/// <summary>
		/// The app's own folder on external storage: Android/data/&lt;package&gt;/files/&lt;type&gt;.
		/// </summary>
		public Java.IO.File GetExternalFilesDir(string type)
		{
			var path = Path.Combine(DeviceHost.DataRoot, "external", "Android", "data", PackageName, "files", type ?? "");
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public void StartActivity(Intent intent)
		{
			DeviceHost.StartActivity(intent);
		}

		public ComponentName StartService(Intent service)
		{
			DeviceHost.StartService(service);
			return new ComponentName(PackageName, service.Component.FullName);
		}

		public ComponentName StartForegroundService(Intent service)
		{
			// Only starts the service as StartService does; nothing here checks that the service
			// calls StartForeground soon after, which Android requires.
			return StartService(service);
		}

		public bool StopService(Intent service)
		{
			return DeviceHost.StopService(service);
		}
	}

	public class ContentResolver : Java.Lang.Object
	{
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls)
		{
			PackageName = pkg;
			ClassName = cls;
		}

		public string PackageName { get; }
		public string ClassName { get; }
	}

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1,
		GrantWriteUriPermission = 0x2,
		NewTask = 0x10000000,
		ClearTask = 0x8000,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSendto = "android.intent.action.SENDTO";

		readonly Dictionary<string, string> _Extras = new Dictionary<string, string>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(Context packageContext, Type type)
		{
			Component = type;
		}

		/// <summary>
		/// The class of the app the intent names explicitly (null for an implicit intent).
		/// </summary>
		public Type Component { get; }
		public string Action { get; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public ClipData ClipData { get; set; }
		public IReadOnlyDictionary<string, string> Extras => _Extras;

		public string GetStringExtra(string name)
		{
			return _Extras.TryGetValue(name, out var value) ? value : null;
		}

		public Intent PutExtra(string name, string value)
		{
			_Extras[name] = value;
			return this;
		}

		public void RemoveExtra(string name)
		{
			_Extras.Remove(name);
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}
	}

	public class ClipData : Java.Lang.Object
	{
		ClipData(string label, Android.Net.Uri uri)
		{
			Label = label;
			Uri = uri;
		}

		public string Label { get; }
		public Android.Net.Uri Uri { get; }

		public static ClipData NewRawUri(string label, Android.Net.Uri uri) => new ClipData(label, uri);
	}

	public class ActivityNotFoundException : Exception
	{
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

	[Flags]
	public enum PackageInfoFlags : long { Activities = 0x1 }

	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		/// <summary>
		/// The app's own package starts its launcher activity; no other app is known.
		/// </summary>
		public Intent GetLaunchIntentForPackage(string packageName)
		{
			if (packageName != DeviceHost.PackageName || DeviceHost.LauncherType == null)
				return null;
			// The intent carries the launcher type and NewTask but no action, whereas Android's
			// launch intent also has ActionMain and the launcher category.
			return new Intent(Application.Context, DeviceHost.LauncherType).AddFlags(ActivityFlags.NewTask);
		}

		public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != DeviceHost.PackageName)
				throw new NameNotFoundException();
			// The flags are ignored and only PackageName is filled in.
			return new ApplicationInfo { PackageName = packageName };
		}

		public ApplicationInfo GetApplicationInfo(string packageName, ApplicationInfoFlags flags)
		{
			return GetApplicationInfo(packageName, (PackageInfoFlags)flags.Value);
		}

		public class ApplicationInfoFlags : Java.Lang.Object
		{
			internal long Value;

			public static ApplicationInfoFlags Of(long value) => new ApplicationInfoFlags { Value = value };
		}

		public class NameNotFoundException : Exception
		{
		}
	}
}

namespace Android.Content.Res
{
	public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

	public class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; } = Orientation.Portrait;
	}

	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources System = new Resources();
		readonly Dictionary<string, int> _Ids = new Dictionary<string, int>();

		public Configuration Configuration { get; } = new Configuration();

		/// <summary>
		/// Gives each resource name its own id, the same on every call.
		/// </summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			lock (_Ids)
			{
				// Unlike Android, which returns 0 for a name with no resource, every name gets an
				// id here, and defType and defPackage are ignored; ids count up in first-asked
				// order, so the first name gets 0x01020001 and the second 0x01020002.
				if (!_Ids.TryGetValue(name, out var id))
					_Ids[name] = id = 0x01020000 + _Ids.Count + 1;
				return id;
			}
		}
	}
}
