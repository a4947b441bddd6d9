using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using solbeRel.DependencyServices;
using StandIn;

namespace solbeRel.Droid.DependencyServices
{
	/// <summary>
	/// The camera and picture picker apps of the device, asked through their intents and answered by the device.
	/// </summary>
	public class DS_MediaService : IDS_MediaService
	{
		/// <summary>
		/// The camera writes a new IMG_ file in the app's pictures folder; null when cancelled.
		/// </summary>
		public async Task<string> TakePhoto()
		{
			string shot = await DeviceHost.RequestCamera();
			if (string.IsNullOrEmpty(shot))
				return null;

			string folder = Path.Combine(new DS_FileIO().GetPicturesDirectory(), "Camera");
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(shot));
			File.Copy(shot, path, true);
			return path;
		}

		public async Task<List<string>> OpenGallery()
		{
			return (await DeviceHost.RequestGallery()).ToList();
		}
	}
}
