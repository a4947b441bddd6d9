using Android.Content;
using Plugin.Toasts;
using solbeRel.DependencyServices;
using solbeRel.Droid;
using solbeRel.Droid.DependencyServices;
using zenteNix.WebServices;

namespace zenteNix.Droid
{
	/// <summary>
	/// Makes the platform services ready, with or without a screen (MainActivity, SynchroService); only the first call
	/// does the work.
	/// </summary>
	public static class Initializer
	{
		private static readonly object _Lock = new object();
		private static bool _Initialized;

		public static void InitializeForContext(Context context)
		{
			lock (_Lock)
			{
				if (_Initialized)
					return;

				solbeRelDroid.Init(Resource.Drawable.notification_icon_red, Resource.Drawable.notification_icon_white);

				// The services the shared code asks for that solbeRelDroid.Init does not register.
				PlatformServices.Register<IDS_I2cWebServices>(new I2cWebServices());
				PlatformServices.Register<IDS_MediaService>(new DS_MediaService());
				PlatformServices.Register<IToastNotificator>(new ToastNotification());

				_Initialized = true;
			}
		}
	}
}
