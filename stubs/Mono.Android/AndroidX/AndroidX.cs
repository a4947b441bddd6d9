// Stands in for the AndroidX bindings (AndroidX.Core.App, AndroidX.Core.Content, AndroidX.Core.View): the members the
// app calls, on the device stand-in.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
	public class TaskStackBuilder : Java.Lang.Object
	{
		readonly List<Intent> _Intents = new List<Intent>();

		public static TaskStackBuilder Create(Context context) => new TaskStackBuilder();

		public TaskStackBuilder AddNextIntent(Intent nextIntent)
		{
			_Intents.Add(nextIntent);
			return this;
		}

		public PendingIntent GetPendingIntent(int requestCode, int flags) => new PendingIntent(_Intents);
	}
}

namespace AndroidX.Core.Content
{
	public class FileProvider : Java.Lang.Object
	{
		/// <summary>
		/// A content URI the provider of that authority serves the file under.
		/// </summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			return Android.Net.Uri.Parse("content://" + authority + "/files/" + System.Uri.EscapeDataString(System.IO.Path.GetFileName(file.AbsolutePath)));
		}
	}
}

namespace AndroidX.Core.View
{
	/// <summary>
	/// Only named by an import of the app.
	/// </summary>
	public class ViewCompat : Java.Lang.Object
	{
	}
}
