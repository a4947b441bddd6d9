using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Metadata.Profiles.Exif;
using SixLabors.ImageSharp.Processing;
using solbeRel.DependencyServices;

namespace solbeRel.Droid.DependencyServices
{
	/// <summary>
	/// Picture work (scaling, orientation, EXIF) done with ImageSharp; every result is a JPEG.
	/// </summary>
	public class DS_ImageService : IDS_ImageService
	{
		public byte[] ResizeImage(byte[] imageData, int width, int height, ImageFormat format)
		{
			using (var image = Image.Load(imageData))
				return Resize(image, width, height);
		}

		public byte[] ResizeImageAndRotateTo0(string path, int width, int height, ImageFormat format)
		{
			using (var image = Image.Load(path))
			{
				// AutoOrient turns the pixels upright and sets the EXIF orientation back to normal.
				image.Mutate(x => x.AutoOrient());
				return Resize(image, width, height);
			}
		}

		/// <summary>
		/// Scales down only, keeping the proportions.
		/// </summary>
		private static byte[] Resize(Image image, int width, int height)
		{
			double scale = Math.Min(1, Math.Min((double)width / image.Width, (double)height / image.Height));
			if (scale < 1)
				image.Mutate(x => x.Resize(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))));

			using (var stream = new MemoryStream())
			{
				image.SaveAsJpeg(stream);
				return stream.ToArray();
			}
		}

		public object GetExif(string path)
		{
			return Image.Identify(path)?.Metadata.ExifProfile?.DeepClone();
		}

		/// <summary>
		/// The pictures written are upright, so the orientation tag is set to normal.
		/// </summary>
		public void SetExif(string path, object exif)
		{
			if (!(exif is ExifProfile profile))
				return;

			using (var image = Image.Load(path))
			{
				image.Metadata.ExifProfile = profile.DeepClone();
				image.Metadata.ExifProfile.SetValue(ExifTag.Orientation, ExifOrientationMode.TopLeft);
				image.SaveAsJpeg(path);
			}
		}

		public void CopyExif(string sourcePath, string destinationPath)
		{
			SetExif(destinationPath, GetExif(sourcePath));
		}

		/// <summary>
		/// A .nomedia file keeps the gallery from listing the folder's pictures.
		/// </summary>
		public void HidePicturesInGallery(string directory)
		{
			string nomedia = Path.Combine(directory, ".nomedia");
			if (!File.Exists(nomedia))
				File.WriteAllBytes(nomedia, new byte[0]);
		}
	}
}
