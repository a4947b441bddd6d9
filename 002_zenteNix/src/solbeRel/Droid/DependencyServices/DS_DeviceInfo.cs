/*
 * Reports the platform as Android, plus the OS release string and device model read from
 * Android.OS.Build, through IDS_DeviceInfo.
 */
using solbeRel.DependencyServices;

namespace solbeRel.Droid.DependencyServices
{
	public class DS_DeviceInfo : IDS_DeviceInfo
	{
		public TargetOS OS => TargetOS.Android;
		public string OSVersion => global::Android.OS.Build.VERSION.Release;
		public string Model => global::Android.OS.Build.Model;
	}
}
