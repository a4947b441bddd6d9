/*
 * Stores two notification icon ids in static properties, then passes the Android service
 * implementation types to PlatformServices.Init.
 */
using solbeRel.Droid.DependencyServices;
using solbeRel.DependencyServices;
using Android.Hardware;

namespace solbeRel.Droid
{
    public class solbeRelDroid
    {
		public static int NotificationIconRed { get; private set; }
        public static int NotificationIconWhite { get; private set; }

        /// <summary>
        /// Until Init runs, NotificationIconRed and NotificationIconWhite both read as 0, the
        /// default for int.
        /// </summary>
        public static void Init(int notificationIconIdRed, int notificationIconIdWhite)
        {
            NotificationIconRed = notificationIconIdRed;
            NotificationIconWhite = notificationIconIdWhite;

			// Passes the service types rather than instances to PlatformServices.Init.
			PlatformServices.Init(
				typeof(DS_FileIO),
				typeof(DS_SQLite),
				typeof(DS_Tools),
				typeof(DS_ImageService),
				typeof(DS_LocalNotificationService),
				typeof(DS_DeviceInfo),
				typeof(DS_NativeHttpMessageHandlerProvider)
			);
        }
    }
}
