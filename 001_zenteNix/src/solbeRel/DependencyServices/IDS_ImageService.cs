namespace solbeRel.DependencyServices
{
    public interface IDS_ImageService
    {
        /// <summary>
        /// Scales the image down to fit width x height, keeping its proportions.
        /// </summary>
        byte[] ResizeImage(byte[] imageData, int width, int height, ImageFormat format);

        /// <summary>
        /// As ResizeImage, reading the file and turning the picture upright by its EXIF orientation.
        /// </summary>
        byte[] ResizeImageAndRotateTo0(string path, int width, int height, ImageFormat format);

        /// <summary>
        /// The result is only meant to be handed back to SetExif.
        /// </summary>
        object GetExif(string path);
        void SetExif(string path, object exif);
        void CopyExif(string sourcePath, string destinationPath);

        void HidePicturesInGallery(string directory);
    }
}
