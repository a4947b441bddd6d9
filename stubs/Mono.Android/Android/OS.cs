// Stands in for Android's Android.OS, Android.Util, Android.Net, Android.Provider, Android.Telephony, Android.Locations,
// Android.Webkit, Android.Runtime and Android.Hardware (Mono.Android): the members the app calls, on the desktop.
using System;
using System.IO;
using StandIn;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
	}

	public interface IBinder
	{
	}

	public enum BuildVersionCodes { N = 24, O = 26, Q = 29, S = 31, Tiramisu = 33 }

	public static class Build
	{
		public static string Model => "zenteNix desktop device";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
			public static string Release => "13";
		}
	}

	public static class Environment
	{
		public static string DirectoryPictures => "Pictures";
		public static string DirectoryDocuments => "Documents";

		/// <summary>
		/// The shared storage folder of that type, outside the app's own folders.
		/// </summary>
		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return new Java.IO.File(Path.Combine(DeviceHost.DataRoot, "external", type));
		}
	}

	public enum Signal { Kill = 9 }

	public static class Process
	{
		public static int MyPid() => System.Environment.ProcessId;

		public static void KillProcess(int pid) => SendSignal(pid, Signal.Kill);

		public static void SendSignal(int pid, Signal signal)
		{
			// Only a Kill sent to this process does anything; other process ids and other signals
			// are silently ignored.
			if (pid == MyPid() && signal == Signal.Kill)
				DeviceHost.Kill();
		}
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			DeviceHost.Log("D/" + tag + ": " + msg);
			return msg.Length;
		}
	}
}

namespace Android.Net
{
	public sealed class Uri : Java.Lang.Object
	{
		readonly string _Text;

		Uri(string text)
		{
			_Text = text;
		}

		public static Uri Parse(string uriString) => new Uri(uriString);
		public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
		public override string ToString() => _Text;
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>
			/// The Android id: 16 hex digits made on first use and kept with the device's data.
			/// </summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				// Only AndroidId is answered; any other setting, even one Android defines, gives
				// null.
				if (name != AndroidId)
					return null;
				var path = Path.Combine(DeviceHost.DataRoot, "android_id");
				if (!File.Exists(path))
					File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
				return File.ReadAllText(path).Trim();
			}
		}
	}
}

namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
	}
}

namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
		public Location(string provider)
		{
			Provider = provider;
		}

		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }

		/// <summary>
		/// Metres on the WGS84 ellipsoid (Vincenty's inverse formula).
		/// </summary>
		public float DistanceTo(Location dest)
		{
			const double a = 6378137.0, f = 1 / 298.257223563, b = a * (1 - f);
			double L = ToRad(dest.Longitude - Longitude);
			double U1 = Math.Atan((1 - f) * Math.Tan(ToRad(Latitude))), U2 = Math.Atan((1 - f) * Math.Tan(ToRad(dest.Latitude)));
			double sinU1 = Math.Sin(U1), cosU1 = Math.Cos(U1), sinU2 = Math.Sin(U2), cosU2 = Math.Cos(U2);
			double lambda = L, sinSigma = 0, cosSigma = 1, sigma = 0, cos2Alpha = 1, cos2SigmaM = 0;
			for (int i = 0; i < 20; i++)
			{
				double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
				sinSigma = Math.Sqrt(Math.Pow(cosU2 * sinLambda, 2) + Math.Pow(cosU1 * sinU2 - sinU1 * cosU2 * cosLambda, 2));
				if (sinSigma == 0)
					return 0;
				cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
				sigma = Math.Atan2(sinSigma, cosSigma);
				double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
				cos2Alpha = 1 - sinAlpha * sinAlpha;
				cos2SigmaM = cos2Alpha == 0 ? 0 : cosSigma - 2 * sinU1 * sinU2 / cos2Alpha;
				double C = f / 16 * cos2Alpha * (4 + f * (4 - 3 * cos2Alpha));
				double previous = lambda;
				lambda = L + (1 - C) * f * sinAlpha * (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
				if (Math.Abs(lambda - previous) < 1e-12)
					break;
			}
			double uSq = cos2Alpha * (a * a - b * b) / (b * b);
			double A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
			double B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
			double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
				- B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
			return (float)(b * A * (sigma - deltaSigma));
		}

		static double ToRad(double degrees) => degrees * Math.PI / 180;
	}
}

namespace Android.Webkit
{
	public class MimeTypeMap : Java.Lang.Object
	{
		public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

		public static string GetFileExtensionFromUrl(string url)
		{
			var path = url.Split('?', '#')[0];
			var name = path.Substring(path.LastIndexOf('/') + 1);
			int dot = name.LastIndexOf('.');
			return dot < 0 ? "" : name.Substring(dot + 1);
		}

		public string GetMimeTypeFromExtension(string extension)
		{
			switch (extension?.ToLowerInvariant())
			{
				// Only these five extensions are known; Android's map knows far more, so many
				// common types give null here.
				case "pdf": return "application/pdf";
				case "jpg": case "jpeg": return "image/jpeg";
				case "png": return "image/png";
				case "txt": return "text/plain";
				case "zip": return "application/zip";
				default: return null;
			}
		}
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
			// Resource ids are compiled constants here; nothing to update.
		}
	}
}

namespace Android.Hardware
{
	/// <summary>
	/// Only named by an import of the app.
	/// </summary>
	public class Camera : Java.Lang.Object
	{
	}
}
