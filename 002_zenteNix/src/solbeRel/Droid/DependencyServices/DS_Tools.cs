/*
 * Implements the shared tools interface on Android, giving shared code access to platform
 * features. It opens platform screens (date and time pickers, maps, dialer, SMS) through the
 * activity held by CrossCurrentActivity. It also reads device data, builds SQLite connections on
 * the app's data directory, and starts or stops the background SynchroService. Picker results go
 * back to the caller by setting a named property through reflection. Most members explicitly
 * implement the interface, so shared code reaches them only through that interface.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using zenteNix.Droid.Services;
using zenteNix.Helpers;
using solbeRel.DependencyServices;
using Plugin.CurrentActivity;

namespace solbeRel.Droid.DependencyServices
{
    public class DS_Tools : IDS_Tools
    {
        static Object TOKEN_IMAGE = new Object();

        /// <summary>
        /// Sends SIGKILL to the app's own process, which ends it at once without activity lifecycle
        /// callbacks. Calls made through the interface go to the explicit ExitApplication further
        /// down, so this one runs only when called on the class type.
        /// </summary>
        public void ExitApplication()
        {
            Process.SendSignal(Process.MyPid(), Signal.Kill);
        }

        public string GetTwoLetterISOLanguageName()
        {
            // The result is lowercased, so a culture such as tr-TR yields "tr".
            return CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
        }

        public string GetUUID()
        {
            var telephoneManager = (Android.Telephony.TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);

			// Returns the Android ID from secure settings as the device identifier.
			return Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);

        }

        public bool IsSynchroServiceRunning()
        {
            // The service is matched by the Name given in its ServiceAttribute; if the class
            // carries no such attribute, the service counts as not running.
            var attribute = typeof(SynchroService).GetCustomAttributes(typeof(ServiceAttribute), true).FirstOrDefault() as ServiceAttribute;
            if (attribute == null)
                return false;

            string serviceName = attribute.Name;
            // Int32.MaxValue asks for every running service, and each one's ClassName is compared
            // exactly with that name.
            Int32 count = ((ActivityManager)Application.Context.GetSystemService(Context.ActivityService)).GetRunningServices(Int32.MaxValue).Where(service => service.Service.ClassName.Equals(serviceName)).Count();

            if (count > 0)
                return true;

            return false;
        }

        void IDS_Tools.ShowDatePickerDialog(DateTime dateTime, object o, string propertyName, string headerText)
        {
            // DatePickerDialog takes a zero-based month, so a DateTime in March (Month 3) opens
            // the dialog at 2. The callback's e.Date returns an ordinary DateTime. The property
            // named by propertyName on o must exist and accept a DateTime, because the value is
            // written by reflection.
            DatePickerDialog dialog = new DatePickerDialog(CrossCurrentActivity.Current.Activity,
                (senderAlert, e) =>
                {
                    DateTime dt = e.Date;

                    Type type = o.GetType();
                    PropertyInfo propertyInfo = type.GetProperty(propertyName);
                    propertyInfo.SetValue(o, dt, null);
                },
                dateTime.Year, dateTime.Month - 1, dateTime.Day);
            dialog.SetMessage(headerText);
            dialog.Show();
        }

        void IDS_Tools.ShowTimePickerDialog(TimeSpan time, object o, string propertyName, string headerText)
        {
            // The chosen hour and minute become a TimeSpan with seconds set to 0 and are written
            // to the named property on o. The final true argument shows the clock in 24-hour view.
            TimePickerDialog dialog = new TimePickerDialog(
                CrossCurrentActivity.Current.Activity,
                (senderAlert, e) =>
                {
                    TimeSpan newTime = new TimeSpan(e.HourOfDay, e.Minute, 0);

                    Type type = o.GetType();
                    PropertyInfo propertyInfo = type.GetProperty(propertyName);
                    propertyInfo.SetValue(o, newTime, null);
                },
                time.Hours,
                time.Minutes,
                true
                );

            dialog.SetMessage(headerText);
            dialog.Show();
        }

        void OpenMapUrl(double latitude, double longitude)
        {
            // Invariant culture keeps a dot as the decimal separator, so in a comma culture 41.5
            // still prints as "41.5" and the comma in the query still separates latitude from
            // longitude.
            string lat = latitude.ToString("G", CultureInfo.InvariantCulture);
            string lng = longitude.ToString("G", CultureInfo.InvariantCulture);

            var geoUri = Android.Net.Uri.Parse("http://maps.google.com/?q=" + lat + "," + lng);
            Intent intent = new Intent(Intent.ActionView, geoUri);
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
            return;
        }

        void OpenMapGeo(double latitude, double longitude)
        {
            string lat = latitude.ToString("G", CultureInfo.InvariantCulture);
            string lng = longitude.ToString("G", CultureInfo.InvariantCulture);

            // The geo URI centres the map at zoom 17 and also drops a pin through the q parameter.
            var geoUri = Android.Net.Uri.Parse("geo:" + lat + "," + lng + "?z=17&q=" + lat + "," + lng);
            Intent intent = new Intent(Intent.ActionView, geoUri);
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
            return;
        }

        public void OpenMap(double latitude, double longitude)
        {
            try
            {
                // From API 33 (Tiramisu), GetApplicationInfo takes the ApplicationInfoFlags form
                // of the flags. Older versions use the PackageInfoFlags overload.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    // This call only checks whether Google Maps is installed. It throws
                    // NameNotFoundException if the package is absent, and the catch then opens the
                    // web URL instead of the geo URI.
                    CrossCurrentActivity.Current.Activity.PackageManager.GetApplicationInfo("com.google.android.apps.maps", PackageManager.ApplicationInfoFlags.Of((long)PackageInfoFlags.Activities));
                }
                else
                {
                    CrossCurrentActivity.Current.Activity.PackageManager.GetApplicationInfo("com.google.android.apps.maps", PackageInfoFlags.Activities);
                }
                
                OpenMapGeo(latitude, longitude);
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
                OpenMapUrl(latitude, longitude);
            }
        }

        public void PhoneCall(string number)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + number);
            // ActionDial opens the dialer with the number filled in; it does not place the call.
            Intent intent = new Intent(Intent.ActionDial, uri);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        public void SendSMS(string number)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("smsto:" + number);
            Intent intent = new Intent(Intent.ActionSendto, uri);

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        /// <summary>
        /// Mesafeyi kilometre cinsinden verir.
        /// </summary>
        double IDS_Tools.DistanceBetween(double latitudeA, double longitudeA, double latitudeB, double longitudeB)
        {
            var locationA = new Android.Locations.Location("Point A");
            locationA.Latitude = latitudeA;
            locationA.Longitude = longitudeA;

            var locationB = new Android.Locations.Location("Point B");
            locationB.Latitude = latitudeB;
            locationB.Longitude = longitudeB;

            // DistanceTo returns metres as a float. For example, 12345.6 m becomes 12.3456 km and
            // rounds to 12.35.
            var distance = locationA.DistanceTo(locationB);

            return Math.Round(Convert.ToDouble(distance / 1000), 2);
        }

        void IDS_Tools.InvalidateOptionsMenu()
        {
            // Invalidating the options menu touches the activity's UI, so the call is posted to
            // the UI thread.
            ToolsUI.RunOnUiThread(delegate { CrossCurrentActivity.Current.Activity.InvalidateOptionsMenu(); });
        }

        void IDS_Tools.TrimEndValues(object o)
        {
            Extensions.TrimEndValues(o);
        }

        string IDS_Tools.GetStackTrace()
        {
            string returnStack = "";

            var stackTrace = new System.Diagnostics.StackTrace();
            // The frames start at this method. The two RemoveAt(0) calls drop this method and its
            // direct caller, so the text begins at the caller's caller, with one method signature
            // per line.
            var stackFrames = stackTrace.GetFrames().ToList();
            stackFrames.RemoveAt(0);
            stackFrames.RemoveAt(0);

            foreach (var stackFrame in stackFrames)
            { returnStack += stackFrame.GetMethod()?.ToString() + System.Environment.NewLine; }

            return returnStack;
        }

        void IDS_Tools.ExitApplication()
        {
            Process.KillProcess(Process.MyPid());
        }

		eDeviceOrientations IDS_Tools.Orientation
		{
			get
			{
				// The value comes from the application context's current configuration.
				return Application.Context.Resources.Configuration.Orientation;
			}
		}

        void IDS_Tools.Sleep(int milliseconds)
        {
            // Blocks the calling thread; called on the UI thread, it freezes the interface for
            // that time.
            Thread.Sleep(milliseconds);
        }

        

        private SQLite.Net.Interop.ISQLitePlatform SQLitePlatform
        {
            get
            {
                // Each access creates a new platform object for the connection being built.
                return new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid();
                
            }
        }

        zenteNix.DbConnection IDS_Tools.GetNewConnection()
        {
            DependencyServices.DS_FileIO fileIO = new DependencyServices.DS_FileIO();
            // The database file lives in the data directory given by DS_FileIO, under the file
            // name set in MainController.DBName.
            var dbPath = Path.Combine(fileIO.GetDataDirectory(), zenteNix.Controllers.MainController.DBName);

            return new zenteNix.DbConnection(SQLitePlatform, dbPath, true);
        }

        zenteNix.DbConnection IDS_Tools.GetDemoDatabase()
        {
            DependencyServices.DS_FileIO fileIO = new DependencyServices.DS_FileIO();
            var dbPath = Path.Combine(fileIO.GetDataDirectory(), zenteNix.Controllers.MainController.DBName);

            var asm = typeof(Translator).GetTypeInfo().Assembly;
            // The demo database is an embedded resource in the assembly that defines Translator,
            // named "<assembly name>.resources.<DBName>".
            using (var resourceStream = asm.GetManifestResourceStream(asm.GetName().Name + ".resources." + zenteNix.Controllers.MainController.DBName))
            {
                if (resourceStream != null)
                {
                    // File.Create overwrites any existing database at dbPath with the demo copy.
                    // If the resource is absent, the existing file is left as it is and a
                    // connection is still opened.
                    using (var fs = File.Create(dbPath))
                    {
                        resourceStream.CopyTo(fs);
                    }
                }
            }

            return new zenteNix.DbConnection(SQLitePlatform, dbPath, true);
        }

        PortableScheduler IDS_Tools.GetPriorityScheduler(zenteNix.ThreadPriority priority)
        {
            return new zenteNix.Droid.Helpers.PriorityScheduler(priority);
        }

        #region Logging

        public void DebugDeviceLogging(string message)
        {
            // Logs under the tag "zenteNix " (with a trailing space) and prefixes a local
            // timestamp such as "05/03/2024 14:07:09".
            Android.Util.Log.Debug("zenteNix ", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : " + message);
        }

        #endregion


        public void StartSynchroService()
        {
            // Uses the application context, so the call does not depend on any activity being
            // alive.
            DS_Tools.StartSynchroService(Android.App.Application.Context);
        }

        public void StopSynchroService()
        {
            Context context = Android.App.Application.Context;
            Intent serviceIntent = new Intent(context, typeof(SynchroService));
            context.StopService(serviceIntent);
        }

        public static void StartSynchroService(Context context)
        {
            // The platform and MainController are set up first, because the checks below read the
            // synchronisation settings and the setup state from them.
            zenteNix.Droid.Initializer.InitializeForContext(context);

            zenteNix.Controllers.MainController.CreateInstance();

            if (zenteNix.Controllers.SynchroController.IsSynchroAutoEnable())
            {
                if (zenteNix.App.Setup.FromInstallation == false)
                {
                    DS_Tools tools = new DS_Tools();
                    if (!tools.IsSynchroServiceRunning())
                    {
                        Intent intent = new Intent(context, typeof(SynchroService));
                        // From Android O, a service started in the background must be started with
                        // StartForegroundService. The service then has to call StartForeground
                        // promptly.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        {
                            context.StartForegroundService(intent);
                        }
                        else
                        {
                            context.StartService(intent);
                        }
                    }
                    else
                    {
                        // The service already runs: its scheduler is restarted if it was stopped,
                        // as validating the setup does.
                        zenteNix.Controllers.MainController.Instance.SynchroController.StartSchedulerSynchronizationIfNeeded();
                    }
                }
            }
        }
    }
}
